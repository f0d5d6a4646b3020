/*
 * Limits the base reload to an agent that is in cover, has cover and is not aiming.
 */
namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionReloadCover : AIActionReloadWeapon
    {
        public override void OnAIStart()
        {
            base.OnAIStart();

            preConditions.Add(AIWorldKeys.isInCover, true);
            preConditions.Add(AIWorldKeys.haveCover, true);
            preConditions.Add(AIWorldKeys.aiAimType, AIAimType.NotAiming);
        }
    }
}
