using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    [System.Serializable]
    public class RangedWeaponAgentProps
    {
        //Math operations are too heavy so we using precalculated value here.

        [SerializeField]
         Vector2 immutedWeaponSpreadAgentMultiplier = new Vector2(0.1f,0.1f);

        [SerializeField]
         float immutedSpreadChangeSpeed = 2f;

        //VisualArmSpread
        public Vector3 visualArmSpreadMultiplier = new Vector3(0.1f,0.1f,0.1f); //These values somewhat big because its visual offset

        [SerializeField]
        Vector3 maxSpread = new Vector3( 10f,10f,10f);

        /*in >games Spread is this 
         * you can reach max accuracy while not moving for short time,
         * every move changes aimed  direction of weapon ray 
         * ,aprox as if MAX_SPREAD ang_degree_offset is added rotation of ray which accuracy.
         * */
        public Vector3 spreadMultiplier = Vector3.one;


        /// <summary>
        /// Its time to recover weapon inherited spread to non moving state spreadAfterRecoil after recoil. 
        /// You can make them greater to make more realistic weapon handling experience but its not adviced to go bellow 0.1
        /// </summary>
        [SerializeField]
        float weaponSpreadRecoverDampTimeAgentMultiplier = 1f;

        [SerializeField]
        public Vector2 bodySpreadAgentMultiplier = new Vector2(1f, 1f);
        [SerializeField]
        Vector2 lookIKMultipliersVertHor = new Vector2(1f, 1f);

        public Vector2 ImmutedWeaponSpreadAgentMultiplier
        {
            get 
            {
                return this.immutedWeaponSpreadAgentMultiplier;
            }
        }
        public float ImmutedSpreadChangeSpeed
        {
            get 
            { 
                return this.immutedSpreadChangeSpeed; 
            }        
        }
        public Vector3 VisualArmSpreadMultiplier
        {
            get 
            {
                return this.visualArmSpreadMultiplier; 
            }
        }

        public Vector3 MaxSpread
        {
            get
            {
                return this.maxSpread;
            }
        }
        public Vector3 SpreadMultiplier
        {
            get
            {
                return this.spreadMultiplier;
            }
        }
        public float WeaponSpreadRecoverDampTimeAgentMultiplier
        {
            get
            {
                return this.weaponSpreadRecoverDampTimeAgentMultiplier;
            }
        }
        public Vector2 BodySpreadAgentMultiplier
        {
            get
            {
                return this.bodySpreadAgentMultiplier;
            }
        }
        public Vector2 BodyBobMultipliersVertHor
        {
            get
            {
                return this.lookIKMultipliersVertHor;
            }
        }

        [SerializeField]
        LayerMask rayCBulletMask;
        public LayerMask RayCBulletMask
        {
            get
            {
                return this.rayCBulletMask;
            }
        }

        [SerializeField]
        IdleLocomotionType idleLocomotionType;
        public IdleLocomotionType IdleLocomotionType
        {
            get
            {
                return this.idleLocomotionType;
            }
        }
    }
}
