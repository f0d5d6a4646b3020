/*
 * Blackboard entry wrapping a throwable gear command; the throwable director forwards these and
 * clears them on each action update.
 */
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear;

namespace Assets.IntenseTPS.Scripts.AI.AIBbDatas
{
    public class AIBbDataThrowableCommand : AIBbData
    {
        public IGearCommand Command { get; private set; }

        public AIBbDataThrowableCommand(IGearCommand _command)
        {
            Command = _command;
        }
    }
}
