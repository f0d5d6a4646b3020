/*
 * Applies color grading from saved player preferences and flashes the vignette when hit. Start
 * reads the vignette, depth of field and color grading settings from the volume's profile. It
 * keeps the vignette's starting intensity as a baseline, seeds any missing preference keys, then
 * pushes the saved values into the grading and the sliders. Hit sets the vignette to full, and
 * Update eases it back. The change methods edit the grading live, and SaveValues writes the
 * current values back.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
namespace Assets.IntenseTPS.Scripts.Common
{
    public class PostProcesSeter : MonoBehaviour
    {
        public Slider TemperatureSlider;
        public Slider ContrastSlider;
        public Slider SaturationSlider;
        public PostProcessVolume PPVolume;
        private ColorGrading _ColorGrading;
        private DepthOfField _Depth;
        private Vignette _Vignette;
        private float Vigintensity;
        private bool needUp;
        private void Start()
        {
            PPVolume.profile.TryGetSettings(out _Vignette);
            // Baseline read before any Hit, so it is the profile's own intensity.
            Vigintensity = _Vignette.intensity.value;
            PPVolume.profile.TryGetSettings(out _Depth);
            PPVolume.profile.TryGetSettings(out _ColorGrading);
            // Defaults must be seeded first so that a first run gets saturation -30 rather than
            // the 0 GetFloat returns for a missing key.
            FirstSave();
            SetFormSave();
        }

        private void Update()
        {
            if (needUp)
            {
                // Lerp by deltaTime closes a share of the gap each frame, about 1.7 percent at 60
                // fps.
                _Vignette.intensity.value = Mathf.Lerp(_Vignette.intensity.value, Vigintensity, 1 * Time.deltaTime);
            }
            // This runs every frame; once within 0.01 of the baseline, it snaps there and ends the
            // easing.
            if (_Vignette.intensity.value < (Vigintensity + 0.01f))
            {
                needUp = false;
                _Vignette.intensity.value = Vigintensity;
            }
        }
        public void Hit()
        {
            needUp = true;
            _Vignette.intensity.value = 1;
        }

        public void TemperatureChange(float _value)
        {
            _ColorGrading.temperature.value = _value;
        }

        public void ContrastChange(float _value)
        {
            _ColorGrading.contrast.value = _value;
        }

        public void SaturationChange(float _value)
        {
            _ColorGrading.saturation.value = _value;
        }

        public void Depth(bool _on)
        {
            // Guards a profile without depth of field, which leaves the field unset.
            if (!_Depth) return;
            _Depth.enabled.value = _on;
        }
        public void FirstSave()
        {
            if (!PlayerPrefs.HasKey("Contrast"))
            {
                PlayerPrefs.SetFloat("Contrast", 0);
            }
            if (!PlayerPrefs.HasKey("Temperature"))
            {
                PlayerPrefs.SetFloat("Temperature", 0);
            }
            if (!PlayerPrefs.HasKey("Saturation"))
            {
                PlayerPrefs.SetFloat("Saturation", -30);
            }
        }
        public void SetFormSave()
        {
            float contrast = PlayerPrefs.GetFloat("Contrast");
            ContrastChange(contrast);
            // Sliders are optional; the grading is set even without one.
            if (ContrastSlider) ContrastSlider.value = contrast;

            float temperature = PlayerPrefs.GetFloat("Temperature");
            TemperatureChange(temperature);
            if (TemperatureSlider) TemperatureSlider.value = temperature;

            float saturation = PlayerPrefs.GetFloat("Saturation");
            SaturationChange(saturation);
            if (SaturationSlider) SaturationSlider.value = saturation;

        }
        public void SaveValues()
        {
            PlayerPrefs.SetFloat("Contrast", _ColorGrading.contrast.value);
            PlayerPrefs.SetFloat("Temperature", _ColorGrading.temperature.value);
            PlayerPrefs.SetFloat("Saturation", _ColorGrading.saturation.value);

        }
    }
}
