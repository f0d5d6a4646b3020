/*
 * Animates eye blinks on blend shape 0 of this object's skinned mesh. About every four seconds,
 * the weight climbs past 100 and then falls below 0. Down pins shapes 0 and 1 at 100 and stops
 * blinking, and nothing here clears it.
 */
using UnityEngine;
namespace Assets.IntenseTPS.Scripts.Common
{
    public class FaceControl : MonoBehaviour
    {
        public float EyeBlendSpeed = 1f;
        public bool needup = true;
        private SkinnedMeshRenderer skinMesh;
        private float weight;
        private bool OnEyesOpen = true;
        private bool blink = true;
        private bool down;
        private float tiemer;

        public void Start()
        {
            skinMesh = GetComponent<SkinnedMeshRenderer>();
        }
        public void Down()
        {
            if (!skinMesh || !needup) return;
            down = true;
            skinMesh.SetBlendShapeWeight(0, 100);
            skinMesh.SetBlendShapeWeight(1, 100);
        }
        private void Update()
        {
            if (!skinMesh || !needup) return;
            if (blink && !down)
            {
                if (OnEyesOpen == true)
                {
                    // With EyeBlendSpeed 1, the weight moves 100 per second, so closing and
                    // reopening take about one second each.
                    weight += Time.deltaTime * EyeBlendSpeed * 100;
                    skinMesh.SetBlendShapeWeight(0, weight);
                }
                else
                {
                    weight -= Time.deltaTime * EyeBlendSpeed * 100;
                    skinMesh.SetBlendShapeWeight(0, weight);
                }
                // Going below 0 ends the blink until the timer sets blink again.
                if (weight > 100)
                {
                    OnEyesOpen = false;
                }
                else if (weight < 0)
                {
                    OnEyesOpen = true;
                    blink = false;
                }
            }


            // The timer keeps running during a blink, so blinks start on a fixed four-second
            // cycle.
            tiemer += Time.deltaTime;
            if (tiemer > 4)
            {
                blink = true;
                tiemer = 0;
            }


        }
    }
}
