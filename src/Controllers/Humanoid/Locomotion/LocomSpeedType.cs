namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion
{
    public enum LocomSpeedType
    {
        Walk,
        Run,
        Sprint
    }
}
