/*
 * Enemy-target selector that mirrors the selection into the haveTarget world key, which is cleared
 * at the start of each update and set again whenever an enemy stays selected.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;

namespace Assets.IntenseTPS.Scripts.AI.AISystems
{
    public class AISystemTargetSelector : AISystemSelector<AIMemInfoEnemy>
    {
        protected override void OnSelected(AIMemInfoEnemy _info)
        {
            ai.WorldState.SetKey(AIWorldKeys.haveTarget, true);
        }

        protected override void OnDeselected()
        {
            ai.WorldState.SetKey(AIWorldKeys.haveTarget, false);
        }
    }
}
