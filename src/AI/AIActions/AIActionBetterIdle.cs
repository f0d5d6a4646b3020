/*
 * Idle variant that picks its aim precondition again on each replan: with a predicted position or
 * a target in the world state it requires Normal aim, otherwise NotAiming, and it is always
 * allowed into a plan.
 */
namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionBetterIdle : AIActionIdle
    {
        public override bool ReCalculatePreConditionsCostCanBeAddedToPlan()
        {
            base.ReCalculatePreConditionsCostCanBeAddedToPlan();

            if (ai.WorldState.CompareKey(AIWorldKeys.havePredictPos, true) || ai.WorldState.CompareKey(AIWorldKeys.haveTarget, true))
                preConditions.SetOrAddKey(AIWorldKeys.aiAimType, AIAimType.Normal);
            else
                preConditions.SetOrAddKey(AIWorldKeys.aiAimType, AIAimType.NotAiming);
            return true;
        }
    }
}
