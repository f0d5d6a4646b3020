/*
 * Shows an inventory item in a separate room that has its own ambient lighting, where the player
 * rotates it by holding Fire1; for guns it also lets parts be swapped. InitEnable takes a clone,
 * disables its physics, parents it under CustomRoom and stops camera rotation and the HUD. Update
 * then fades the canvas in and switches on the room lighting once the fade completes. For a gun,
 * the gun ID string encodes the fitted parts: ActiveSelectBar and UseAPart edit a working copy,
 * _gunidinend, and move parts in and out of the inventory through itemMatrix, itemMenuTab and the
 * drop panel's SingleDestroy. OnCancelButtonClick writes the edited gun back to its weapon slot or
 * inventory, destroys the clone, and restores the scene after a half-second real-time delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Controls;
using UnityEngine;
using Assets.IntenseTPS.Scripts.Common;
using System;

namespace Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab
{
    public class ExaminePanel : MonoBehaviour
    {
        /// <summary>
        /// InitEnable closes the panel at once if this is unset.
        /// </summary>
        public UserInput userInput;
        [Header("****CustomRoom*****")]
        [SerializeField] private GameObject CustomRoom;
        public float rotSpeed;
        public Color customLightColor;
        public Sprite defIcon;
        public Sprite partDefIcon;

        #region ↓↓↓システム画面参照↓↓↓

        public Image GunIcon;//アイテムアイコンを表示するImage//

        /// <summary>
        /// Faded in by Update after InitEnable, and set to 0 again by WaitClose.
        /// </summary>
        public CanvasGroup canvas;
        public ItemMenuTab itemMenuTab;
        public ItemMatrix itemMatrix;
        public PlayerMenuEnabler playerMenuEnabler;
        public DropDestroySliderPanel dropdestroySlider;
        public Transform PartCells;
        public Transform SelectBar;
        public CanvasGroup overallViwe;
        private CanvasGroup selectBarBack;

        public Color normalPartCell;
        public Color warningPartCell;
        public GameObject HUD;


        #endregion

        /// <summary>"検分開始"フラグ</summary>
		private bool needUp;
        /// <summary>"検分終了"フラグ</summary>
        private bool closing;
        /// <summary>検分開始からしばらくして、見た目を変える用フラグ</summary>
        private float viweFadeFloat;


        //↓↓↓per gun cutomize//
        [Space]
        public GameObject GunPlane;
        public Text GunName;
        public Text DampTime;
        public Text VerticalSpread;
        public Text Weight;
        public Text GunID;
        [Space]
        public AudioClip attach;

        [Space]
        public GameObject PartCellPafab;
        public GameObject SelectBarCell;
        public List<CustomParameter> NormalGunCustom;
        public List<CustomParameter> PistolCustom;

        /// <summary>
        /// The object on display. RefreshGun replaces it with a fresh instance after each part
        /// change.
        /// </summary>
        private GameObject examineItemClone;

        [HideInInspector] public InVector2 _cell;
        [HideInInspector] public int iid;
        /// <summary>
        /// The gun ID when the panel opened. On close it identifies the original inventory entry to
        /// remove.
        /// </summary>
        private string _gunidinstart;
        /// <summary>
        /// The working gun ID that part edits change. It is written back on close.
        /// </summary>
        private string _gunidinend;

        private bool isCustomPanel;

        /// <summary>
        /// Nonzero means the gun came from a weapon slot, so closing re-equips it instead of
        /// returning it to the inventory.
        /// </summary>
        private int isWeaponSlot;

        private Vector3 defCam;
        private RangedWeapon _Rweapon;
        /// <summary>検分開始からゆっくり表れるように調整するフラグ</summary>
        public float fadeMultiplier = 1f;
        /// <summary>フェード用※</summary>
        private float fade;
        /// <summary>
        /// Ambient light saved in Awake, restored by SetEvr(false) when the room is switched off.
        /// </summary>
        private Color abcolor;

        [SerializeField] private float rotationSpeed = 10000.0f;
        private List<Sprite> PartIcons;

        /// <summary>
        /// The part slot whose select bar is open, or -1 when none is.
        /// </summary>
        [HideInInspector] public int curParameter = -1;
        [HideInInspector] public int _cellid = -1;

        /// <summary>
        /// While set, Update moves the select bar to this part cell every frame.
        /// </summary>
        private Transform followSelectBar;

        private void Awake()
        {
            // Read before any SetEvr call changes the ambient light, so the scene value can be
            // restored later.
            abcolor = RenderSettings.ambientLight;
            PartIcons = new List<Sprite>();
            for (int i = 0; i < PartCells.childCount; i++)
            {
                PartIcons.Add(PartCells.GetChild(i).gameObject.GetComponent<Image>().sprite);
            }
            selectBarBack = SelectBar.GetComponent<CanvasGroup>();
        }

        /// <summary>
        /// /"検分開始"してからUser_Viewするまでの一瞬の遷移処理//
        /// </summary>
		private void Update()
        {
            // Unscaled time keeps the fade running even when Time.timeScale is zero. With
            // fadeMultiplier 1, the canvas is fully shown after about one second, and only then is
            // the room lighting turned on.
            if (needUp == true)
            {
                //フェード用　時間経過でふぁぁーっと表示される
                fade += Time.unscaledDeltaTime * fadeMultiplier;

                canvas.alpha = fade; //フェードしてfadeが1になったらUI表示
                if (fade > 1)
                {
                    canvas.alpha = 1;
                    SetEvr(true);
                    needUp = false;
                    fade = 0f;
                }
            }

            if (followSelectBar)
            {
                SelectBar.transform.position = followSelectBar.position;
            }

            // The overview stays fully visible until the timer drops below 1, then fades out over
            // the last second. InitEnable sets it to 10; rotating resets it to 3, which gives 2
            // seconds fully visible plus a 1-second fade after the last rotation.
            if (viweFadeFloat > 0)
            {
                viweFadeFloat -= Time.unscaledDeltaTime;
                if (viweFadeFloat < 1)
                {
                    overallViwe.alpha = viweFadeFloat;
                }
            }
            else
            {
                if (overallViwe.alpha != 0)
                {
                    overallViwe.alpha = 0;
                }

            }
        }

        private void DataPlane(RangedWeapon rangedWeapon,string name)
        {
            GunIcon.sprite = rangedWeapon.HudSprite;
            // DampTime is shown as 10 minus the multiplier, so a multiplier of 2.5 reads 7.5.
            // Vertical spread is shown as a percentage.
            DampTime.text = (10 - rangedWeapon.SpreadRecoverDampTimeMultiplier).ToString();
            VerticalSpread.text = (rangedWeapon.negativeVerticalSpread * 100).ToString() + "%";
            Weight.text = rangedWeapon.Weight.ToString()+"kg";
            GunID.text = "#" + iid + rangedWeapon.GunID;
            GunName.text = name;

        }

        /// <summary>アクティブになる際に呼び出し アイテムのID「_iid」を渡す</summary>
		public void InitEnable(GameObject _examineItemClone,string _gunid, int _iid, int _isWeaponSlot = 0)
        {
            // closing is reset here so a new session's cancel is not ignored. The early return
            // leaves camera and HUD untouched.
            closing = false;
            if (!_examineItemClone || !userInput)
            {
                gameObject.SetActive(false);
                return;
            }
            PlayerSlot.Instance.tpsCamera.canRotate = false;                     //カメラ回転の阻止
            PlayerSlot.Instance.tipGenerator.gameObject.SetActive(false);
            PlayerSlot.Instance.hud.DisableHud();
            viweFadeFloat = 10;
            overallViwe.alpha = 1;

            examineItemClone = _examineItemClone;
            Collider col = examineItemClone.GetComponent<Collider>();
            if (col)
            {
                col.enabled = false;
            }
            Rigidbody rb = examineItemClone.GetComponent<Rigidbody>();
            if (rb)
            {
                // Removing the rigidbody keeps the clone from moving under physics while it is on
                // display.
                Destroy(rb);
            }

            // Reset here because only the gun branch sets it from the argument.
            isWeaponSlot = 0;

            gameObject.SetActive(true);
            examineItemClone.transform.SetParent(CustomRoom.transform);
            examineItemClone.transform.localPosition = new Vector3(0, 0, 0);
            InventoryItem ii = examineItemClone.GetComponent<InventoryItem>();
            // A gun ID of "-1" marks a non-gun item, which gets only the icon, name and ID line
            // with no part editing.
            if (_gunid != "-1")
            {
                GunPlane.SetActive(true);
                isCustomPanel = true;
                _Rweapon = _examineItemClone.GetComponent<RangedWeapon>();
                _Rweapon.GunID = _gunid;
                _gunidinstart = _gunid;
                _gunidinend = _gunidinstart;
                iid = _iid;
                _Rweapon.SetInt(false);
                DataPlane(_Rweapon, ii.ItemName);
                PartCells.gameObject.SetActive(true);
                GeneratePartCell();

                isWeaponSlot = _isWeaponSlot;

               
            }
            else
            {
                GunIcon.sprite = defIcon;
                if (ii)GunName.text = ii .ItemName;
                GunID.text = "#"+_iid;
                GunPlane.SetActive(false);
            }

            if (userInput)
            {
                // The rotate listener stays active for the whole session and is removed in
                // OnCancelButtonClick.
                userInput.ListenButton(DefinedControls.Fire1, UpdateRotate, ButtonListenType.Press);
            }

            needUp = true; //"検分開始"フラグ
            // The room is scaled by the item's DisplayScal. The clone's own scale is reset to 1
            // below, so only the room scaling applies.
            if(ii)
            CustomRoom.transform.localScale = new Vector3(ii.DisplayScal, ii.DisplayScal, ii.DisplayScal);
            else
            CustomRoom.transform.localScale = new Vector3(1f, 1f, 1f);
            // Passing true disables colliders and makes any rigidbody kinematic. It also adds the
            // timed Destroy component.
            DropDestroySliderPanel.SetComponents(examineItemClone, true);
            Setlayer(examineItemClone.transform);
            examineItemClone.transform.localScale = new Vector3(1, 1, 1);
            GenSingleton<MainUI>.Instance.DefaultSound(1);


            GenSingleton<MainUI>.Instance.dialogueWindow.ForceToPit1(true);
            
        }

        public void GeneratePartCell()
        {
            // Checks slots 0 to 9 and adds a cell only where the weapon reports a part transform.
            // Filled slots show the part's sprite; empty ones show partDefIcon. All highlights are
            // then reset.
            ClearPartCell();
            for (int i = 0; i < 10; i++)
            {
                Transform partTransform = GetPartTransform(i);
                if (partTransform)
                {
                    GameObject cell = Instantiate(PartCellPafab, PartCells);
                    Sprite partIcon = SetPartIcon(i);
                    if(partIcon == null)
                    cell.GetComponent<PartCell>().SetUp(partTransform, this,partDefIcon, i, false);
                    else
                    cell.GetComponent<PartCell>().SetUp(partTransform, this, partIcon, i, true);
                }
            }
            WarningPartCell(0,true);
        }

        public void WarningPartCell(int _id,bool _clear = false)
        {
            // When _clear is true, every cell goes back to normal and _id is ignored. Otherwise
            // only cells whose code equals _id are highlighted as warnings.
            if (PartCells.childCount == 0)
                return;
            for (int i = 0; i < PartCells.childCount; i++)
            {
                if(_clear)
                {
                    PartCells.GetChild(i).GetComponent<Image>().color = normalPartCell;
                }
                else if (_id == PartCells.GetChild(i).GetComponent<PartCell>().code)
                {
                    PartCells.GetChild(i).GetComponent<Image>().color = warningPartCell;
                }
                
                
            }
                
        }

        public void ClearPartCell()
        {
            if (PartCells.childCount == 0)
                return;
            for (int i = 0; i < PartCells.childCount; i++)
            {
                // Destroy is deferred to the end of the frame, so the children are still counted
                // until then.
                Destroy(PartCells.GetChild(i).gameObject);
            }
        }

        public void ClearSelectBar()
        {
            if (SelectBar.childCount == 0)
                return;
            for (int i = 0; i < SelectBar.childCount; i++)
            {
                Destroy(SelectBar.GetChild(i).gameObject);
            }
        }

        public Sprite SetPartIcon(int _id)
        {
            // Reads the working gun ID. A value of 0 at _id means the slot is empty, and null
            // tells the caller to use the default icon.
            var parts = MainUI.GetPartsFromGunID(_gunidinend);
            if (parts[_id] != 0)
            {
                return ItemPrefabDictionary.GetItemFromDictionary(parts[_id]).GetSprite(0, 0);
            }
            return null;
        }

        public Transform GetPartTransform(int _id)
        {
            return _Rweapon.CheckPartTransform(_id);
        }

        public void ActiveSelectBar(bool _hasPart, int _code,Transform _partCell)
        {
            // Pressing the open slot again closes the bar and clears the highlights.
            if(curParameter == _code)
            {
                BarAct(false);
                curParameter = -1;
                followSelectBar = null;
                WarningPartCell(0, true);
                return;
            }
            followSelectBar = _partCell;
            ClearSelectBar();
            curParameter = _code;
            bool notEmptyList = false;
            // When the slot already holds a part, an entry with no item and a true flag is listed
            // first.
            if (_hasPart)
            {
                GameObject panel = Instantiate(SelectBarCell, SelectBar);
                panel.GetComponent<SelectBarCell>().GiveAitem(null, this,true);
                notEmptyList = true;
            }
            bool partsListed = ActiveSelectBar2(curParameter);
            // If nothing can be listed, sound 2 plays and the bar stays hidden, but curParameter
            // still holds the slot.
            if (notEmptyList || partsListed)
            {
                BarAct(true);
                WarningPartCell(0, true);
            }
            else
                GenSingleton<MainUI>.Instance.DefaultSound(2);
        }

        public bool ActiveSelectBar2(int _id)
        {
          // Lists one entry for each acceptable part ID that the inventory matrix holds. Returns
          // whether any entry was added.
          return GiveAitems(_Rweapon.CheckForAcceptables(_id));
        }

        public void UseAPart(Aitem _part,bool DeUse)
        {
            List<int> parts = MainUI.GetPartsFromGunID(_gunidinend);
            // Slot 0 can't change while slots 1, 6, 7, 8 or 9 hold parts. Each blocking slot is
            // highlighted, sound 2 plays, and nothing changes.
            if(curParameter == 0)
            {
                var ck = true;
                if (parts[6] != 0)
                {
                    WarningPartCell(6);
                    ck = false;
                }
                if (parts[7] != 0)
                {
                    WarningPartCell(7);
                    ck = false;
                }
                if (parts[8] != 0)
                {
                    WarningPartCell(8);
                    ck = false;
                }
                if (parts[9] != 0)
                {
                    WarningPartCell(9);
                    ck = false;
                }
                if (parts[1] != 0)
                {
                    WarningPartCell(1);
                    ck = false;
                }
                if (!ck)
                {
                    GenSingleton<MainUI>.Instance.DefaultSound(2);
                    return;
                }
            } 
                // The part currently in the slot, or 0 when the slot is empty.
                int removedPartId = parts[curParameter];  //取り外すパーツのID
                if (!DeUse) //使用フラグ
                {
                // Fitting a part first takes one unit of it out of the inventory, under its ID
                // plus "-1".
                dropdestroySlider.SingleDestroy(_part.Startcell, _part.IID.ToString() + "-1", itemMatrix);  //使用したアタッチをDestroy
                    if (removedPartId != 0)
                    {
                        // If the replaced part has no room in the inventory, the part just taken
                        // is collected back, so the swap is undone before returning.
                        if (!itemMatrix.CanInsertAnyFromStart(removedPartId, new InVector2(0, 0), int.MaxValue, int.MaxValue))
                        {

                            itemMenuTab.SingleCollect(ItemPrefabDictionary.GetItemFromDictionary(_part.IID), "-1");  //使用したアタッチしろよ
                            GenSingleton<MainUI>.Instance.DefaultSound(2);
                            return;
                        }
                        else
                            itemMenuTab.SingleCollect(ItemPrefabDictionary.GetItemFromDictionary(removedPartId), "-1");  //外したアタッチしろよ

                    }

                }

                else
                {
                    // Removing a part needs room for it in the inventory; otherwise sound 2 plays
                    // and the gun is unchanged.
                    if (!itemMatrix.CanInsertAnyFromStart(removedPartId, new InVector2(0, 0), int.MaxValue, int.MaxValue))
                    {
                        GenSingleton<MainUI>.Instance.DefaultSound(2);
                        return;
                    }
                itemMenuTab.SingleCollect(ItemPrefabDictionary.GetItemFromDictionary(removedPartId), "-1");  //アイテム入れしろよ


                }
            
                // The working gun ID is updated for this slot, and the displayed gun is rebuilt
                // from it.
                _gunidinend = MainUI.GetGunIDFromPart(_gunidinend, curParameter, _part.IID);
                RefreshGun();

            BarAct(false);
            curParameter = -1;
            GeneratePartCell();
            MainUI.UiSound(attach);
        }

        public bool GiveAitems(List<int> Acceptable)
        {
            bool worked = false;
                foreach (var acPart in Acceptable)
                {
                Aitem item = itemMatrix.GetAitemOfMatrix(acPart);
                    if(item != null)
                {
                    GameObject panel = Instantiate(SelectBarCell, SelectBar);
                    panel.GetComponent<SelectBarCell>().GiveAitem(item, this, false);
                    worked = true;
                }
                }
            return worked;

        }

        public void RefreshGun()
        {
            // The clone is rebuilt from the prefab for iid, keeping its rotation, so the fitted
            // parts match the new gun ID. The prefab must have a Collider and a Rigidbody.
            Vector3 eulerAngles = examineItemClone.transform.localEulerAngles;
            Destroy(examineItemClone);
            examineItemClone = Instantiate(ItemPrefabDictionary.GetItemFromDictionary(iid).gameObject, CustomRoom.transform);
            Transform tr = examineItemClone.transform;
            tr.localEulerAngles = eulerAngles;
            tr.localPosition = new Vector3(0, 0, 0);
            Rigidbody rb = examineItemClone.GetComponent<Rigidbody>();
            examineItemClone.GetComponent<Collider>().enabled = false;
            rb.isKinematic = true;
            _Rweapon = examineItemClone.GetComponent<RangedWeapon>();
                _Rweapon.GunID = _gunidinend;
                _Rweapon.SetInt(false);

                DataPlane(_Rweapon, examineItemClone.GetComponent<InventoryItem>().ItemName);
            Setlayer(tr);
        }

        public void BarAct(bool _on)
        {
            if (_on)
                selectBarBack.alpha = 1;
            else
                selectBarBack.alpha = 0;
            // Like PanelAct on the drop panel, it hides the bar through its CanvasGroup rather
            // than deactivating it.
            selectBarBack.blocksRaycasts = _on;
            selectBarBack.interactable = _on;
        }

        /// <summary>外部からのキャンセル指示</summary>
		public void OnCancelButtonClick()
        {
            // Ignored while fading in or already closing, so a session is never closed twice.
            if (needUp || closing) return;


            if (userInput)
            {
                userInput.CancelListenButton(DefinedControls.Fire1, UpdateRotate, ButtonListenType.Press);
            }

            if (isCustomPanel)
            {
                // A gun from a weapon slot is re-equipped with the edited ID. An inventory gun has
                // one unit removed at _cell under its starting ID, and a unit with the edited ID
                // is collected instead.
                if (isWeaponSlot != 0)
                {
                    itemMenuTab.playerWeaponManager.EquipGun(ItemPrefabDictionary.GetItemFromDictionary(iid), _gunidinend);
                }
                else
                {
                    dropdestroySlider.SingleDestroy(_cell, iid.ToString() + _gunidinstart, itemMatrix);
                    itemMenuTab.SingleCollect(ItemPrefabDictionary.GetItemFromDictionary(iid), _gunidinend);
                }
                BarAct(false);
                GunPlane.SetActive(false);
            }
            PartCells.gameObject.SetActive(false);
            if (examineItemClone)
            {
                Destroy(examineItemClone);
            }
            isCustomPanel = false;
            curParameter = -1;
            iid = 0;
            BarAct(false);
            // closing stays true until the next InitEnable. SetEvr(false) restores the scene
            // lighting straight away, while the rest waits for WaitClose.
            closing = true;
            SetEvr(false);


            StartCoroutine(WaitClose(0.5f));
        }


        // アイテム回転
        //
        // Fire1 を押している間
        private void UpdateRotate()
        {
            // Mouse deltas times rotSpeed, converted with Deg2Rad, turn the clone about its local
            // Y and Z axes. Resetting the timer to 3 keeps the overview visible while rotating.
            if (examineItemClone)
            {
                viweFadeFloat = 3;
                if (overallViwe.alpha != 1)
                {
                    overallViwe.alpha = 1;
                }
                Vector3 rotateVector3 = new Vector3(0, userInput.MouseX * rotSpeed * Mathf.Deg2Rad, userInput.MouseY * rotSpeed * Mathf.Deg2Rad);
                examineItemClone.transform.Rotate(rotateVector3, Space.Self);
            }
        }

        private void Setlayer(Transform _t)
        {
            // Every child is moved to layer 17, and light probes are turned off on mesh renderers,
            // so probe lighting does not affect the display.
            Transform[] childTransforms = _t.GetComponentsInChildren<Transform>();
            foreach (Transform child in childTransforms)
            {
                child.gameObject.layer = 17;
                MeshRenderer mr = child.GetComponent<MeshRenderer>();
                if (mr)
                {
                    mr.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
                }
            }
        }

        /// <summary>閉じるコルーチン</summary>
		private IEnumerator WaitClose(float delay)                                 //
		{
            // A real-time wait so the close finishes even when Time.timeScale is zero. The game is
            // unpaused before the object is deactivated and the player menu is shown again.
            yield return new WaitForSecondsRealtime(delay);    //

            PlayerSlot.Instance.tpsCamera.canRotate = true;      	//カメラ回転の阻止解除
            canvas.alpha = 0;          //Alphaを0にして見えなくする

            PlayerSlot.Instance.hud.EnableHud();
            PlayerSlot.Instance.tipGenerator.gameObject.SetActive(true);

            playerMenuEnabler.PauseGame(false);			//ゲームポーズ解除
            gameObject.SetActive(false);
            playerMenuEnabler.EnablePlayerMenu();//手持ちメニュー出す


            GenSingleton<MainUI>.Instance.dialogueWindow.ForceToPit1(false);
        }

		/// <summary>
		/// True applies the room's light color and shows CustomRoom. False restores the ambient
		/// light saved in Awake and hides the room.
		/// </summary>
		private void SetEvr(bool _on)
        {

            if (_on)
            {
                RenderSettings.ambientLight = customLightColor;
            }
            else
            {
                RenderSettings.ambientLight = abcolor;

            }

            CustomRoom.SetActive(_on);

        }

        /// <summary>
        /// An inspector-editable entry with a name, an icon and an index. The NormalGunCustom and
        /// PistolCustom lists hold these.
        /// </summary>
        [Serializable]
        public class CustomParameter
        {
            public string Name;
            public Sprite Icon;
            public int Index;
        }
    }
}
