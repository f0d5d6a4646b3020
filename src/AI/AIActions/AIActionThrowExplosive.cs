/*
 * Plans an explosive throw for the AI. During planning it checks a cooldown, suppression, a
 * selected enemy and a valid remembered throw position, then sets that position as the AtPos
 * precondition and rolls a random cost. On activation it takes the newest valid throw position, or
 * falls back to the one picked during planning, and posts a pull-out-and-throw command on the
 * blackboard. Each activation rolls a new random cooldown.
 */
using System;
using System.Linq;
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionThrowExplosive:AIAction
    {

        /// <summary>
        /// Range for the random plan cost that is rolled each time the planning checks pass; x is
        /// the lower bound and y the upper.
        /// </summary>
        [SerializeField] private Vector2 randCost = new Vector2(1f,2f);

        /// <summary>
        /// Range in seconds for the random wait between activations, 13 to 25 by default.
        /// </summary>
        [SerializeField] private Vector2 applicapableInterval = new Vector2(13f,25f);


        private float cost = 1f;
        protected override float Cost => cost;

        /// <summary>
        /// Current random wait; if 18 is drawn, planning is refused until Time.time is 18 seconds
        /// past LastActivatedAt.
        /// </summary>
        private float _applicapableAfter;
        public override void OnAIStart()
        {
            preConditions.Add(AIWorldKeys.AtPos,null);
            preConditions.Add(AIWorldKeys.aiAimType,AIAimType.NotAiming);
            preConditions.Add(AIWorldKeys.isInCover,false);
            preConditions.Add(AIWorldKeys.haveThrowableType,ThrowableType.Explosive);
            
            postEffects.Add(AIWorldKeys.killTarget,true);

            FinishType = AIActionFinishType.StateOnly;
            
            // The first wait is rolled at start, so the planning check has a value before any
            // activation.
            _applicapableAfter = UnityEngine.Random.Range(applicapableInterval.x, applicapableInterval.y);

        }

        private AIMemInfoSlingThrowableThrowPosition _info;
        /// <summary>
        /// Valid throw position found during planning; TryActivate uses it when memory holds no
        /// valid position at activation time.
        /// </summary>
        private AIMemInfoSlingThrowableThrowPosition _infoPotential;
        
        public override bool TryActivate(object cache)
        {
           

            var aiBbDataSelectedMemInfo = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<AIMemInfoEnemy>>();
            
            if (aiBbDataSelectedMemInfo == null || aiBbDataSelectedMemInfo.SelectedMemInfo == null)
            {
                return false;
              
            }



            // Sorted newest first, so the first valid entry is the most recently updated throw
            // position.
            var filtered = ai.Memory.Items.OfType<AIMemInfoSlingThrowableThrowPosition>().OrderByDescending(x=>x.UpdateTime);

            var validPos = filtered.Where(x => x.IsValid).FirstOrDefault();

            // Memory has priority over the planning-time pick, which serves only as a fallback.
            _info = validPos != null ? validPos : _infoPotential;
            
            // The throw reaches the gear code through the blackboard and is stored with Quick
            // survive time.
            ai.Blackboard.Add(new AIBbDataThrowableCommand(new GearCommandAIPullOutAndThrowSlingThrowable(_info)),
                BlackboardDataSurviveTime.Quick);

            // A new wait is drawn after each throw, so repeated throws come at irregular
            // intervals.
            _applicapableAfter = UnityEngine.Random.Range(applicapableInterval.x, applicapableInterval.y);

            return true;
        }

        public override bool ReCalculatePreConditionsCostCanBeAddedToPlan()
        {

            // Blocked while the cooldown runs or while the world state marks the AI as suppressed.
            if (Time.time - LastActivatedAt < _applicapableAfter || ai.WorldState.CompareKey(AIWorldKeys.haveDangerType, AIDangerType.Supressed))
            {
                return false;
            }
            
            var aiBbDataSelectedMemInfo = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<AIMemInfoEnemy>>();

            // Unlike TryActivate, this takes the first valid position in memory order, with no
            // sorting by update time.
            var filtered = ai.Memory.Items.OfType<AIMemInfoSlingThrowableThrowPosition>().Where(x=>x.IsValid);
            
            var validPos = filtered.FirstOrDefault();

            if (aiBbDataSelectedMemInfo == null || aiBbDataSelectedMemInfo.SelectedMemInfo == null || validPos==null)
            {
                return false;
            }
       

            _infoPotential = validPos;

            // The chosen position becomes the AtPos precondition, so the plan must move the AI
            // there before throwing.
            preConditions.SetKey(AIWorldKeys.AtPos,validPos);

            cost = UnityEngine.Random.Range(randCost.x, randCost.y);
            
            return true;
        }

    }
}
