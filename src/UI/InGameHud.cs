using UnityEngine;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.UI
{
    /// <summary>
    /// The player's HUD: health and energy on foot, health, speed and gear in a car, and the weapon and
    /// throwable panels with their counts, images and names.
    /// </summary>
    public class InGameHud : MonoBehaviour
    {
        [Header("***on foot***")]
        public GameObject onFootPanel;
        public Slider healthBar;
        public Text healthText;
        public Slider energyBar;

        [Header("***car***")]
        public GameObject carPanel;
        public Slider carHealthBar;
        public Text carHealthText;
        public Slider speedBar;
        public Text speedText;
        public Text gearText;

        [Header("***weapon***")]
        public GameObject weaponPanel;
        public Image projectileImage;
        public Text projectileNameText;
        public Text projectileCountText;
        public Text projectileTotalText;
        public GameObject singleFireIcon;
        public GameObject autoFireIcon;

        [Header("***throwable***")]
        public GameObject throwablePanel;
        public Image throwableImage;
        public Text throwableNameText;
        public Text throwableCountText;

        private int clipCount, clipMaxCount, totalCount;

        public void EnableHud()
        {
            gameObject.SetActive(true);
        }

        public void DisableHud()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// true shows the on-foot panel, false the car panel.
        /// </summary>
        public void HudType(bool _onFoot)
        {
            onFootPanel.SetActive(_onFoot);
            carPanel.SetActive(!_onFoot);
        }

        public void SetHealth(int _current, int _max)
        {
            SetBar(healthBar, healthText, _current, _max);
        }

        public void SetEnergy(int _current, int _max)
        {
            SetBar(energyBar, null, _current, _max);
        }

        public void SetCarHealth(int _current, int _max)
        {
            SetBar(carHealthBar, carHealthText, _current, _max);
        }

        public void SetSpeed(float _speed, float _maxSpeed)
        {
            SetBar(speedBar, null, Mathf.RoundToInt(Mathf.Abs(_speed)), Mathf.RoundToInt(_maxSpeed));
            speedText.text = Mathf.RoundToInt(Mathf.Abs(_speed)).ToString();
        }

        public void SetAlt(int _gear)
        {
            gearText.text = _gear.ToString();
        }

        /// <summary>
        /// true for single fire, false for automatic.
        /// </summary>
        public void FireMode(bool _single)
        {
            singleFireIcon.SetActive(_single);
            autoFireIcon.SetActive(!_single);
        }

        public void EnableProjCountNProjImg()
        {
            weaponPanel.SetActive(true);
            projectileCountText.gameObject.SetActive(true);
            projectileImage.gameObject.SetActive(true);
        }

        /// <summary>
        /// The clip count against the clip size, and how many projectiles of this kind the inventory
        /// holds.
        /// </summary>
        public void SetProjectileCount(int _clipCount, int _clipMaxCount, int _totalCount)
        {
            clipCount = _clipCount;
            clipMaxCount = _clipMaxCount;
            totalCount = _totalCount;
            PrintProjectileCount();
        }

        /// <summary>
        /// Takes the given numbers off the clip count, the inventory count and the clip size.
        /// </summary>
        public void SetProjectileCountDec(int _clipDec, int _totalDec, int _clipMaxDec)
        {
            clipCount = Mathf.Max(0, clipCount - _clipDec);
            totalCount = Mathf.Max(0, totalCount - _totalDec);
            clipMaxCount = Mathf.Max(0, clipMaxCount - _clipMaxDec);
            PrintProjectileCount();
        }

        public void SetProjectileImage(Sprite _sprite)
        {
            projectileImage.sprite = _sprite;
        }

        public void SetProjectileName(string _name)
        {
            projectileNameText.text = _name;
        }

        /// <summary>
        /// Shows a projectile while the player chooses one; SetProjectileImage/Name put the loaded one
        /// back.
        /// </summary>
        public void TempProjectile(string _name, Sprite _sprite)
        {
            SetProjectileName(_name);
            SetProjectileImage(_sprite);
        }

        public void EnableThrowablePanel()
        {
            throwablePanel.SetActive(true);
        }

        public void DisableThrowablePanel()
        {
            throwablePanel.SetActive(false);
        }

        public void SetThrowableCount(int _count)
        {
            throwableCountText.text = _count.ToString();
        }

        public void SetThrowableImage(Sprite _sprite)
        {
            throwableImage.sprite = _sprite;
        }

        public void SetThrowableNameText(string _name)
        {
            throwableNameText.text = _name;
        }

        /// <summary>
        /// Shows a throwable while the player chooses one; SetThrowableImage/NameText put the active one
        /// back.
        /// </summary>
        public void TempThrowable(string _name, Sprite _sprite)
        {
            SetThrowableNameText(_name);
            SetThrowableImage(_sprite);
        }

        private void PrintProjectileCount()
        {
            projectileCountText.text = clipCount + "/" + clipMaxCount;
            projectileTotalText.text = totalCount.ToString();
        }

        private static void SetBar(Slider _bar, Text _text, int _current, int _max)
        {
            if (_bar)
            {
                _bar.maxValue = _max;
                _bar.value = _current;
            }
            if (_text)
            {
                _text.text = _current + "/" + _max;
            }
        }
    }
}
