/*
 * Holds three permission flags for throwing, all true on construction; the player driver reads
 * CanPull before pulling out.
 */
using UnityEngine;
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable
{
    public class ThrowableManagerController
    {
        public bool CanPull { get; set; }
        public bool CanThrow { get; set; }
        public bool CanSwitchSide { get; set; }

        public ThrowableManagerController()
        {
            CanPull = true;
            CanThrow = true;
            CanSwitchSide = true;
        }
    }
}
