/*
 * Exit-cover action that needs the agent in cover and not aiming; on activation it always succeeds
 * and posts an Exit cover command with no cover info.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionExitCover : AIAction
    {
        public override void OnAIStart()
        {
            AutoApplyPostEffects = false;
            preConditions.Add(AIWorldKeys.isInCover, true);
            preConditions.Add(AIWorldKeys.aiAimType, AIAimType.NotAiming);
            postEffects.Add(AIWorldKeys.isInCover, false);
            FinishType = AIActionFinishType.StateOnly;
        }

        public override bool TryActivate(object cache)
        {
            ai.Blackboard.Add(new AIBbDataCoverAction(null, CoverActionType.Exit), BlackboardDataSurviveTime.Quick);
            return true;
        }
    }
}
