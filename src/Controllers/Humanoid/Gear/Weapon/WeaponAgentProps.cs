/*
 * Holds an agent's weapon user name and ranged-weapon props, serialized by Unity and exposed only
 * through getters.
 */
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon
{
    [System.Serializable]
    public class WeaponAgentProps
    {
        [SerializeField]
        private string agentWeaponUserName;
        [SerializeField]
        private RangedWeaponAgentProps rWeaponProps;
        /// <summary>
        /// Read-only accessors: the class never assigns these fields, so their values come from
        /// serialized data.
        /// </summary>
        public string AgentWeaponUserName { get { return agentWeaponUserName; } }
        public RangedWeaponAgentProps RWeaponProps { get { return rWeaponProps; } }
    }
}
