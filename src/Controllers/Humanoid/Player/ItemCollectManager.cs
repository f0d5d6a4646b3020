/*
 * Scans around the player at a fixed interval for objects that can be picked up or used, shows
 * screen-space tips for them and for nearby living enemies, and picks the single best target.
 * UpdateCollectables keeps bestPickableItem and invCanCollect current. Update runs it every
 * collectableCheckInterval, and pressing Use runs it again just before CollectBestPickable acts.
 * Objects with an Interconvertible are used, paying any required items from the inventory or from
 * the drop panel's recovery progress; other objects go to the item menu tab. Scene references come
 * from PlayerSlot.Instance in Awake.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.Other;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Player
{
    public class ItemCollectManager : LayeredManagerBase<ItemCollectorController>
    {
        [HideInInspector]
        public Transform tpCameraTransform;
        [HideInInspector]
        public ScreenSpaceWorldTipGenerator tipGenerator;

        private ItemMenuTab itemMenuTab;

        [Space]
        [SerializeField] private Vector3 checkCapsuleCenter = new Vector3(0f, 0.13f, 0.45f);
        [SerializeField]
        private float checkCapsuleHeight = 2.35f;
        [SerializeField]
        private float checkCapsuleRadius = .65f;
        /// <summary>
        /// Applies to the overlap and to both raycasts.
        /// </summary>
        [SerializeField]
        bool alsoCheckTriggers = true;
        [SerializeField]
        LayerMask collectableItemLayers;

        /// <summary>
        /// Length of the camera-to-item visibility ray; items farther than this from the camera get
        /// no tip.
        /// </summary>
        [SerializeField] private float collectablesNearRaySize = 15f;
        [SerializeField] private float collectableCheckInterval = 0.15f;
        [SerializeField] private float canCollectRayStartHeight = 1f;
        /// <summary>
        /// Straight-line limit between the player's pivot and the item's pivot for the item to be
        /// chosen as best.
        /// </summary>
        [SerializeField] private float canCollectAtDistance = 1f;
        [SerializeField] private float canCollectRaySize = 1.2f;
        [SerializeField] private LayerMask collectablesNearRayMask;

        [Header("****enemy check****")]
        public bool enableCheckEnemy;
        [SerializeField]
        private float checkEnemyRadius = 50f;
        [SerializeField]
        LayerMask EnemysMask;

        [Space]
        float lastCollectableCheckTime;
        /// <summary>
        /// Best target from the latest scan; null when nothing qualifies or the inventory cannot
        /// take it.
        /// </summary>
        GameObject bestPickableItem;
        /// <summary>
        /// True only when the current best target can actually be taken; reset on every scan.
        /// </summary>
        bool invCanCollect;
        UserInput userInput;

        void OnEnable()
        {
            if (GetComponent<UserInput>())
            {
                userInput = GetComponent<UserInput>();
                // Registered for Down with priority 100; OnDisable must pass identical arguments
                // for the listener to be removed.
                userInput.ListenButton(DefinedControls.Use, CollectBestPickable, ButtonListenType.Down, 100);
            }
        }

        void OnDisable()
        {
            if (GetComponent<UserInput>())
            {
                GetComponent<UserInput>().CancelListenButton(DefinedControls.Use, CollectBestPickable, ButtonListenType.Down, 100);
            }

        }

        void Awake()
        {
            // PlayerSlot.Instance must exist by the time this runs; its item tab, camera and tip
            // generator are cached once.
            PlayerSlot plslot = PlayerSlot.Instance;
            itemMenuTab = plslot.playerMenuEnabler.GetTab<ItemMenuTab>();
            tpCameraTransform = plslot.tpsCamera.transform;
            tipGenerator = plslot.tipGenerator;
            // The controller starts with CanCollectItems true; CollectBestPickable checks it
            // before collecting.
            StartUp(new ItemCollectorController());
        }

        void Update()
        {
            // With the 0.15 s default, scans run roughly six or seven times a second whatever the
            // frame rate; tips last interval + 0.1 = 0.25 s, so each one stays up until the next
            // scan.
            if ((Time.time - lastCollectableCheckTime) > collectableCheckInterval)
            {
                UpdateCollectables();
                if (enableCheckEnemy)
                {
                    UpdateEnemys();
                }
                lastCollectableCheckTime = Time.time;
            }
        }

        void CollectBestPickable()
        {
            // Every condition reflects a scan made now. invCanCollect is false when the target
            // cannot be collected.
            UpdateCollectables();
            // The target must also still be active in the hierarchy.
            if (controller.CanCollectItems && bestPickableItem && itemMenuTab && invCanCollect && bestPickableItem.activeInHierarchy)
            {
                Interconvertible imc = bestPickableItem.GetComponent<Interconvertible>();
                if (imc)
                {
                    // A required ID of -1 or a count of 0 means the object costs nothing to use.
                    if (imc.ItemRequireID == -1 || imc.ItemRequireCount == 0)
                    {
                        imc.Use();
                    }
                    else
                    {
                        // For example, if 3 are required and the inventory holds 5, three are
                        // destroyed and the object is used; if it holds 2, the panel fallback is
                        // tried.
                        if (itemMenuTab.GetItemCount(imc.ItemRequireID) >= imc.ItemRequireCount)
                        {
                            itemMenuTab._ItemMatrix.DestroyItem(imc.ItemRequireID, imc.ItemRequireCount);
                            imc.Use();
                        }
                        else
                        {
                            DropDestroySliderPanel panel = itemMenuTab.cellMatrixProps.DropDestroyPanel;
                            // The fallback applies only when the required ID matches the panel's
                            // recovery reward; for example, progress 4 with 3 required leaves 1
                            // before TestRecovery runs.
                            if (imc.ItemRequireID == panel.recoveryReward.ItemID
                                && panel.recoveryProgres >= imc.ItemRequireCount)
                            {
                                panel.recoveryProgres -= imc.ItemRequireCount;
                                panel.TestRecovery();
                                imc.Use();
                            }
                            else
                            {
                                // Neither source covers the cost, so only a sound plays and
                                // nothing is used.
                                MainUI.Instance.DefaultSound(2);
                            }
                        }
                    }
                }
                else
                {
                    itemMenuTab.CollectItemQuick(bestPickableItem, true, 1);
                }
            }
        }
        void UpdateCollectables()
        {
            if (!tipGenerator)
            {
                return;
            }

            // For example, a height of 2.35 puts the endpoints 1.175 below and above the centre;
            // OverlapCapsule treats them as sphere centres, so a 0.65 radius extends the reach to
            // 1.825 each way.
            Vector3 capsuleCenter = transform.TransformPoint(checkCapsuleCenter);
            float offset = checkCapsuleHeight / 2;
            Vector3 lowerBound = capsuleCenter + Vector3.down * offset;
            Vector3 upperBound = capsuleCenter + Vector3.up * offset;
            Collider[] detectedColliders =
                Physics.OverlapCapsule(lowerBound, upperBound, checkCapsuleRadius, collectableItemLayers, alsoCheckTriggers ? QueryTriggerInteraction.Collide : QueryTriggerInteraction.Ignore);

            // Cleared before the loop, so a scan with no valid candidate leaves no target.
            bestPickableItem = null;
            int tipID = 0;

            float minDistanceToCenter = Mathf.Infinity;
            foreach (Collider detectedCollider in detectedColliders)
            {
                GameObject detectedGmObject = detectedCollider.gameObject;
                int invItemID;
                Interconvertible itc = detectedGmObject.GetComponent<Interconvertible>();
                // An object is a candidate if the inventory recognises it or it has an
                // Interconvertible; Interconvertibles already marked as used are skipped.
                if (itemMenuTab.IsCollectable(detectedGmObject, out invItemID) || itc)
                {
                    if (!itc || !itc.uesed)
                    {
                        Transform tForm = detectedCollider.GetComponent<Transform>();
                        Vector3 viewPoint = detectedCollider.gameObject.GetVisibleCenterPos();
                        Ray viewRay = new Ray(tpCameraTransform.position, (-tpCameraTransform.position + viewPoint).normalized);
                        RaycastHit hit;
                        if (Physics.Raycast(viewRay, out hit, collectablesNearRaySize, collectablesNearRayMask, alsoCheckTriggers ? QueryTriggerInteraction.Collide : QueryTriggerInteraction.Ignore))
                        {
                            // The camera ray's first hit must be this collider, so anything on the
                            // mask standing in front hides the item and it gets no tip.
                            if (hit.collider == detectedCollider)
                            {
                                // Every visible candidate gets an icon, not only the best one.
                                tipGenerator.CreateItemTipIcon(invItemID, detectedGmObject, collectableCheckInterval + 0.1f);
                                Ray ray = new Ray(tpCameraTransform.position, tpCameraTransform.forward);
                                // The ray direction has unit length, so the cross product's
                                // magnitude is the item's perpendicular distance from the camera's
                                // aim line; for example, an aim of (0,0,1) and an offset of
                                // (1,0,5) give 1.
                                float distanceToCenter = Vector3.Cross(ray.direction, tForm.position - ray.origin).magnitude;

                                Vector3 _origin = transform.position + Vector3.up * canCollectRayStartHeight;
                                // The candidate closest to the aim line wins, but only among items
                                // within canCollectAtDistance of the player.
                                if (distanceToCenter < minDistanceToCenter && Vector3.Distance(transform.position, tForm.position) < canCollectAtDistance)
                                {
                                    // A ray from the player at canCollectRayStartHeight towards
                                    // the item must hit some collider on the mask within
                                    // canCollectRaySize; which collider it hits is not checked.
                                    if (Physics.Raycast(_origin, (-_origin + viewPoint).normalized, canCollectRaySize, collectablesNearRayMask, alsoCheckTriggers ? QueryTriggerInteraction.Collide : QueryTriggerInteraction.Ignore))
                                    {
                                        bestPickableItem = detectedGmObject;
                                        minDistanceToCenter = distanceToCenter;
                                        tipID = invItemID;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reset so that a scan with no best target leaves this false.
            invCanCollect = false;
            if (bestPickableItem)
            {
                InventoryItemID itc = bestPickableItem.GetComponent<InventoryItemID>();
                PrefabContainer pctc = bestPickableItem.GetComponent<PrefabContainer>();
                Interconvertible custCanCollect = bestPickableItem.GetComponent<Interconvertible>();
                // Interconvertible objects count as collectable without an inventory space check;
                // their cost is checked when they are used.
                if (custCanCollect)
                {
                    invCanCollect = true;
                    tipGenerator.CreateItemTipText(tipID, bestPickableItem, collectableCheckInterval + 0.1f, custCanCollect.TipText);
                }
                else if (itemMenuTab && itemMenuTab.CanCollectItem(itc))
                {
                    invCanCollect = true;
                    tipGenerator.CreateItemTipText(tipID, bestPickableItem, collectableCheckInterval + 0.1f, "");
                }
                else if (itemMenuTab && itemMenuTab.CanCollectContainer(pctc))
                {
                    invCanCollect = true;
                    tipGenerator.CreateItemTipText(tipID, bestPickableItem, collectableCheckInterval + 0.1f, "");
                }
                else
                {
                    // For the full-inventory case the tip text is chosen by GameManager.english,
                    // and then the target is cleared so that Use does nothing.
                    if (GameManager.english)
                    {
                        tipGenerator.CreateItemTipText(tipID, bestPickableItem, collectableCheckInterval + 0.1f, "Inventory full", false);
                    }
                    else
                    {
                        tipGenerator.CreateItemTipText(tipID, bestPickableItem, collectableCheckInterval + 0.1f, "库存已满", false);
                    }
                    bestPickableItem = null;
                }
            }
        }

        void UpdateEnemys()
        {
            if (!tipGenerator)
            {
                return;
            }
            // Every living agent within checkEnemyRadius gets a tip on each scan, with no
            // line-of-sight test.
            Collider[] detectedEnemyColiders = Physics.OverlapSphere(transform.position, checkEnemyRadius, EnemysMask);
            foreach (Collider detectedCollider in detectedEnemyColiders)
            {
                AgentHealth detectedEnemy = detectedCollider.gameObject.GetComponent<AgentHealth>();
                if (detectedEnemy && !detectedEnemy.IsDead)
                {
                    tipGenerator.CreateEnemyTip(detectedEnemy, detectedEnemy.gameObject, collectableCheckInterval + 0.1f);
                }
            }
        }
    }
}
