namespace Assets.IntenseTPS.Scripts.Controllers.GameCameras
{
    /// <summary>
    /// THIRDPERSON is the default value, so a CameraManager that never sets its start mode loads the
    /// third-person defaults.
    /// </summary>
    public enum CameraMode
    {
        THIRDPERSON,
        FIRSTPERSON,
        FOCUS
    }
}
