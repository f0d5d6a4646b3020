/*
 * Plain Inspector data for an attachment: three integer IDs, each defaulting to -1, and a
 * left-hand transform.
 */
using UnityEngine;
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    public class AnimationChanger : MonoBehaviour
    {
        public int AnimDataID = -1;
        public int LeftHandID = -1;
        public int RightHandID = -1;
        public Transform LeftHand;

    }
}
