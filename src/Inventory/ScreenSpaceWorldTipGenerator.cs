/*
 * Keeps a list of screen-space tips, each an instantiated UI prefab parented under this object
 * that tracks a world transform, and places them in LateUpdate. The Create methods build the list
 * on first use and look up a live entry by ID (usually the target's instance ID as a string) and
 * by entry type. They either add a new entry or refresh the existing one. Entries count down
 * unless static. Timeout, DestroyWithID, ClearTips or an enemy's death mark them destroyed, and
 * LateUpdate then drops them from the list.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Other;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.Inventory
{
    public class ScreenSpaceWorldTipGenerator : MonoBehaviour
    {
        [SerializeField] private Sprite interconTip;
        [SerializeField] private Sprite itemTip;
        [SerializeField] private GameObject tipTextPrefab;
        [SerializeField] private Vector3 itemTipTextOffset;
        [SerializeField] private GameObject tipIconPrefab;
        [SerializeField] private Vector3 itemTipIconOffset;

        [SerializeField] private GameObject EnemyIconPrefab;
        [SerializeField] private Vector3 EnemyIconOffset;

        [SerializeField] private Vector3 infoTextOffset;
        [SerializeField] private Camera uiCamera;

        private Transform _transform;
        private List<TipTimer> tipTimers;
        public static readonly bool useRendererCenterPosition = true;

        private float scaleFactor;

        private void Awake()
        {
            _transform = transform;
            // The canvas scale factor is read once here for the edge clamp; later changes to the
            // canvas are not picked up.
            scaleFactor = GetComponentInParent<Canvas>().scaleFactor;
        }

        /// <summary>
        /// LateUpdate runs after the frame's Update calls, so tips are placed from target positions
        /// already moved this frame.
        /// </summary>
        private void LateUpdate()
        {
            if (tipTimers != null)
            {
                for (int i = 0; i < tipTimers.Count; i++)
                {
                    tipTimers[i].Update(scaleFactor, uiCamera);
                    if (tipTimers[i].IsDestroyed)
                    {
                        // i-- keeps the loop on the element that shifted into the removed slot.
                        // Removing index 2 of 4 sets i to 1, the loop raises it back to 2, and the
                        // former index 3 is updated next.
                        tipTimers.RemoveAt(i--);
                    }
                }
            }
        }

        public void CreateItemTipIcon(int _itemId, GameObject _go, float timer)
        {
            if (!_go) { return; }

            if (tipTimers == null)
            {
                tipTimers = new List<TipTimer>();
            }
            // The type filter lets one object carry an icon and a text tip at once. Destroyed
            // entries still waiting for LateUpdate are ignored.
            var find = tipTimers.FirstOrDefault(x => x.ID == _go.GetInstanceID().ToString() && !x.IsDestroyed && x.GetType() == typeof(TipTimerIcon));

            if (find == null)
            {
                var timerIcon = new TipTimerIcon(_go.GetInstanceID().ToString(), timer, tipIconPrefab, _transform, Vector3.zero, itemTipIconOffset, _go.transform);
                // A non-zero item ID gets the item sprite and zero gets the interaction sprite. An
                // existing entry keeps its sprite and only has its timer reset.
                if (_itemId != 0)
                {
                    timerIcon.SetIcon(itemTip);
                }
                else
                {
                    timerIcon.SetIcon(interconTip);
                }
                tipTimers.Add(timerIcon);
            }
            else
            {
                find.SetTimer(timer);
            }
        }

        #region MapIcon

        public void CreateMapTip(GameObject _go, Sprite sprite)
        {
            if (!sprite) { return; }

            if (tipTimers == null)
            {
                tipTimers = new List<TipTimer>();
            }
            var find = tipTimers.FirstOrDefault(x => x.ID == _go.GetInstanceID().ToString() && !x.IsDestroyed && x.GetType() == typeof(TipTimerIcon));

            if (find == null)
            {
                // The entry is created static, so the timer value 1 never counts down and the tip
                // lasts until DestroyWithID or ClearTips. An existing entry is left as it is.
                var timerIcon = new TipTimerIcon(_go.GetInstanceID().ToString(), 1, tipIconPrefab, _transform, Vector3.zero, itemTipIconOffset, _go.transform, true);
                timerIcon.SetIcon(sprite);
                tipTimers.Add(timerIcon);
            }
        }

        #endregion

        #region EnemyIcon

        public void CreateEnemyTip(AgentHealth _agentHealth, GameObject _go, float timer)
        {
            if (!_agentHealth) { return; }

            if (tipTimers == null)
            {
                tipTimers = new List<TipTimer>();
            }
            var find = tipTimers.FirstOrDefault(x => x.ID == _go.GetInstanceID().ToString() && !x.IsDestroyed && x.GetType() == typeof(EnemyTimerIcon));

            if (find == null)
            {
                // This entry is also static with a timer of 1, so the passed timer is not used on
                // creation. It goes away when its agent dies (see EnemyTimerIcon.Update) or
                // through ClearTips, since DestroyWithID matches only TipTimerIcon.
                var timerIcon = new EnemyTimerIcon(_go.GetInstanceID().ToString(), 1, EnemyIconPrefab, _transform, Vector3.zero, EnemyIconOffset, _go.transform, true);
                timerIcon.SetAgentHealth(_agentHealth);
                tipTimers.Add(timerIcon);
            }
            else
            {
                find.SetTimer(timer);
            }
        }

        #endregion

        public void CreateItemTipText(int _itemId, GameObject _go, float timer, string text, bool addItemNameToStringEnd = false)
        {
            if (!_go) { return; }

            if (tipTimers == null)
            {
                tipTimers = new List<TipTimer>();
            }
            var find = tipTimers.FirstOrDefault(x => x.ID == _go.GetInstanceID().ToString() && !x.IsDestroyed && x.GetType() == typeof(TipTimerText));

            if (find == null)
            {
                var timerText = new TipTimerText(_go.GetInstanceID().ToString(), timer, tipTextPrefab, _transform, Vector3.zero, itemTipTextOffset, _go.transform);
                if (_itemId != 0)
                {
                    // The item's ItemName is appended with no separator, so a prefix such as "Pick
                    // up " needs its own trailing space.
                    timerText.SetText(text + (addItemNameToStringEnd ? ItemPrefabDictionary.GetItemFromDictionary(_itemId).ItemName : ""));
                }
                else
                {
                    timerText.SetText(text);
                }
                tipTimers.Add(timerText);
            }
            else
            {
                // An existing text entry gets its text replaced and its timer reset.
                if (_itemId != 0)
                {
                    (find as TipTimerText).SetText(text + (addItemNameToStringEnd ? ItemPrefabDictionary.GetItemFromDictionary(_itemId).ItemName : ""));
                }
                else
                {
                    (find as TipTimerText).SetText(text);
                }
                find.SetTimer(timer);
            }
        }

        public void CreateInfoText(string id, float timer, string text, Vector3 startPos, Transform followTransform = null)
        {

            if (tipTimers == null)
            {
                tipTimers = new List<TipTimer>();
            }
            // Here the caller supplies the ID, and the lookup ignores the entry type. An existing
            // entry only has its timer reset; its text stays as first set.
            var find = tipTimers.FirstOrDefault(x => x.ID == id && !x.IsDestroyed);

            if (find == null)
            {
                // Without followTransform, Update never repositions the tip, so it stays at
                // startPos plus infoTextOffset.
                var timerText = new TipTimerText(id, timer, tipTextPrefab, _transform, startPos, infoTextOffset, followTransform);
                timerText.SetText(text);
                tipTimers.Add(timerText);
            }
            else
            {
                find.SetTimer(timer);
            }
        }

        public void DestroyWithID(GameObject _go)
        {
            if (tipTimers == null) { return; }

            // Only TipTimerIcon entries match, that is item and map icons. The entry is marked
            // destroyed and leaves the list on the next LateUpdate.
            var find = tipTimers.FirstOrDefault(x => x.ID == _go.GetInstanceID().ToString() && !x.IsDestroyed && x.GetType() == typeof(TipTimerIcon));

            if (find != null)
            {
                find.Destroy();
            }

        }

        public void ClearTips()
        {

            if (tipTimers == null) { return; }

            // Entries are only marked here; LateUpdate removes them, and Destroy skips entries
            // already destroyed.
            foreach (var tt in tipTimers)
            {
                tt.Destroy();
            }

        }

        /// <summary>
        /// One on-screen tip: it holds the instantiated UI object, its lifetime countdown and its
        /// per-frame placement.
        /// </summary>
        private abstract class TipTimer
        {
            public string ID { get; private set; }
            public float Timer { get; private set; }
            public RectTransform InsTransform { get; private set; }
            public Animator Animator { get; private set; }
            public bool IsDestroyed { get; private set; }
            public Transform FollowTransform { get; private set; }
            public Vector3 Offset { get; private set; }

            /// <summary>
            /// Center selects the visible-center anchor with a world-space offset. Static stops the
            /// countdown and also forces the TransformPoint anchor.
            /// </summary>
            public bool Center = true;
            public bool Static;

            private readonly float fadeOutTime = 2f;

            public TipTimer(string _id, float _timer, GameObject _prefab, Transform _parentCanvas, Vector3 _startWorldPosition, Vector3 _offset, Transform _followTransform = null, bool _static = false)
            {
                // The instance is parented under the generator's transform and first placed at
                // _startWorldPosition plus _offset.
                var ins = Object.Instantiate(_prefab, _parentCanvas);
                InsTransform = ins.GetComponent<RectTransform>();
                InsTransform.position = _startWorldPosition + _offset;
                Timer = _timer;
                ID = _id;
                Animator = InsTransform.GetComponent<Animator>();
                FollowTransform = _followTransform;
                Offset = _offset;
                Static = _static;
            }

            public virtual void Destroy()
            {
                if (IsDestroyed) { return; }

                // With an Animator, the FadeOut bool is set and removal is handed to a Destroy
                // component given fadeOutTime (2 s). Without one, the object is destroyed at once.
                if (Animator)
                {
                    Animator.SetBool("FadeOut", true);
                    if (InsTransform)
                    {
                        InsTransform.gameObject.AddComponent<Destroy>().destroyTime = fadeOutTime;
                    }
                }
                else if (InsTransform)
                {
                    Object.Destroy(InsTransform.gameObject);
                }
                // Set in every branch, even when the UI object is already gone, so later Destroy
                // and Update calls return early.
                IsDestroyed = true;
            }

            public virtual void Update(float scaleFactor = 1f, Camera camera = null)
            {
                if (IsDestroyed) { return; }

                if (!Static)
                {
                    // A timed-out tip is marked destroyed but is still placed once more in this
                    // frame.
                    Timer -= Time.deltaTime;
                    if (Timer < 0f)
                    {
                        Destroy();
                    }
                }

                if (InsTransform && FollowTransform)
                {
                    Vector3 vpos = Vector3.zero;
                    // In the first branch, Offset is added in world space to the visible center.
                    // In the other, Offset is local through TransformPoint, so it turns and scales
                    // with the target.
                    if (Center && !Static)
                    {
                        vpos = FollowTransform.gameObject.GetVisibleCenterPos() + Offset;
                    }
                    else
                    {
                        vpos = FollowTransform.TransformPoint(Offset);
                    }

                    // Without a camera the computed point is never applied, so the tip keeps its
                    // previous position.
                    if (camera)
                    {
                        vpos = camera.WorldToScreenPoint(vpos);

                        // Half the tip's on-screen size. For a rect 64 wide with localScale 1 and
                        // scaleFactor 1.5, wd is 48, so x stays between 48 and Screen.width - 48
                        // and the whole tip stays on screen.
                        float wd = (InsTransform.rect.width / 2) * scaleFactor * InsTransform.localScale.x;
                        float hg = (InsTransform.rect.height / 2) * scaleFactor * InsTransform.localScale.y;

                        // A negative z means the target is behind the camera, so x is sent to the
                        // opposite edge and y is flipped. On a 1920x1080 screen, (1500, 300)
                        // becomes (0, 780) before clamping.
                        if (vpos.z < 0)
                        {
                            if (vpos.x > Screen.width / 2)
                            {
                                vpos.x = 0;
                            }
                            else
                            {
                                vpos.x = Screen.width;
                            }
                            vpos.y = Screen.height - vpos.y;
                        }
                        vpos.x = Mathf.Clamp(vpos.x, 0 + wd, Screen.width - wd);
                        vpos.y = Mathf.Clamp(vpos.y, 0 + hg, Screen.height - hg);

                        InsTransform.position = vpos;
                    }
                }

            }

            /// <summary>
            /// Changes only the remaining time; a static entry never counts it down.
            /// </summary>
            public void SetTimer(float _timer)
            {
                Timer = _timer;
            }
        }

        private class TipTimerIcon : TipTimer
        {
            public Image ImageComp { get; private set; }

            private readonly string imageComponentName = "TipIcon";

            public TipTimerIcon(string _id, float _timer, GameObject _prefab, Transform _parentCanvas, Vector3 _startPosition, Vector3 _offset, Transform _followTransform = null, bool _static = false) : base(_id, _timer, _prefab, _parentCanvas, _startPosition, _offset, _followTransform, _static)
            {
                // The icon Image sits on a child named TipIcon. Without that child ImageComp stays
                // null and SetIcon does nothing.
                if (InsTransform && InsTransform.Find(imageComponentName))
                {
                    ImageComp = InsTransform.Find(imageComponentName).GetComponent<Image>();
                }
            }

            public void SetIcon(Sprite sprite)
            {
                if (ImageComp)
                {
                    ImageComp.sprite = sprite;
                }
            }
        }
        private class EnemyTimerIcon : TipTimer
        {
            public AgentHealth agentHealth { get; private set; }

            private readonly string imageComponentName = "TipIcon";
            public EnemyTimerIcon(string _id, float _timer, GameObject _prefab, Transform _parentCanvas, Vector3 _startPosition, Vector3 _offset, Transform _followTransform = null, bool _static = false) : base(_id, _timer, _prefab, _parentCanvas, _startPosition, _offset, _followTransform, _static)
            {
                // With Center off, placement uses TransformPoint(Offset) relative to the enemy.
                Center = false;
            }
            public void SetAgentHealth(AgentHealth _agentHealth)
            {
                agentHealth = _agentHealth;
            }
            /// <summary>
            /// After the base update, the entry is destroyed once its agent is dead. Calls after
            /// that return early inside Destroy.
            /// </summary>
            public override void Update(float scaleFactor = 1, Camera camera = null)
            {
                base.Update(scaleFactor, camera);
                if (agentHealth.IsDead)
                {
                    Destroy();
                }
            }
        }

        private class TipTimerText : TipTimer
        {
            public Text TextComp { get; private set; }

            public TipTimerText(string _id, float _timer, GameObject _prefab, Transform _parentCanvas, Vector3 _startPosition, Vector3 _offset, Transform _followTransform = null) : base(_id, _timer, _prefab, _parentCanvas, _startPosition, _offset, _followTransform)
            {
                // The Text component is taken from the prefab root, not a child; without one
                // SetText does nothing.
                TextComp = InsTransform.GetComponent<Text>();
            }

            public void SetText(string str)
            {
                if (TextComp)
                {
                    TextComp.text = str;
                }
            }

        }
    }
}
