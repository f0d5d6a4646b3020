/*
 * Holds one flag, true after construction, that ItemCollectManager checks before collecting
 * anything.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Player
{
    public class ItemCollectorController
    {

        public bool CanCollectItems { get; set; }

        public ItemCollectorController()
        {
            CanCollectItems = true;
        }
    }
}
