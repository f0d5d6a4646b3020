/*
 * Runs an AI agent's cover behaviour. Each update it reads cover-action entries from the
 * blackboard, enters or leaves cover through the CoverManager, and writes isInCover and
 * isCoverValid into the world state. Entering or exiting starts a timed coroutine that keeps the
 * action unfinished and uninterruptible for coverEnterExitTime seconds. Aim events from the
 * WeaponManager, subscribed in Start, switch locomotion between an upright sight-aim posture and
 * the cover idle posture. InitAIMono must set the brain before OnUpdate runs, because OnUpdate
 * reads ai straight away.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using System.Collections;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIDirectors.Humanoid
{
    public class AIDirectorCover : MonoBehaviour, IAIDirector
    {
        /// <summary>
        /// Seconds the director stays unfinished after each enter or exit order.
        /// </summary>
        [SerializeField] private float coverEnterExitTime = 1f;
        /// <summary>
        /// Starts true, so the director counts as finished and interruptible until a cover action
        /// begins.
        /// </summary>
        private bool _stateFinished = true;
        private AIBrain ai;
        private float coverEnterTime;
        private AIMemInfoCoverPosition curCoverInfo;
        private CoverManager coverMan;
        private WeaponManager _weaponMan;
        /// <summary>
        /// Number of wait coroutines still pending, so overlapping enter and exit waits finish the
        /// state only when the last one ends.
        /// </summary>
        private int _yieldCount = 0;
        private AimType curAimType = AimType.NOT_AIMING;

        #region LOCOM_HELPERS

        /// <summary>
        /// Null when there is no CoverManager on this object, which SetLocomForCoverIdle checks
        /// before touching locomotion.
        /// </summary>
        private Controllers.Humanoid.Locomotion.LocomotionController locomController
        {
            get
            {
                return coverMan ? coverMan.LocomController : null;
            }
        }

        #endregion

        #region ACTION_START

        public void InitAIMono(AIBrain ai)
        {
            this.ai = ai;
        }

        private void Start()
        {
            coverMan = GetComponent<CoverManager>();

            // The weapon manager is optional; without it no aim events arrive and curAimType stays
            // NOT_AIMING.
            _weaponMan = GetComponent<WeaponManager>();
            if (_weaponMan)
            {
                _weaponMan.WeaponEvents.OnRangedWeaponAim += OnRangedWeaponAim;
                _weaponMan.WeaponEvents.OnRangedWeaponUnAim += OnRangedWeaponUnAim;
            }
        }

        public void OnStart(AIBrain ai)
        {
        }

        #endregion ACTION_START

        #region ACTION_UPDATE

        public void OnUpdate()
        {
            // Blackboard orders are applied first, so a cover entered this frame is judged below
            // in the same update.
            OnActionActivated();

            if (coverMan.IsCoverActive)
            {
                // Drifting more than 0.15 units from the cover point makes cover invalid, but only
                // after a 3 second grace period since entering. For example, 0.3 units away 2
                // seconds after entering still uses the cover's own IsValid.
                if (Vector3.Distance(curCoverInfo.Position, ai.Transform.position) > 0.15f && Time.time - coverEnterTime > 3f)
                {
                    ai.WorldState.SetKey(AIWorldKeys.isCoverValid, false);
                }
                else
                {
                    ai.WorldState.SetKey(AIWorldKeys.isCoverValid, curCoverInfo.IsValid);
                }
            }
            else
            {
                // When not in cover, cover is reported valid.
                ai.WorldState.SetKey(AIWorldKeys.isCoverValid, true);
            }
        }

        private void OnRangedWeaponAim(AimType _aimType)
        {
            curAimType = _aimType;
            // Only sight aiming while in cover changes posture. The cover override drops to one
            // below the weapon override priority so the weapon's locomotion wins, and the agent
            // stands and stops turned movement.
            if (coverMan.IsCoverActive && curAimType == AimType.SIGHT)
            {
                coverMan.LocomMan.SwitchPriority(CoverManager.c_OverrideKey, (short)(GameManager.weaponOverridePriority - 1));
                locomController.TurnedMovement = false;
                locomController.OverrideTurnToDir = false;
                locomController.IsCrouching = false;
            }
        }

        private void OnRangedWeaponUnAim()
        {
            curAimType = AimType.NOT_AIMING;
            SetLocomForCoverIdle();
        }

        private void SetLocomForCoverIdle()
        {
            if (locomController == null)
            {
                return;
            }

            // Does nothing outside cover or when no cover info is held.
            if (coverMan.IsCoverActive && curCoverInfo != null)
            {
                // Gives the cover override its normal priority back after aiming lowered it.
                coverMan.LocomMan.SwitchPriority(CoverManager.c_OverrideKey, GameManager.coverOverridePriority);
                locomController.IsCrouching = curCoverInfo.IsCrouch;
                locomController.OverrideTurnToDir = true;
                locomController.TurnedMovement = true;
            }
        }

        private IEnumerator WaitAndSetStateFinished(float _waitForSecs)
        {
            _yieldCount++;
            yield return new WaitForSeconds(_waitForSecs);
            _yieldCount--;

            // Example with coverEnterExitTime 1: an Enter, then an Exit 0.5 s later, raise the
            // count to 2. The first wait ends and the count drops to 1, so the state stays
            // unfinished. The second ends and the count drops to 0, so it finishes.
            if (_yieldCount <= 0)
            {
                _stateFinished = true;
            }
        }

        public void OnActionActivated()
        {
            // Every cover-action entry on the blackboard is handled in order, so several entries
            // in one frame are all applied.
            var coverActionBbDatas = ai.Blackboard.GetAllBBDatasOfType<AIBbDataCoverAction>();
            foreach (var coverBbData in coverActionBbDatas)
            {
                if (coverBbData != null)
                {
                    // An entry without CoverInfo keeps the previously held cover info, so an Exit
                    // entry does not need to carry one.
                    curCoverInfo = coverBbData.CoverInfo != null ? coverBbData.CoverInfo : curCoverInfo;
                    if (coverBbData.ActionType == CoverActionType.Enter)
                    {
                        coverEnterTime = Time.time;
                        // Records the current cover on the blackboard until the Exit branch
                        // removes it.
                        ai.Blackboard.Add(new AIBbDataCurrentActionCover(curCoverInfo), BlackboardDataSurviveTime.UntilRemove);
                        // isInCover takes whatever EnterCover returns.
                        ai.WorldState.SetKey(AIWorldKeys.isInCover, coverMan.EnterCover(false, curCoverInfo.Position, curCoverInfo.Normal));
                        _stateFinished = false;
                        StartCoroutine(WaitAndSetStateFinished(coverEnterExitTime));
                        SetLocomForCoverIdle();
                        // At the moment of entering, a tighter 0.1 unit threshold applies with no
                        // grace period.
                        if (Vector3.Distance(curCoverInfo.Position, ai.Transform.position) > 0.1f)
                        {
                            ai.WorldState.SetKey(AIWorldKeys.isCoverValid, false);
                        }
                        else
                        {
                            ai.WorldState.SetKey(AIWorldKeys.isCoverValid, curCoverInfo.IsValid);
                        }
                    }
                    else if (coverBbData.ActionType == CoverActionType.Exit)
                    {
                        _stateFinished = false;
                        StartCoroutine(WaitAndSetStateFinished(coverEnterExitTime));
                        coverMan.ExitCover();
                        ai.WorldState.SetKey(AIWorldKeys.isInCover, false);
                        ai.Blackboard.RemoveAllItemsOfType<AIBbDataCurrentActionCover>();
                        // Clearing the info makes later SetLocomForCoverIdle calls do nothing
                        // until the next Enter.
                        curCoverInfo = null;
                    }
                }
            }
        }

        /// <summary>
        /// Same flag as IsInterruptable, so the action can be interrupted only once it counts as
        /// finished.
        /// </summary>
        public bool HasStateFinished()
        {
            return _stateFinished;
        }

        #endregion ACTION_UPDATE

        #region ACTION_EXIT

        public void OnActionExit()
        {
            // Forces the finished state even while wait coroutines are pending; those still lower
            // _yieldCount when they end.
            _stateFinished = true;
        }

        #endregion ACTION_EXIT

        #region HELPERS

        public bool IsInterruptable()
        {
            return _stateFinished;
        }

        public void OnAgentDead()
        {
            enabled = false;
        }

        #endregion HELPERS
    }
}
