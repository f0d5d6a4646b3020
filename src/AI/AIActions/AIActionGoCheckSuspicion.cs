/*
 * Sends the agent to a remembered predicted position and marks that position as seen. Planning
 * takes the first valid predicted position, places it in the AtPos precondition and draws a random
 * cost. TryActivate commits that pick. HasFinished reports completion at once, so the real work is
 * done by the actions that meet the preconditions: reaching the spot out of cover with normal aim.
 * On deactivation or success, the committed position's HasSeen flag is set.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionGoCheckSuspicion : AIAction
    {
        [SerializeField]
        private Vector2 randCost = new Vector2(2, 5);
        private float cost = 1f;

        protected override float Cost => cost;

        private AIMemInfoPredictPosition _potentialSelectedPredictPos;
        private AIMemInfoPredictPosition selectedPredictPos;

        public override void OnAIStart()
        {
            preConditions.Add(AIWorldKeys.AtPos, null);
            preConditions.Add(AIWorldKeys.isInCover, false);
            preConditions.Add(AIWorldKeys.aiAimType, AIAimType.Normal);

            // Clearing havePredictPos is what lets the planner choose this action for a goal of
            // having no open predicted position.
            postEffects.Add(AIWorldKeys.havePredictPos, false);

            FinishType = AIActionFinishType.ActionOnly;
        }

        public override bool IsStillValid()
        {
            if (selectedPredictPos != null && selectedPredictPos.IsValid)
                return true;
            return false;
        }

        public override bool HasFinished()
        {
            return true;
        }

        public override void OnActionDeactivated()
        {
            if (selectedPredictPos != null)
                selectedPredictPos.HasSeen = true;
        }

        public override void OnActionFinishedSuccessfully()
        {
            OnActionDeactivated();
        }

        public override bool TryActivate(object cache)
        {
            selectedPredictPos = _potentialSelectedPredictPos;

            // Succeeds whenever the last planning pass found a candidate. Its validity is judged
            // afterwards by IsStillValid.
            return _potentialSelectedPredictPos != null;
        }

        public override bool ReCalculatePreConditionsCostCanBeAddedToPlan()
        {
            // When world state already says there is no predicted position, the action is left out
            // without scanning memory.
            if (ai.WorldState.CompareKey(AIWorldKeys.havePredictPos, false))
                return false;

            _potentialSelectedPredictPos = null;

            _potentialSelectedPredictPos = ai.Memory.Items.OfType<AIMemInfoPredictPosition>()
                .Where(x => x.IsValid).FirstOrDefault();

            if (_potentialSelectedPredictPos == null)
                return false;

            preConditions.SetKey(AIWorldKeys.AtPos, _potentialSelectedPredictPos);

            // The float overload of Random.Range includes both ends, so with the default (2, 5)
            // the cost lies between 2 and 5, which varies which plan wins.
            cost = Random.Range(randCost.x, randCost.y);
            return true;
        }
    }
}
