/*
 * Switches a sight between a normal renderer and its aiming renderers, plus lens renderers of
 * which at most one shows. lenId holds the chosen lens, and Awake starts the sight in the
 * non-aiming state.
 */
using UnityEngine;
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    public class Sight : MonoBehaviour
    {

        public int lenId = 0;
        public Transform overridFpsTransform;
        public float sightWeight;
        public bool isTele;

        public Renderer norRenderer;
        public Renderer aimRenderer;
        public Renderer corsshairRenderer;

        public Renderer[] lenRenderers;
        private void Awake()
        {
            SightRender(false);
        }

        /// <summary>
        /// On shows the aim renderer, the crosshair renderer and the current lens, and hides the
        /// normal one. Off reverses this and hides every lens.
        /// </summary>
        public void SightRender(bool _on)
        {
            if (norRenderer) norRenderer.enabled = !_on;
            if (aimRenderer) aimRenderer.enabled = _on;
            if (corsshairRenderer) corsshairRenderer.enabled = _on;
            LenActive(lenId, _on);
        }
        public void LenActive(int id,bool _on=true)
        {
            // When _on is true, only the renderer at id is enabled, and an id outside the array
            // enables none.
            if (lenRenderers.Length == 0) return;
            for (int i = 0; i < lenRenderers.Length; i++)
            {
                if(_on)
                {
                    if (i == id)
                        lenRenderers[i].enabled = true;
                    else lenRenderers[i].enabled = false;
                }
                else
                {
                    lenRenderers[i].enabled = false;
                }
            }
        }
    }
}
