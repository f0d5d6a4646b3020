/*
 * Fire action that shoots in bursts at the enemy selected on the blackboard. Replanning rejects it
 * unless that enemy is visible right now, and draws a new random cost. Activation reads the enemy
 * again, picks how many bursts to run and starts the first one. Each burst is a random wait, then
 * a random firing span, during which a fire command is posted on every frame the enemy is visible.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionFire : AIAction
    {
        [SerializeField]
        private Vector2 randCost = new Vector2(1, 2);
        [SerializeField]
        private Vector2 randFinishTimeBetween = new Vector2(1f, 2f);
        /// <summary>
        /// Unity's integer Random.Range leaves out the upper bound, so (2, 4) gives 2 or 3 bursts.
        /// </summary>
        [SerializeField]
        private Vector2Int randActivateCount = new Vector2Int(2, 4);
        [SerializeField]
        private Vector2 randWaitTimeAfterActivation = new Vector2(1f, 2f);
        private float cost = 1f;

        protected AIMemInfoEnemy _enemyInfo { get; private set; }

        protected float _timeLeft, _waitTimer;
        protected int activationLeft;
        protected override float Cost => cost;

        public override void OnAIStart()
        {
            AutoApplyPostEffects = false;
            FinishType = AIActionFinishType.ActionOnly;
            preConditions.Add(AIWorldKeys.haveTarget, true);
            preConditions.Add(AIWorldKeys.haveWeapon, true);
            preConditions.Add(AIWorldKeys.weaponArmed, true);
            preConditions.Add(AIWorldKeys.weaponLoaded, true);
            preConditions.Add(AIWorldKeys.aiAimType, AIAimType.Normal);
            preConditions.Add(AIWorldKeys.isInCover, false);
            postEffects.Add(AIWorldKeys.killTarget, true);
        }

        public override void OnUpdate()
        {
            if (_waitTimer > 0f)
            {
                _waitTimer -= Time.deltaTime;
                return;
            }

            if (_timeLeft > 0f)
            {
                _timeLeft -= Time.deltaTime;

                // The firing time keeps running down while the enemy is hidden; only the command
                // is skipped.
                if (_enemyInfo.CurrentVisibility > 0f)
                    ai.Blackboard.Add(new AIBbDataWeaponCommand(new GearCommandFireWeapon()), BlackboardDataSurviveTime.Quick);
            }
            else if (activationLeft > 0)
                Activate();
        }

        public override bool HasFinished()
        {
            // Activate lowers the count before it sets its timers, so this turns true once the
            // last burst is scheduled: with 2 bursts, TryActivate leaves 1 and the next Activate
            // leaves 0.
            return activationLeft <= 0;
        }

        public override bool TryActivate(object cache)
        {
            var data = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<AIMemInfoEnemy>>();
            _enemyInfo = data?.SelectedMemInfo;
            if (_enemyInfo == null || !_enemyInfo.IsValid)
                return false;

            activationLeft = Random.Range(randActivateCount.x, randActivateCount.y);
            Activate();

            return true;
        }

        public override bool ReCalculatePreConditionsCostCanBeAddedToPlan()
        {
            var data = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<AIMemInfoEnemy>>();
            _enemyInfo = data?.SelectedMemInfo;

            if (_enemyInfo != null && _enemyInfo.CurrentVisibility > 0f)
            {
                // Float Random.Range includes both ends, so with the default range every replan
                // draws a fresh cost between 1 and 2.
                cost = Random.Range(randCost.x, randCost.y);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Also drops the action once the world state says the weapon is no longer loaded.
        /// </summary>
        public override bool IsStillValid() => _enemyInfo != null && _enemyInfo.IsValid && ai.WorldState.CompareKey(AIWorldKeys.weaponLoaded, true);

        protected virtual void Activate()
        {
            activationLeft--;
            _timeLeft = Random.Range(randFinishTimeBetween.x, randFinishTimeBetween.y);
            _waitTimer = Random.Range(randWaitTimeAfterActivation.x, randWaitTimeAfterActivation.y);
        }
    }
}
