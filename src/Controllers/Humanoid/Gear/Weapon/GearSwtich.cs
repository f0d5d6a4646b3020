/*
 * Lets the player scroll through other ammunition types for the current ranged weapon, or through
 * other throwables, while the choice is previewed on the in-game HUD, and applies the choice when
 * the Reload button is pressed. The SwitchGun button is handled here as well: a quick press and
 * release asks the weapon manager to change weapons, and holding it past half a second calls
 * _dr.Holster(true). Scrolling first calls BeforeActive, which fills ammos and tints the HUD
 * panel. Swtich then moves a wrapping index over that list and stores the chosen ID in redyID.
 * ClearHud closes the selection after 1.5 seconds without scrolling, or after Reload applies it.
 * Active and DisActive set the mode and attach or detach the Reload listener; Awake does not
 * assign throwableManager or _dr.
 */
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon
{

    public class GearSwtich : MonoBehaviour
    {

        /// <summary>
        /// When true, Update ignores the scroll wheel, so no selection can open or move; the
        /// button-hold timer and the preview timeout still run.
        /// </summary>
        [HideInInspector]
        public bool tempClose;

        PlayerWeaponManager weaponManager;
        [HideInInspector]
        public PlayerThrowableManager throwableManager;
        [HideInInspector]
        public PlayerRangedWeaponDriver _dr;
        InGameHud inGameHud;
        /// <summary>
        /// Tint used on the weapon or throwable HUD panel while a selection is open; ClearHud puts
        /// back the colour read in Awake.
        /// </summary>
        public Color inSwitchColor;
        public Sprite inSwitchIcon;
        /// <summary>
        /// True from BeforeActive until ClearHud. While it is set, scrolling moves the selection
        /// instead of opening it, and SwitchGun presses are ignored.
        /// </summary>
        public bool inSwitch;
        public bool inRelaod;
        /// <summary>
        /// Index into ammos of the entry being previewed. It is not reset between selections, so a
        /// new selection starts one step after the last index, wrapped into range.
        /// </summary>
        int order;
        /// <summary>
        /// Seconds since the last scroll step; once it passes 1.5, Update cancels the open
        /// selection.
        /// </summary>
        float time;
        [HideInInspector]
        public List<int> ammos;
        float timer;
        /// <summary>
        /// ID being previewed, which Reload applies. A value of 0 means nothing is chosen, and in
        /// throwable mode Reload then only clears the HUD.
        /// </summary>
        int redyID;
        /// <summary>
        /// Set on SwitchGun down while enabled. It is cleared either by the release, which counts
        /// as a tap, or by Update after 0.5 s of holding.
        /// </summary>
        bool pressed;
        /// <summary>
        /// Chooses between ammo mode (true) and throwable mode (false) for BeforeActive, Swtich and
        /// Reload.
        /// </summary>
        public bool isforAmmo = true;
        UserInput input;
        /// <summary>
        /// The HUD sprite and name captured when a selection opens; ThrowableHudRest writes them
        /// back.
        /// </summary>
        Sprite osprite;
        string oname;
        Color ocolor;
        Image gunp;
        Image tunp;


        /// <summary>
        /// Registers the SwitchGun handlers for the component's whole lifetime, even while it is
        /// disabled; only Active adds the Reload listener.
        /// </summary>
        private void Awake()
        {
            inGameHud = PlayerSlot.Instance.hud;

            tunp = inGameHud.throwablePanel.GetComponent<Image>();
            gunp = inGameHud.weaponPanel.GetComponent<Image>();

            ocolor = gunp.color;

            input = GetComponent<UserInput>();
            weaponManager = GetComponent<PlayerWeaponManager>();

            input.ListenButton(DefinedControls.SwitchGun, SwitchKeyDown, ButtonListenType.Down);
            input.ListenButton(DefinedControls.SwitchGun, SwitchKeyDownUp, ButtonListenType.Unpress);

        }

        /// <summary>
        /// Passes the current clip count and projectile ID of the weapon being left to
        /// TryUseAnother.
        /// </summary>
        void SwitchGun()
        {
            if (!inSwitch && !throwableManager.pullout && enabled)
            {
                weaponManager.TryUseAnother(_dr._RWeaponPropholder.CurClipProjectileCount, _dr._RWeaponPropholder.CurrentProjectileID);
            }

        }

        /// <summary>
        /// When the component is disabled, the handler calls _dr.Holster(false) at once instead of
        /// starting the hold timer.
        /// </summary>
        void SwitchKeyDown()
        {
            if (inSwitch || throwableManager.pullout )
                return;
            if (enabled)
            {
                pressed = true;

            }
            else
            {
                if (_dr)
                {
                    _dr.Holster(false);
                }
            }
        }

        /// <summary>
        /// If Update has already acted on the hold, pressed is false and the release does nothing.
        /// </summary>
        void SwitchKeyDownUp()
        {
            if (pressed)
            {
                pressed = false;
                SwitchGun();
                timer = 0;
            }
        }

        void Update()
        {
            if (pressed)
            {
                timer += Time.unscaledDeltaTime;
                // Example: after a 0.6 s hold, timer exceeds 0.5, so Holster(true) runs and the
                // later release is ignored.
                if (timer > .5f)
                {
                    pressed = false;
                    _dr.Holster(true);
                    timer = 0;
                }
            }
            if (!tempClose)
            {
                // If no selection is open, scrolling in either direction opens one through
                // BeforeActive, which steps forward once. If a selection is open, scrolling down
                // moves forward and scrolling up moves back.
                if (Input.GetAxis("Mouse ScrollWheel") < 0)
                {
                    if (!inSwitch)
                    {
                        BeforeActive();
                    }
                    else
                    {
                        Swtich(true);
                    }
                }
                if (Input.GetAxis("Mouse ScrollWheel") > 0)
                {
                    if (!inSwitch)
                    {
                        BeforeActive();
                    }
                    else
                    {
                        Swtich(false);
                    }
                }
            }
            // This uses scaled deltaTime, unlike the hold timer, so the preview does not time out
            // while the time scale is zero.
            if (inSwitch)
                time += Time.deltaTime;
            if (time > 1.5f && inSwitch)
                ClearHud();
        }

        /// <summary>
        /// In ammo mode, redyID is passed to _dr.Reload. In throwable mode, the throwable is used
        /// only if one was picked and the sling throwable is ready to throw. The early returns skip
        /// ClearHud, which leaves the selection open.
        /// </summary>
        void Reload()
        {
            if (isforAmmo)
            {
                if (!_dr)
                    return;
                _dr.Reload(redyID);
            }
            else
            {
                if (redyID != 0)
                {
                    if (!throwableManager.throwableDriver._SlingThrowable.IsReadyToThrow)
                        return;
                    throwableManager.UseGear(redyID, true);
                }
            }
            ClearHud();
        }



        /// <summary>
        /// Nothing changes if the candidate list is empty. Otherwise it captures the current HUD
        /// sprite and name, tints the panel, marks the selection open and previews the first step.
        /// </summary>
        void BeforeActive()
        {
            if (isforAmmo)
            {
                if (!_dr)
                    return;
                ammos = _dr.CheckForAmmo();
                if (ammos.Count == 0)
                    return;
                gunp.color = inSwitchColor;
                osprite = inGameHud.projectileImage.sprite;
                oname = inGameHud.projectileNameText.text;
            }
            else
            {
                CheckForThrowable();
                if (ammos.Count == 0)
                    return;
                tunp.color = inSwitchColor;
                osprite = inGameHud.throwableImage.sprite;
                oname = inGameHud.throwableNameText.text;
            }
            inSwitch = true;
            Swtich(true);
        }

        /// <summary>
        /// Rebuilds ammos in the enumeration order of gearCounts. It skips the key equal to the
        /// active gear's ID plus "-1" and converts each other key to an item ID.
        /// </summary>
        void CheckForThrowable()
        {
            ammos = new List<int>();

            foreach (KeyValuePair<string, int> g in throwableManager.gearCounts)
            {
                if (throwableManager.CurrentActiveGear && g.Key == throwableManager.CurrentActiveGear.GearID + "-1")
                    continue;
                int ID;
                string rawGunID;
                MainUI.GetItemIDFormGunID(g.Key, out ID, out rawGunID);
                ammos.Add(ID);
            }
        }

        /// <summary>
        /// The index wraps at both ends. With 3 entries, stepping forward from 2 gives 0 and
        /// stepping back from 0 gives 2. An index left over from a longer list also falls back into
        /// range.
        /// </summary>
        void Swtich(bool next)
        {

            if (ammos.Count == 0)
                return;
            if (next)
            {
                order++;
            }
            else
            {
                order--;
            }
            if (order > ammos.Count - 1)
            {
                order = 0;
            }
            if (order < 0)
            {
                order = ammos.Count - 1;
            }
            time = 0;


            InventoryItem item = ItemPrefabDictionary.GetItemFromDictionary(ammos[order]);
            if (isforAmmo)
            {
                Projectile projectile = item.GetComponent<Projectile>();
                inGameHud.TempProjectile(projectile.ProjectileName, projectile.HudSprite);
                redyID = ammos[order];
            }
            else
            {
                ThrowableBase throwable = item.GetComponent<ThrowableBase>();
                inGameHud.TempThrowable(throwable.ThrowableNameHud, throwable.HudSprite);
                redyID = ammos[order];
            }

        }

        /// <summary>
        /// Clears redyID, so a later Reload has no pending choice, and asks whichever drivers exist
        /// to redraw their normal HUD.
        /// </summary>
        void ClearHud()
        {
            tunp.color = ocolor;
            gunp.color = ocolor;
            if (throwableManager.throwableDriver)
                throwableManager.throwableDriver.SetAllThrowableHud();
            if (_dr)
                _dr.SetAllWeaponHud();
            inSwitch = false;
            time = 0;
            redyID = 0;
        }

        /// <summary>
        /// Does nothing until a selection has captured a sprite.
        /// </summary>
        public void ThrowableHudRest()
        {
            if (!osprite)
                return;
            inGameHud.throwableImage.sprite = osprite;
            inGameHud.throwableNameText.text = oname;
        }

        /// <summary>
        /// The component stays enabled, and switches to ammo mode, only while a throwable is pulled
        /// out and the weapon's object is active. In every other case it disables itself and
        /// detaches Reload.
        /// </summary>
        public void DisActive()
        {
            ClearHud();
            if (_dr == null)
            {
                enabled = false;
                input.CancelListenButton(DefinedControls.Reload, Reload, ButtonListenType.Down);
            }
            else if (throwableManager.pullout && _dr.gameObject.activeInHierarchy)
            {
                isforAmmo = true;
            }
            else
            {

                enabled = false;
                input.CancelListenButton(DefinedControls.Reload, Reload, ButtonListenType.Down);
            }
        }

        /// <summary>
        /// The Reload listener is added only on the change from disabled to enabled, so repeated
        /// calls do not add it twice.
        /// </summary>
        public void Active(bool forAmmo)
        {
            ClearHud();
            if (!enabled)
            {
                enabled = true;
                input.ListenButton(DefinedControls.Reload, Reload, ButtonListenType.Down);
            }
            isforAmmo=forAmmo;       
        }

        void OnDestroy()
        {
            enabled = false;
            input.CancelListenButton(DefinedControls.Reload, Reload, ButtonListenType.Down);
            input.CancelListenButton(DefinedControls.SwitchGun, SwitchKeyDown, ButtonListenType.Down);
            input.CancelListenButton(DefinedControls.SwitchGun, SwitchKeyDownUp, ButtonListenType.Unpress);
        }

        /// <summary>
        /// Uses the first entry of the rebuilt throwable list with UseGear(id, false). Nothing is
        /// used if the list is empty, but ammos is still replaced.
        /// </summary>
        public void ToNext()
        {
            CheckForThrowable();
            if (ammos.Count != 0)
            {
                throwableManager.UseGear(ammos[0], false);
                return;
            }
        }
    }
}
