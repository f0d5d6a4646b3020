/*
 * Drives a panel that lets the player drop or scrap part or all of a stacked inventory cell, with
 * the amount picked on a slider. InitEnable must run first. It stores the item, matrix and cell,
 * adds up a per-unit recovery value from the item and any parts in the cell's gun ID, and sets the
 * slider range to the stack size. OnExecuteClick then either spawns the items in the world or adds
 * their value to recoveryProgres. After that it notifies OnItemDropOrDestroy, removes the count
 * from the matrix and hides the panel. Recovery turns each whole unit of progress into one
 * recoveryReward item.
 */
using System;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine.UI;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab
{
    public class DropDestroySliderPanel : MonoBehaviour
    {
        private ItemMenuTab itemMenuTab;
        private InventoryItem item;
        private ItemMatrix itemMatrix;
        private ItemMenuCell cell;

        private Quaternion B;

        private float itemValue;
        public float recoveryProgres;



        public CanvasGroup canvasGroup;
        [SerializeField] private Slider sliderCount;          
        [SerializeField] private Text infoText;               
        [SerializeField] private Text sliderCountMaxText;//持有数量//

        [SerializeField] public AudioClip recoverySe;
        public AudioClip dorpSe;

        [Space]
        [SerializeField] private Text recoveryButtonText;
        public Text recoveryProgresText;
        public Image recoveryImage;
        public InventoryItem recoveryReward;
        public Sprite readyToRecoveryImage;
        public Sprite waitToRecoveryImage;
        public AudioClip rewardSe;
        public AudioClip canNotRewardSe;

        public void Awake()
        {
            itemMenuTab = transform.GetComponentInParent<ItemMenuTab>();
        }

        /// <summary>
        /// Sets up the panel for one cell. The cell's gun ID must not be "-1" for its parts to
        /// count toward the recovery value.
        /// </summary>
        public void InitEnable(InventoryItem _item, ItemMatrix _itemMatrix,  bool _isDrop, ItemMenuCell _cell)
        {
            itemValue = 0;
            item = _item;
            itemMatrix = _itemMatrix;
            cell = _cell;
            // A part ID of 0 marks an empty slot and is skipped. For example, an item worth 0.2
            // with one fitted part worth 0.05 gives itemValue 0.25, which the button shows as 25点.
            if (_cell.GunID != "-1")
            {
                var parts = MainUI.GetPartsFromGunID(_cell.GunID);
                if(parts.Count != 0)
                {
                    foreach (var partId in parts)
                    {
                        var part = partId != 0 ? ItemPrefabDictionary.GetItemFromDictionary(partId) : null;
                        if(part)
                        {
                            itemValue += part.RecoveryValue;
                        }
                    }
                }
                
            }
            itemValue += _item.RecoveryValue;

            if (!item || itemMatrix == null || !cell)
            {
                gameObject.SetActive(false);
                return;
            }

            PanelAct();

            if (sliderCountMaxText)
            {
                    sliderCountMaxText.text = string.Concat(_cell.CurOverlapCount);
            }

            if (sliderCount)
            {
                // The minimum of 1 means at least one item is always handled, and the maximum is
                // the stack size.
                sliderCount.minValue = 1;
                    sliderCount.maxValue = _cell.CurOverlapCount;
                
                sliderCount.value = 1;

            }

            if (infoText)
            {
                infoText.text = cell.Item.ItemName;
            }

            if(cell && recoveryButtonText)
            {
                recoveryButtonText.text = itemValue * 100 + "点";
            }
        }

        public delegate void ItemDropOrDestroy(string fullID, int _count);

        public ItemDropOrDestroy OnItemDropOrDestroy;

        public void OnExecuteClick(bool isDrop)
        {
            // The slider value is cast to int. The same count is used for the drop, the
            // notification and the matrix removal.
            int count = (int)sliderCount.value;
            if (isDrop)
            {
                Drop(item, count);
            }
            else
            {
                // Progress grows by count times per-unit value. For example, 3 items at 0.25 adds
                // 0.75. TestRecovery then refreshes the display and sprite.
                recoveryProgres += sliderCount.value * itemValue;
                TestRecovery();
                MainUI.UiSound(recoverySe);
            }

            if (OnItemDropOrDestroy != null)
            {
                // Listeners get the item ID followed by the cell's gun ID string. For example,
                // item 12 with gun ID "-1" gives "12-1".
                OnItemDropOrDestroy(item.ItemID.ToString() + cell.GunID, count);
            }


            // Removal from the matrix runs for both branches, after spawning and notifying.
            itemMatrix.Destroy(cell.StartCell, (int)sliderCount.value);
            
            
            PanelAct(false);
        }
        
        #region ↓↓↓処理↓↓↓
        /// <summary>手持ちアイテムを捨てる</summary>
        private void Drop(InventoryItem _item, int _dropCount = 1)
        {
            // Above UseContainerIfMoreThan, one container prefab holding the whole count is
            // spawned. Otherwise one copy per item is spawned at the panel's position with a
            // random rotation.
            MainUI.UiSound(dorpSe);
            DropContainer dropContainer = _item.GetComponent<DropContainer>();
            if (dropContainer && dropContainer.ContainerPrefab && _dropCount > dropContainer.UseContainerIfMoreThan)
            {
                GameObject aContainer = Instantiate(dropContainer.ContainerPrefab,gameObject.GetComponent<Transform>().position , UnityEngine.Random.rotation);
                aContainer.GetComponent<PrefabContainer>().currentCount = _dropCount;

                SetComponents(aContainer);
            }
            else
            {
                // The do-while spawns at least one copy even if the count is 0 or less. Weapon
                // copies take over the cell's gun ID before SetInt(false).
                do
                {
                    GameObject aItem = Instantiate(_item.gameObject, gameObject.GetComponent<Transform>().position,  UnityEngine.Random.rotation);
                    var wea = aItem.GetComponent<RangedWeapon>();
                    if (wea)
                    {
                        wea.GunID = cell.GunID;
                        wea.SetInt(false);
                    }
                    SetComponents(aItem);
                }
                while (--_dropCount > 0);
            }
        }

        /// <summary>
        /// Removes exactly one unit starting at StartCell and notifies listeners with the given
        /// full ID. ExaminePanel uses this when a part or gun is taken out of the inventory.
        /// </summary>
        public void SingleDestroy(InVector2 StartCell, string _fullid, ItemMatrix _itemMatrix)
        {
            if (OnItemDropOrDestroy != null)
            {
                OnItemDropOrDestroy(_fullid, 1);
            }


            _itemMatrix.Destroy(StartCell, 1);

        }



        public void Recovery()
        {
            // Each reward costs one unit of progress. If SingleCollect returns false, the reward
            // is dropped into the world instead. The second TestRecovery updates the text after
            // the deduction.
            if (TestRecovery())
            {
                recoveryProgres = recoveryProgres - 1;
                MainUI.UiSound(rewardSe);
                if (!itemMenuTab.SingleCollect(recoveryReward,"-1"))
                {
                    print("full");
                    Drop(recoveryReward);
                }
                TestRecovery();

            }
            else
            {
                MainUI.UiSound(canNotRewardSe);
            }
        }

        public bool TestRecovery()
        {
            // Progress is shown floored, times 100. For example, 1.304 shows 130点 and counts as
            // ready because it is at least 1.
            recoveryProgresText.text = Math.Floor(recoveryProgres*100) + "点";
            if (recoveryProgres >= 1)
            {
                recoveryImage.sprite = readyToRecoveryImage;
                return true;
            }
            else
            {
                recoveryImage.sprite = waitToRecoveryImage;
                return false;
            }
        }
        #endregion

        #region ↓↓↓処理(生成)↓↓↓

        /// <summary>アイテムにイベントを関連付ける</summary>
        public static void SetComponents(GameObject _go, bool _disabled = false)
        {
            if (!_go) { return; }

            // Spawned objects remove themselves after twice GameManager.deadAgentDestroyTime.
            Destroy aDestroy = _go.AddComponent<Destroy>();
            aDestroy.destroyTime = GameManager.deadAgentDestroyTime * 2f;

            // With _disabled true, colliders are turned off and any rigidbody is made kinematic.
            // ExaminePanel calls it this way for its display clone.
            Collider[] aCols = _go.GetComponents<Collider>();
            foreach (Collider aCol in aCols)
            {
                aCol.enabled = !_disabled;
            }

            Rigidbody aRB;
            if (aRB = _go.GetComponent<Rigidbody>())
            {
                aRB.isKinematic = _disabled;
            }
        }

        #endregion

        public void OnValueChanged()
        {
            if (recoveryButtonText)
            {
                // Previews the recovery value for the current slider count. For example, 4 items
                // at 0.25 shows 100点.
                recoveryButtonText.text = sliderCount.value * itemValue*100 + "点";
            }
        }

        public void PanelAct(bool open = true)
        {
            // Hides the panel through its CanvasGroup instead of deactivating the object, so the
            // component stays active while closed.
            if (open == true)
                canvasGroup.alpha = 1;
            else
                canvasGroup.alpha = 0;
            canvasGroup.interactable = open;
            canvasGroup.blocksRaycasts = open;
        }
    }
}
