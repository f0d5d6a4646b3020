/*
 * Extends a ranged weapon with a clip object that the hands move in view during a reload. SetInt
 * finds or creates the clip and loads it. When a reload starts, ProcessCommand saves the clip's
 * pose, count and projectile. The hand-on-clip step moves the clip to the left hand and applies
 * the new ammo, and the clip-to-weapon step puts it back. OnCancelReload, also reached from
 * OnUserAgentDead, rolls back to the saved values, so ProcessCommand must run before it.
 */
using UnityEngine;
using Assets.IntenseTPS.Scripts.Inventory;
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    public class RangedWeaponWithVisibleClip<T_Clip, T_Projectile> : RangedWeapon where T_Clip : Clip<T_Projectile>
        where T_Projectile : Projectile
    {
        [SerializeField]
        public T_Clip currentClip;

        private T_Clip tempNewClip;

        /// <summary>
        /// Projectile prefab from the reload command, applied to the clip when the hand reaches it.
        /// </summary>
        private GameObject reloadEnterRCProjectilePrefab;
        /// <summary>
        /// The clip's projectile at reload start, or the command's projectile if the clip had none.
        /// It is restored on cancel.
        /// </summary>
        private GameObject reloadEnterCurClipProjectile;
        /// <summary>
        /// Count that a full reload sets the clip to, capped at clip capacity. Single reloads do
        /// not use it.
        /// </summary>
        private int reloadEnterCount = 0;
        private int reloadEnterCurClipCount = 0;
        private Vector3 _clipLocalPos; //记录进入换弹状态时的弹夹件位置
        private Vector3 _clipLocalScale; //记录进入换弹状态时的弹夹件缩放
        private Quaternion _clipLocalRot; //记录进入换弹状态时的弹夹件角度
        /// <summary>
        /// Parent of the clip when SetInt ran. The clip returns under it after the reload.
        /// </summary>
        private Transform _clipT;

        protected T_Clip CurrentClip => currentClip;
        /// <summary>
        /// With no clip, the count and capacity read 0, the HUD sprite reads null and the name
        /// reads empty.
        /// </summary>
        public override int CurClipProjectileCount => !currentClip ? 0 : currentClip.CurrentCount;
        public override int ClipMaxProjectileCount => !currentClip ? 0 : currentClip.MaxCount;
        public override Sprite ProjectileHud => !currentClip || !currentClip.Projectile ? null : currentClip.Projectile.HudSprite;
        public override string ProjectileName => !currentClip || !currentClip.Projectile ? "" : currentClip.Projectile.ProjectileName;

        public override void SetInt(bool inhand = false)
        {
            base.SetInt(inhand);
            // Prefers a clip under the magazine part and falls back to any clip among this
            // weapon's children.
            if (!currentClip)
            {
                if (MagazineP)
                    currentClip = MagazineP.gameObject.transform.GetComponentInChildren<T_Clip>();
                else
                    currentClip = GetComponentInChildren<T_Clip>();
            }


            ///若弹夹为空，自动生成假弹夹
            if (!currentClip)
            {
                // If no clip is found, an empty one-round "chamber" clip is created under the
                // weapon and chamberLoad is set, so the weapon still has a clip to count and
                // reload.
                GameObject chamberW = new GameObject("chamber");
                chamberW.transform.parent = transform;
                currentClip = chamberW.AddComponent<T_Clip>();
                currentClip.maxCount = 1;
                currentClip.CurrentCount = 0;
                chamberLoad = true;
            }
            _clipT = currentClip.gameObject.transform.parent;

            // In hand, the count and ammo ID come from the player's weapon manager, from the
            // secondary or primary slot according to its secondary flag. An ammo ID of 0 loads the
            // first firable projectile type and leaves the count unchanged.
            if (inhand)
            {
                PlayerWeaponManager pWM =
                    Common.PlayerSlot.playerTransform.GetComponent<PlayerWeaponManager>();
                int ammo;
                int count;
                count = pWM.secondary ? pWM.secondaryCount : pWM.primaryCount;
                ammo = pWM.secondary ? pWM.secondaryAmmo : pWM.primaryAmmo;

                if (ammo != 0)
                {
                    var pro = ItemPrefabDictionary.GetItemFromDictionary(ammo).GetComponent<T_Projectile>();
                    currentClip.SetProjectile(pro);
                    currentClip.CurrentCount = count;
                }
                else
                {
                    var item = ItemPrefabDictionary.GetItemFromDictionary(FirableProjectileTypes[0]);
                    currentClip.SetProjectile(item.GetComponent<T_Projectile>());
                }
            }
            else
            {
                // Out of hand, the clip is filled with the first firable projectile type at full
                // capacity.
                var item = ItemPrefabDictionary.GetItemFromDictionary(FirableProjectileTypes[0]);
                currentClip.SetProjectile(item.GetComponent<T_Projectile>());
                currentClip.CurrentCount = currentClip.MaxCount;
            }
            CurrentProjectileID = currentClip.ProjectileId;
        }

        public override bool CanProcessCommand(GearCommandReloadWeapon command)
        {
            // A reload needs a clip and a command projectile that carries this weapon's projectile
            // component.
            return base.CanProcessCommand(command) && command.Projectile && currentClip &&
                   command.Projectile.GetComponent<T_Projectile>();
        }

        public override void ProcessCommand(GearCommandReloadWeapon command)
        {
            base.ProcessCommand(command);
            if (currentClip)
            {
                //transform
                var clipTransform = currentClip.transform;
                // This local pose lets the clip go back to its exact spot after the hand has
                // carried it.
                _clipLocalPos = clipTransform.localPosition;
                _clipLocalScale = clipTransform.localScale;
                _clipLocalRot = clipTransform.localRotation;

                reloadEnterRCProjectilePrefab = command.Projectile;

                // For example, a command holding 45 rounds on a 30-round clip stores 30, and one
                // holding 12 stores 12. The clip is later set to this value, not topped up by it.
                if (!singleReload)
                {
                    //clip count
                    reloadEnterCount = command.ProjectileHaveCount;
                    if (reloadEnterCount > ClipMaxProjectileCount)
                        reloadEnterCount = ClipMaxProjectileCount;
                }

                reloadEnterCurClipCount = currentClip.CurrentCount;

                reloadEnterCurClipProjectile = currentClip.Projectile ? currentClip.Projectile.gameObject : command.Projectile;
            }
        }

        public override void CurrentUserReloadingHandOnClip01()
        {
            if (alreadyEnteredReloadingHandOnClip01)
                return;
            base.CurrentUserReloadingHandOnClip01();
            if (currentClip)
                {
                    var clipTransform = currentClip.transform;
                    clipTransform.SetParent(_RWeaponDriver.RWeaponCharBones.LeftHandFixer);
                    //clip item handler
                    if (!singleReload)
                    {
                        // A full reload replaces the count, whatever the clip held before.
                        currentClip.CurrentCount = reloadEnterCount;
                    }
                    else
                    {
                        // A single reload adds one round per call up to MaxCount. For example, 4
                        // of 6 becomes 5, and a full clip stays at 6.
                        if (currentClip.CurrentCount != currentClip.MaxCount)
                        {
                            currentClip.CurrentCount++;
                        }
                        else
                        {
                            currentClip.CurrentCount = currentClip.MaxCount;
                        }
                    }
                    // The clip takes the command's projectile type. Its zeroed local position and
                    // rotation then seat it on the fixer's origin, while its scale is left as it
                    // was.
                    currentClip.SetProjectile(reloadEnterRCProjectilePrefab.GetComponent<T_Projectile>());

                    //localPos
                    currentClip.transform.localPosition = Vector3.zero;
                    currentClip.transform.localRotation = Quaternion.identity;
                }
        }
        public override void CurrentUserReloadingClipToWeapon01()
        {
            if (alreadyEnteredReloadingClipToWeapon01)
                return;
            base.CurrentUserReloadingClipToWeapon01();
            var _currentClip = currentClip;
            if (_currentClip)
            {
                var clipTransform = _currentClip.transform;
                // The clip goes back to the parent recorded in SetInt, or to the magazine part if
                // none was recorded. Its pose from reload start is then restored.
                if (!_clipT)
                    clipTransform.SetParent(MagazineP.transform);
                else
                {
                    clipTransform.SetParent(_clipT);
                }

                //localPos
                clipTransform.localPosition = _clipLocalPos;
                clipTransform.localRotation = _clipLocalRot;
                clipTransform.localScale = _clipLocalScale;
            }
        }
        protected override void OnCancelReload()
        {
            base.OnCancelReload();
            if (currentClip)
            {
                // The clip goes back under the magazine part with the pose saved at reload start.
                // If there is no magazine part, its parent is left unchanged.
                MonoBasedInventoryGear.SetGearComponents(currentClip.transform, false);
                var clipTransform = currentClip.transform;
                if (MagazineP)clipTransform.SetParent(MagazineP.transform);
                clipTransform.localPosition = _clipLocalPos;
                clipTransform.localRotation = _clipLocalRot;
                clipTransform.localScale = _clipLocalScale;
            }
            // Count and projectile revert to the values captured in ProcessCommand, which undoes
            // what the hand-on-clip step applied.
            currentClip.CurrentCount = reloadEnterCurClipCount;
            currentClip.SetProjectile(reloadEnterCurClipProjectile.GetComponent<T_Projectile>());
        }
        public override void OnUserAgentDead()
        {
            base.OnUserAgentDead();
            // A reload cut short by death is rolled back. A successful one keeps its ammo.
            if (IsReloadingWeapon && !lastReloadSuccessful)
                OnCancelReload();
        }
    }
}
