/*
 * Fires at the enemy from the most confident valid free-to-fire position held in memory. Each
 * planning pass picks that position and writes it into the AtPos precondition, so a movement
 * action can bring the agent there first. TryActivate then commits the pick, and the action stays
 * valid only while the enemy info, the committed position and ammo remain valid.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using System.Linq;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionFireFromFreeToFirePos : AIActionFire
    {
        private AIMemInfoFreeToFirePosition selectedFreePos;
        private AIMemInfoFreeToFirePosition potentialSelectedPos;

        public override void OnAIStart()
        {
            base.OnAIStart();

            // AtPos starts with a null value and receives a concrete position on each planning
            // pass.
            preConditions.Add(AIWorldKeys.AtPos, null);
        }

        public override bool TryActivate(object cache)
        {
            // The candidate from the last planning pass is copied before the checks, so the plan
            // and the running action share one position.
            selectedFreePos = potentialSelectedPos;
            if (base.TryActivate(cache) && selectedFreePos != null && selectedFreePos.IsValid)
                return true;
            return false;
        }

        public override bool IsStillValid()
        {
            if (_enemyInfo != null && _enemyInfo.IsValid && selectedFreePos != null && selectedFreePos.IsValid && ai.WorldState.CompareKey(AIWorldKeys.haveAmmo, true))
                return true;
            return false;
        }

        public override bool ReCalculatePreConditionsCostCanBeAddedToPlan()
        {
            base.ReCalculatePreConditionsCostCanBeAddedToPlan();

            // Confidence decides the pick: with valid positions of confidence 0.4 and 0.9, the 0.9
            // one becomes the AtPos target.
            var bestFreePos = ai.Memory.Items.OfType<AIMemInfoFreeToFirePosition>()
                .Where(x => x.IsValid)
                .OrderByDescending(x => x.Confidence)
                .FirstOrDefault();

            if(bestFreePos != null)
            {
                potentialSelectedPos = bestFreePos;
                preConditions.SetKey(AIWorldKeys.AtPos, potentialSelectedPos);

                return true;
            }

            return false;
        }
    }
}
