/*
 * Vehicle boarding point: unless PlayerSlot.binding is set, Use marks it used, plays the tip sound
 * here, calls ReCollect on its parent LevelObject and passes vehicle to PlayerSlot.InCar.
 */
using UnityEngine;

using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Player;

namespace Assets.IntenseTPS.Scripts.Level
{
    public class VehicleEntance : Interconvertible {

	  	public GameObject vehicle;

        public override void Use()
        {
            if (PlayerSlot.binding)
            { return; }

            uesed = true;

            if (TipSound)
            {
                Instantiate(TipSound, gameObject.transform.position, new Quaternion());
            }

            GetComponentInParent<LevelObject>().ReCollect();
            PlayerSlot.Instance.InCar(transform, vehicle);
        }

	}
}
