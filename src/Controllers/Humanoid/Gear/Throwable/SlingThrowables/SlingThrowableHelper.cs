using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.SlingThrowables
{
    /// <summary>
    /// Holds references only. The driver's missing-data log points to this type.
    /// </summary>
    public class SlingThrowableHelper : MonoBehaviour
    {
        public SlingThrowable slingThrowable;
        public SlingThrowableDriver slingThrowableDriver;
    }
}
