/*
 * Marks a live item with the ID set by InventoryItem.Awake. On Start it copies the GunID of a
 * RangedWeapon on the same object; without one, GunID stays "-1".
 */
using UnityEngine;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
namespace Assets.IntenseTPS.Scripts.Inventory
{
	public class InventoryItemID : MonoBehaviour
	{
	    public int ItemID;
	    public string GunID = "-1";
        //=== for gun ===
	    public void Start()
	    {
            RangedWeapon gun = gameObject.GetComponent<RangedWeapon>();
            if (gun)
            {
                GunID = gun.GunID;
	    }
	}
	}

}
