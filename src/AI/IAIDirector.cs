namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// A brain extension that turns blackboard requests into calls on the agent's controllers.
    /// </summary>
    public interface IAIDirector
    {
        void OnStart(AIBrain ai);

        void OnUpdate();

        void OnActionActivated();

        void OnActionExit();

        bool HasStateFinished();

        bool IsInterruptable();

        void OnAgentDead();
    }
}
