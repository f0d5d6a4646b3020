using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear {
    /// <summary>
    /// class with a single GameObject owner variable.
    /// </summary>
    public abstract class MonoBehaviourWithOwner : MonoBehaviour{
        [HideInInspector]
        public GameObject GearOwner;

        public void SetOwner(GameObject _gearOwner) {
            GearOwner = _gearOwner;
        }

        /// <summary>
        /// Removes the owner of this class when called.
        /// </summary>
        public void DeleteOwner() {
            GearOwner = null;
        }
        /// <summary>
        /// Virtual functions to notify an owner of this class has been added or removed. reimplement as needed if any extra logic is to be used with this owner having been added or removed.
        /// </summary>
        public virtual void OnAfterCloneGearOwnerSet() { }
        public virtual void OnBeforeCloneGearOwnerDelete() { }
    }
}
