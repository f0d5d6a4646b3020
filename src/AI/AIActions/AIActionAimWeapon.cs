/*
 * Shared setup for aim actions: they need an armed weapon, yield the Normal aim type, finish on
 * state only, and their post effects are not applied automatically.
 */
namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public abstract class AIActionAimWeapon : AIAction
    {
        public override void OnAIStart()
        {
            AutoApplyPostEffects = false;
            FinishType = AIActionFinishType.StateOnly;
            preConditions.Add(AIWorldKeys.weaponArmed, true);
            postEffects.Add(AIWorldKeys.aiAimType, AIAimType.Normal);
        }
    }
}
