using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Other
{
    /*
        //the very purpose of this script 
        is to show the current real following
        aim angles while testing the game in editor
        by enabling this script by editor button
        in each ranged weapon below the component.
    */
    public class RangedWeaponCharacterPosFixEditorOnlyHelper : MonoBehaviour
    {
        [HideInInspector]
        public RangedWeaponDriver rWeapon_Driver;
        [HideInInspector]
        public RangedWeapon rWeapon;
        [HideInInspector]
        public bool showAimAngles;
        
        public Vector2 currentAimAngle_V_H;
        public Vector2 estimatedMinMaxAimAngle_Vertical;
        public Vector2 estimatedMinMaxAimAngle_Horizontal;

        void Update()
        {
            if (rWeapon_Driver && showAimAngles)
            {
                currentAimAngle_V_H = rWeapon_Driver.GetTargetAimPosAnglesVH();
                
                estimatedMinMaxAimAngle_Vertical = RangedWeaponDriver.estimatedAimAngleMinMaxVertical;
                estimatedMinMaxAimAngle_Horizontal = RangedWeaponDriver.estimatedAimAngleMinMaxHorizontal;
            }
        }
    }
}
