/*
 * Moves like the base go-to action while firing bursts at the enemy selected on the blackboard.
 * After activation it waits a random delay, then posts a fire command every frame for a random
 * burst length, then redraws both timers and repeats. It adds target and weapon preconditions and
 * stays valid only while the base path check, the enemy info and weaponLoaded all hold.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionGoToFiring : AIActionGoTo
    {
        [SerializeField]
        private Vector2 randFinishTimeBetween = new Vector2(1, 2);
        [SerializeField]
        private Vector2 randWaitTimeAfterActivation = new Vector2(1, 2);

        private float _timeLeft;
        private float _waitTimer;

        private AIMemInfoEnemy _info;

        public override void OnAIStart()
        {
            base.OnAIStart();
            preConditions.Add(AIWorldKeys.haveTarget, true);

            preConditions.Add(AIWorldKeys.haveWeapon, true);
            preConditions.Add(AIWorldKeys.weaponArmed, true);
            preConditions.Add(AIWorldKeys.weaponLoaded, true);
            // Replaces the NotAiming requirement set by the base class.
            preConditions.SetOrAddKey(AIWorldKeys.aiAimType, AIAimType.Normal);
        }

        public override void OnUpdate()
        {
            // Example: with a wait of 1.5 and a burst of 1.2, nothing fires for about 1.5 seconds,
            // fire commands follow each frame for about 1.2 seconds, and then Activate draws new
            // timers.
            if (_waitTimer > 0)
                _waitTimer -= Time.deltaTime;
            else if (_timeLeft > 0)
            {
                _timeLeft -= Time.deltaTime;
                ai.Blackboard.Add(new AIBbDataWeaponCommand(new GearCommandFireWeapon()), BlackboardDataSurviveTime.Quick);
            }
            else
                Activate();
        }

        public override bool TryActivate(object cache)
        {
            if (!base.TryActivate(cache))
                return false;

            // The base class has already posted its go-to request at this point. A missing
            // blackboard entry or an invalid enemy still makes this activation fail.
            var data = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<AIMemInfoEnemy>>();

            _info = (data != null) ? data.SelectedMemInfo : null;

            if (_info == null || !_info.IsValid)
                return false;

            Activate();
            return true;
        }

        public override bool IsStillValid()
        {
            return (base.IsStillValid() && _info != null
                && _info.IsValid && ai.WorldState.CompareKey(AIWorldKeys.weaponLoaded, true));
        }

        private void Activate()
        {
            _timeLeft = Random.Range(randFinishTimeBetween.x, randFinishTimeBetween.y);
            _waitTimer = Random.Range(randWaitTimeAfterActivation.x, randWaitTimeAfterActivation.y);
        }
    }
}
