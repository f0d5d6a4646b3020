/*
 * Base asset for camera props, exposing the serialized ID that CameraManager searches by.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras
{
    public abstract class ScriptableCamPropsBase : ScriptableObject
    {
        [SerializeField] private string iD;

        public string ID => iD;
    }
}
