/*
 * Shows static copies of stowed weapons, one on the back holder and one on the pistol holder.
 * WeaponLoad copies a weapon's first child under the right holder. WeaponPullOut hides that copy
 * when the weapon is drawn, WeaponHolst shows it again, and WeaponChange destroys it.
 */
using UnityEngine;
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    public class WeaponBackPoint : MonoBehaviour
    {
        GameObject _mo;
        GameObject _pis;

        public Transform PistolHolder;
        public Transform BackHolder;


        public void WeaponLoad(GameObject go,bool pistol=false)
        {
            // The old copy is destroyed first, so each holder keeps one copy. Its animator is
            // disabled so the copy holds still, and go needs at least one child.
            if(!pistol)
            {
                WeaponChange();
                Transform c = go.transform.GetChild(0);
                _mo = Instantiate(c.gameObject, BackHolder);
                Animator anim = _mo.GetComponent<Animator>();
                if (anim) anim.enabled = false;
            }
            else
            {
                // Without a PistolHolder, a pistol load does nothing.
                if (PistolHolder)
                {
                    WeaponChange(true);

                    Transform c = go.transform.GetChild(0);
                    _pis = Instantiate(c.gameObject, PistolHolder);
                    Animator anim = _pis.GetComponent<Animator>();
                    if (anim) anim.enabled = false;
                }
            }
        }

        public void WeaponPullOut(bool pistol=false)
        {
            if (_mo && !pistol)
                _mo.SetActive(false);
            if (_pis& pistol)
                _pis.SetActive(false);
        }
        public void WeaponHolst(bool pistol = false)
        {
            if (_mo && !pistol)
                _mo.SetActive(true);
            if (_pis & pistol)
                _pis.SetActive(true);
        }

        public void WeaponChange(bool pistol = false)
        {
            if (_mo && !pistol)
                Destroy(_mo);
            if (_pis & pistol)
                Destroy(_pis);
        }
    }
}
