/*
 * Drives a ranged weapon for an AI shooter: it chooses where to fire, turns the body and points
 * the look IK there, and copies the weapon's state into the AI brain's world state and memory. The
 * target comes from ProcessCommand(GearCommandEnemyInfo). Each Update then recomputes
 * tryFireToPosition from that target's visible bone, or, with no target, from a point far along
 * the body's velocity or facing. Each command handler calls the base driver and then sets
 * lastCommandFinished. Pull-out, holster and reload leave it false until the animator enters the
 * idle-with-weapon or empty state. Fire commands are refused while no enemy is set; weaponLoaded
 * is cleared when the clip runs empty and set again when a reload completes.
 */
using Assets.IntenseTPS.Scripts.AI;
using Assets.IntenseTPS.Scripts.AI.AIDirectors;
using Assets.IntenseTPS.Scripts.AI.AIDirectors.Humanoid;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LookIK;
using Assets.IntenseTPS.Scripts.Inventory;

using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{

    /// <summary>
    /// ai ranged weapon driver.
    /// 
    /// knows who to fire to and when to NOT fire
    /// 
    /// </summary>
    public class AIShooterRangedWeaponDriver : RangedWeaponDriver, IGearCommandHandler<GearCommandEnemyInfo>
    {
        public override bool LastCommandFinished()
        {
            return lastCommandFinished;
        }

        /// <summary>
        /// Starts true, so a new driver reports that no command is pending.
        /// </summary>
        private bool lastCommandFinished = true;
        private Rigidbody rb;

        /// <summary>
        /// The current enemy. Null blocks fire commands and makes TargetAnglesVH return zero.
        /// </summary>
        AIMemInfoEnemy targetEnemyInfo;
        AIDirectorShooterWeaponManager aiShooterWeaponMan;

        private AIBrain _aiBrain;
        /// <summary>
        /// Read from the weapon manager's ai the first time it is needed and cached once it is
        /// non-null; it stays null while no manager exists.
        /// </summary>
        private AIBrain _AIBrain
        {
            get
            {
                if (_aiBrain == null && aiShooterWeaponMan)
                {
                    _aiBrain = aiShooterWeaponMan.ai;
                }
                return _aiBrain;
            }
        }

        /// <summary>
        /// Vertical and horizontal angles from the head to tryFireToPosition, relative to the
        /// agent, each clamped to its estimated aim range.
        /// </summary>
        protected override Vector2 TargetAnglesVH
        {
            get
            {
                if (targetEnemyInfo != null && userHeadTransform && AgentTransform)
                {
                    Vector2 angles = LookIKManager.GetTargetAnglesVH(tryFireToPosition, userHeadTransform.position, AgentTransform);
                    angles = new Vector2(
                        Mathf.Clamp(angles.x, estimatedAimAngleMinMaxVertical.x, estimatedAimAngleMinMaxVertical.y),
                        Mathf.Clamp(angles.y, estimatedAimAngleMinMaxHorizontal.x, estimatedAimAngleMinMaxHorizontal.y));
                    return angles;
                }
                return Vector2.zero;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            aiShooterWeaponMan = CurrentGearOwner.GetComponent<AIDirectorShooterWeaponManager>();
            // A zero override falls back to 640. For example, 640 gives 60/640 = 0.09375, and an
            // override of 300 gives 0.2.
            _RWeaponPropholder.fireRate = 60 / (aiShooterWeaponMan.overrideFireSpeed == 0 ? 640f : aiShooterWeaponMan.overrideFireSpeed);
            rb = CurrentGearOwner.GetComponent<Rigidbody>();
        }

        /// <summary>
        /// Marks the weapon as loaded and removes any projectile entries already in the brain's
        /// memory.
        /// </summary>
        protected override void LateAwake()
        {
            base.LateAwake();

            if (_AIBrain != null)
            {
                _AIBrain.WorldState.SetKey(AIWorldKeys.weaponLoaded, true);
                // ToList builds the list of matches before Remove is called.
                _AIBrain.Memory.Remove(_AIBrain.Memory.Items.OfType<AIMemInfoCurrentRangedWeaponProjectile>().ToList());
            }
        }

        /// <summary>
        /// Turning and look IK read tryFireToPosition before UpdateFireToPosition refreshes it
        /// later in this method, so they use the value from the previous frame.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (locomControllerTurnedWeapon != null)
            {
                // The target's height is replaced with the agent's own height, so turning happens
                // only in the horizontal plane.
                locomControllerTurnedWeapon.TurnToPosition = new Vector3(tryFireToPosition.x, AgentTransform.position.y, tryFireToPosition.z);
            }

            if (lookIKController != null)
            {
                if (targetEnemyInfo != null)
                {
                    lookIKController.lookAtPosition = tryFireToPosition;
                }
                else
                {
                    // With no target, the look point is 5000 units straight ahead of the agent.
                    lookIKController.lookAtPosition = AgentTransform.position + AgentTransform.forward * 5000f;
                }
            }

            if (IsAiming)
            {
                UpdateAimLookIKAdditionalAngles();
            }

            UpdateFireToPosition();

            if (_RWeaponPropholder.IsAiming)
            {
                SetAimPosRot();
            }
        }

        /// <summary>
        /// If the body moves faster than 0.5 units per second, the point lies 50000 units along the
        /// direction of movement from this transform; otherwise it lies along this transform's
        /// forward. For example, moving east at 2 units per second puts the point 50000 units east.
        /// </summary>
        private void UpdateFireToPosition()
        {
            if (targetEnemyInfo != null)
            {
                tryFireToPosition = targetEnemyInfo.GetVisibleBonePos();
            }
            else
            {
                if (rb && rb.velocity.magnitude > 0.5f)
                    tryFireToPosition = transform.position + rb.velocity.normalized * 50000.0f;
                else
                    tryFireToPosition = transform.position + transform.forward * 50000.0f;
               
            }
        }

        /// <summary>
        /// Replaces the brain's projectile memory with a single entry. It uses the override ammo ID
        /// when that is non-zero, and otherwise the weapon's first firable projectile type; _ammo
        /// is set only in the second case.
        /// </summary>
        public override void ProcessCommand(GearCommandPullOutWeapon command)
        {
            base.ProcessCommand(command);
            lastCommandFinished = false;

            _AIBrain.WorldState.SetKey(AIWorldKeys.weaponArmed, true);
            _AIBrain.Memory.Remove(_AIBrain.Memory.Items.OfType<AIMemInfoCurrentRangedWeaponProjectile>().ToList());

            if (aiShooterWeaponMan.overrideAmmo != 0)
            {
                _AIBrain.Memory.Add(new AIMemInfoCurrentRangedWeaponProjectile(ItemPrefabDictionary.GetItemFromDictionary(aiShooterWeaponMan.overrideAmmo).gameObject));
            }
            else
            {
                var projectileItem = ItemPrefabDictionary.GetItemFromDictionary(_RWeaponPropholder.FirableProjectileTypes[0]);
                _ammo = projectileItem.gameObject;
                 _AIBrain.Memory.Add(new AIMemInfoCurrentRangedWeaponProjectile(projectileItem.gameObject));
            }
        }


        public GameObject _ammo;
        public override void ProcessCommand(GearCommandHolsterWeapon command)
        {
            base.ProcessCommand(command);
            lastCommandFinished = false;
            _AIBrain.WorldState.SetKey(AIWorldKeys.weaponArmed, false);
        }

        #region fire weapon
        /// <summary>
        /// An AI never fires without a target.
        /// </summary>
        public override bool CanProcessCommand(GearCommandFireWeapon command)
        {
            return base.CanProcessCommand(command) && targetEnemyInfo != null;
        }
        #endregion

        #region aim weapon
        /// <summary>
        /// Aiming finishes at once. SIGHT sets the Normal aim type only when cover is not active,
        /// NOT_AIMING always sets Normal, and any other aim type leaves the key unchanged.
        /// </summary>
        public override void ProcessCommand(GearCommandAimWeapon command)
        {
            base.ProcessCommand(command);
            lastCommandFinished = true;
            switch (command.AimType)
            {
                case AimType.SIGHT:
                    if (!coverMan.IsCoverActive) _AIBrain.WorldState.SetKey(AIWorldKeys.aiAimType, AIAimType.Normal);
                    break;
                case AimType.NOT_AIMING:
                    _AIBrain.WorldState.SetKey(AIWorldKeys.aiAimType, AIAimType.Normal);
                    break;
            }
        }
        #endregion

        #region unaim weapon
        public override void ProcessCommand(GearCommandUnAimWeapon command)
        {
            base.ProcessCommand(command);
            lastCommandFinished = true;
            _AIBrain.WorldState.SetKey(AIWorldKeys.aiAimType, AIAimType.NotAiming);
        }
        

        #endregion

        #region fire weapon

        /// <summary>
        /// Raises the weapon's alarm through MainUI before firing. A clip count of zero or less
        /// afterwards clears weaponLoaded.
        /// </summary>
        public override void ProcessCommand(GearCommandFireWeapon command)
        {
            MainUI.Instance.Alarm(_RWeaponPropholder.Alarm);
            base.ProcessCommand(command);
            if (_RWeaponPropholder.CurClipProjectileCount <= 0 && _AIBrain != null)
            {
                _AIBrain.WorldState.SetKey(AIWorldKeys.weaponLoaded, false);

            }
            lastCommandFinished = true;
        }
        #endregion

        #region reload weapon
        public override void ProcessCommand(GearCommandReloadWeapon command)
        {
            base.ProcessCommand(command);
            lastCommandFinished = false;
        }

        #endregion

        #region weapon events

        /// <summary>
        /// Entering either of these states ends a pending pull-out, holster or reload.
        /// </summary>
        public override void OnStateEnterCurrentUser(AnimatorStateInfo stateInfo)
        {
            base.OnStateEnterCurrentUser(stateInfo);

            if (stateInfo.shortNameHash == state_IdleWithWeapon || stateInfo.shortNameHash == state_Empty)
            {
                lastCommandFinished = true;
            }
        }

        public override void CurrentUserReloadingReloadDone01()
        {
            base.CurrentUserReloadingReloadDone01();

            _AIBrain.WorldState.SetKey(AIWorldKeys.weaponLoaded, true);
        }
        #endregion

        public bool CanProcessCommand(GearCommandEnemyInfo command)
        {
            return true;
        }

        /// <summary>
        /// A null command or a null EnemyInfo clears the target.
        /// </summary>
        public void ProcessCommand(GearCommandEnemyInfo command)
        {
            if (command != null && command.EnemyInfo != null)
            {
                targetEnemyInfo = command.EnemyInfo;
            }
            else
            {
                targetEnemyInfo = null;
            }
        }
    }
}
