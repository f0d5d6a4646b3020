/*
 * Enter-cover action. During replanning it takes the cover position selected on the blackboard and
 * makes reaching that position a precondition. On activation it commits to that cover and posts an
 * Enter cover command, and it stays valid only while the committed cover does.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionEnterCover : AIAction
    {
        private AIMemInfoCoverPosition _info;
        /// <summary>
        /// Candidate cover from the last replan; it is copied into _info only when the action is
        /// activated.
        /// </summary>
        private AIMemInfoCoverPosition coverPosInfoOnPotentialPlan;

        public override void OnAIStart()
        {
            AutoApplyPostEffects = false;
            preConditions.Add(AIWorldKeys.AtPos, null);
            preConditions.Add(AIWorldKeys.haveCover, true);
            preConditions.Add(AIWorldKeys.aiAimType, AIAimType.NotAiming);
            preConditions.Add(AIWorldKeys.isInCover, false);
            postEffects.Add(AIWorldKeys.isInCover, true);
            FinishType = AIActionFinishType.StateOnly;
        }

        public override bool ReCalculatePreConditionsCostCanBeAddedToPlan()
        {
            var data = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<AIMemInfoCoverPosition>>();
            coverPosInfoOnPotentialPlan = data?.SelectedMemInfo;

            if (coverPosInfoOnPotentialPlan != null && coverPosInfoOnPotentialPlan.IsValid)
            {
                // AtPos starts as null and is pointed at this plan's cover here, so the planner
                // must bring the agent to that cover first.
                preConditions.SetKey(AIWorldKeys.AtPos, coverPosInfoOnPotentialPlan);
                return true;
            }
            return false;
        }

        public override bool IsStillValid()
        {
            return _info != null && _info.IsValid;
        }

        public override bool TryActivate(object cache)
        {
            if (coverPosInfoOnPotentialPlan == null)
                return false;

            _info = coverPosInfoOnPotentialPlan;
            ai.Blackboard.Add(new AIBbDataCoverAction(_info, CoverActionType.Enter), BlackboardDataSurviveTime.Quick);
            return true;
        }
    }
}
