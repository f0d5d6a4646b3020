/*
 * SwitchFace replaces all materials on this object's SkinnedMeshRenderer with deadMaterials, and
 * does nothing if there is no such renderer.
 */
using UnityEngine;	
 
namespace Assets.IntenseTPS.Scripts.Common
{
    public class OnDeadSwitchMaterial : MonoBehaviour
    {
        public Material[] deadMaterials;

        public void SwitchFace()
        {
            var skinned = GetComponent<SkinnedMeshRenderer>();
            if (skinned)
            {
                skinned.materials = deadMaterials;
            }
        }
    }
}
