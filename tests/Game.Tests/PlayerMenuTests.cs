/*
 * Checks the in-game player menu, its item grid, the examine and drop panels, pausing and the HUD
 * on a spawned player. Tests start from NewPlayer or TestGame.StartLevel. They drive the game with
 * TestGame.Tap on DefinedControls keys and with PointerHost clicks and drags on UI objects. The
 * static Menu and Tab properties look up the current PlayerSlot instance on every access. Grid
 * cells are addressed as Matrix[row][column], and a stack's size is CurOverlapCount.
 */
using System;
using System.IO;
using System.Linq;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LookIK;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab.ItemOptions;
using Assets.IntenseTPS.Scripts.UI;
using Run;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>The in-game player menu (Inventory key), the examine and drop/recycle panels, the pause menu and the HUD.</summary>
    public class PlayerMenuTests
    {
        static PlayerMenuEnabler Menu => PlayerSlot.Instance.playerMenuEnabler;
        static ItemMenuTab Tab => PlayerSlot.Instance.itemTab;

        /// <summary>The boot scene, a floor and the player spawned by PlayerSlot, past the menu's first 1 s key interval.</summary>
        static GameObject NewPlayer()
        {
            GameObject player = TestGame.Player().gameObject;
            Engine.Seconds(1.2f);
            return player;
        }


        /// <summary>
        /// 1 while the menu is shown and 0 while it is hidden, as the open/close test checks.
        /// </summary>
        static float MenuAlpha => Menu.GetComponent<CanvasGroup>().alpha;


        [Fact]
        public void InventoryKeyOpensThePlayerMenuWithItsCameraAndClosesIt()
        {
            GameObject player = NewPlayer();
            Camera cam = PlayerSlot.Instance.tpsCamera.Cam;
            float fov = cam.fieldOfView;

            // Opening keeps the time scale at 1, shows the cursor, narrows the camera to a field
            // of view of 40 and refuses pulling out a weapon; closing restores the earlier field
            // of view.
            TestGame.Tap(DefinedControls.Inventory);
            Engine.Seconds(1.2f);
            Assert.True(Menu.IsPlayerMenuActive);
            Assert.Equal(1f, MenuAlpha);
            Assert.Same(Tab, Menu.ActiveTab);
            Assert.True(Cursor.visible);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(40f, cam.fieldOfView, 1);
            Assert.False(player.GetComponent<PlayerWeaponManager>().CanGearNDriverProcessCommand(new GearCommandPullOutWeapon()));

            TestGame.Tap(DefinedControls.Inventory);
            Engine.Seconds(1.2f);
            Assert.False(Menu.IsPlayerMenuActive);
            Assert.Equal(0f, MenuAlpha);
            Assert.False(Cursor.visible);
            Assert.Equal(fov, cam.fieldOfView, 1);

            // a tab opened, closed with the menu and opened again is shown
            ShownTab tab = Menu.gameObject.AddComponent<ShownTab>();
            // The first call opens the menu on this tab and the second closes it. The third must
            // reopen the menu and call the tab's EnableTab again, which ShownTab records.
            Menu.EnableTab(tab);
            Engine.Seconds(1.2f);
            Menu.EnableTab(tab);
            Engine.Seconds(1.2f);
            Assert.False(Menu.IsPlayerMenuActive);
            Menu.EnableTab(tab);
            Assert.True(Menu.IsPlayerMenuActive);
            Assert.True(tab.shown);
            TestGame.NoErrors();
        }

        /// <summary>
        /// Minimal tab that only records whether EnableTab or DisableTab ran last.
        /// </summary>
        class ShownTab : TabPanelBase
        {
            public bool shown;
            public override void EnableTab() => shown = true;
            public override void DisableTab() => shown = false;
        }

        [Fact]
        public void ItemsFillTheStackBesideTheirOwnAndADestroyedCountIsTakenAcrossStacks()
        {
            NewPlayer();
            ItemMatrix matrix = Tab._ItemMatrix;
            // a stack of 4 (of 5) beside a stack of 1
            TestGame.Collect(Gear.MedkitID, 5);
            TestGame.Collect(Gear.MedkitID, 1);
            // Destroying 1 at (0,0) leaves 4 of 5 beside a stack of 1. The next 5 top the first
            // stack up by 1 and the second by 4, so both hold 5 and the third cell stays empty.
            matrix.Destroy(new InVector2(0, 0), 1);
            TestGame.Collect(Gear.MedkitID, 5);
            Assert.Equal(5, matrix.Matrix[0][0].CurOverlapCount);
            Assert.Equal(5, matrix.Matrix[0][1].CurOverlapCount);
            Assert.True(matrix.Matrix[0][2].IsEmpty);

            // Destroying 7 of the 10 across both stacks leaves 3.
            matrix.DestroyItem(Gear.MedkitID, 7);
            Assert.Equal(3, Tab.GetItemCount(Gear.MedkitID));
            TestGame.NoErrors();
        }

        [Fact]
        public void AListenerTakenOffAllActionsLeavesTheOtherListenersOfItsItem()
        {
            GameObject player = NewPlayer();
            int entered = 0;
            Action<ItemOptionEventArgs> onEnter = _ => entered++;
            // Removal with ALLACTIONS must take this listener off the enter action it was added
            // under. The medkit's eat option must still work: 2 become 1.
            Tab._ItemMatrix.AddItemOptionListener(Gear.MedkitID, OptionActionType.ONPOINTERENTEROPTION, onEnter);
            Tab._ItemMatrix.RemoveItemOptionListener(Gear.MedkitID, OptionActionType.ALLACTIONS, onEnter);

            // Health 50 leaves room for the medkit to be eaten.
            player.GetComponent<AgentHealth>().health = 50;
            TestGame.Collect(Gear.MedkitID, 2);
            TestGame.Tap(DefinedControls.Inventory);
            TestGame.ClickOption(Gear.MedkitID, GameManager.eatItemOptionName);
            Assert.Equal(1, Tab.GetItemCount(Gear.MedkitID));
            Assert.Equal(0, entered);
            TestGame.NoErrors();
        }

        [Fact]
        public void AMapIconStartedBeforeTheTipGeneratorIsSetShowsItsTipOnceItIs()
        {
            NewPlayer();
            ScreenSpaceWorldTipGenerator tips = PlayerSlot.Instance.tipGenerator;
            GameObject marker = new GameObject("Marker");
            tips.DestroyWithID(marker); // before any tip: nothing to take off
            int shown = tips.transform.childCount;

            // the icon starts while the slot has no tip generator, which is set a moment later
            PlayerSlot.Instance.tipGenerator = null;
            marker.AddComponent<MapIcon>().Icon = Run.Boot.EmptySprite("Marker");
            // One frame runs the icon's start while there is no generator. Once the generator is
            // back, the tip must still appear 0.6 s later as one more child.
            Engine.Frame();
            PlayerSlot.Instance.tipGenerator = tips;
            Engine.Seconds(0.6f);
            Assert.Equal(shown + 1, tips.transform.childCount);
            TestGame.NoErrors();
        }

        [Fact]
        public void GunsDraggedOntoTheirSlotsAreCarriedHolsteredIntoLevel2AndPulledOutThereAndADraggedItemTakesItsNewCell()
        {
            PlayerWeaponManager weapons = TestGame.StartLevel().GetComponent<PlayerWeaponManager>();
            // Both guns are spawned as world items in front of the player and collected straight
            // into the grid, with 3 medkits collected between them.
            GameObject pistol = Gear.WorldItem(Gear.PistolID, new Vector3(0, 0, 1)), rifle = Gear.WorldItem(Gear.RifleID, new Vector3(0, 0, 1));
            Engine.Frame();
            Tab.CollectItemQuick(pistol, true, 1);
            TestGame.Collect(Gear.MedkitID, 3);
            Tab.CollectItemQuick(rifle, true, 1);
            Engine.Seconds(1.2f);
            TestGame.Tap(DefinedControls.Inventory);
            Engine.Seconds(1.2f);
            ItemMatrix matrix = Tab._ItemMatrix;
            // After collecting, the pistol sits at [0][0], the medkits at [0][1], and the rifle
            // spans [0][2] to [0][4], as the range check below shows.
            ItemMenuCell medkit = matrix.Matrix[0][1];

            // Dropping the pistol on the secondary slot equips it and takes it out of the grid.
            Assert.True(PointerHost.Drag(matrix.Matrix[0][0].gameObject, Tab.CellMatrixProps.secondaryWeaponSlot.gameObject));
            Assert.Equal(Gear.FullID(Gear.PistolID), weapons.secondaryID);
            Assert.Equal(0, Tab.GetItemCount(Gear.PistolID));
            // Dragging the medkit stack to an empty cell moves all 3 and frees the old cell.
            Assert.True(PointerHost.Drag(medkit.gameObject, matrix.Matrix[1][3].gameObject));
            Assert.True(matrix.Matrix[0][1].IsEmpty);
            Assert.Equal(3, matrix.Matrix[1][3].CurOverlapCount);
            Assert.All(matrix.Matrix[0].GetRange(2, 3), c => Assert.Equal(Gear.RifleID, c.Item.ItemID));
            // The rifle dropped on the secondary slot changes nothing: the pistol stays and no
            // primary is set.
            Assert.True(PointerHost.Drag(matrix.Matrix[0][3].gameObject, Tab.CellMatrixProps.secondaryWeaponSlot.gameObject));
            Assert.Equal("", weapons.primaryID);
            Assert.Equal(Gear.FullID(Gear.PistolID), weapons.secondaryID);
            // On the primary slot the rifle is equipped and leaves the grid.
            Assert.True(PointerHost.Drag(matrix.Matrix[0][3].gameObject, Tab.CellMatrixProps.primaryWeaponSlot.gameObject));
            Assert.Equal(Gear.FullID(Gear.RifleID), weapons.primaryID);
            Assert.True(matrix.Matrix[0][2].IsEmpty);

            TestGame.Tap(DefinedControls.Inventory);
            Engine.Seconds(1.2f);
            // Moving the player to the exit loads Map2; the switch key must then draw the pistol
            // carried across the load as a child of the player.
            PlayerSlot.Instance.MovePlayer(Levels.ExitPosition, Quaternion.identity);
            Engine.Seconds(4);
            Assert.Equal(Levels.Map2Name, MainUI.Instance.levelManager.MapName);
            TestGame.Tap(DefinedControls.SwitchGun);
            Engine.Seconds(1);
            Assert.Equal("Pistol(Clone)", weapons.CurrentActiveGear.name);
            Assert.True(weapons.CurrentActiveGear.transform.IsChildOf(weapons.transform));
            TestGame.NoErrors();
        }

        [Fact]
        public void HeadLooksAtTheMenuAndThenAtTheCellUnderThePointer()
        {
            LookIKManager lookIK = NewPlayer().GetComponent<LookIKManager>();
            TestGame.Collect(Gear.MedkitID, 1);
            TestGame.Tap(DefinedControls.Inventory);
            // When the menu opens, the head looks at the menu itself, then at whichever cell the
            // pointer enters.
            Assert.Same(Menu.transform, lookIK.controller.lookAtTransform);

            ItemMenuCell cell = Tab._ItemMatrix.Matrix[0][0];
            Assert.True(PointerHost.Enter(cell.gameObject));
            Assert.Same(cell.transform, lookIK.controller.lookAtTransform);
            TestGame.NoErrors();
        }

        [Fact]
        public void ExaminingAnItemShowsItsNameAndIdWithoutTheHudThenBringsTheMenuBack()
        {
            NewPlayer();
            TestGame.Collect(Gear.MedkitID, 2);
            TestGame.Tap(DefinedControls.Inventory);
            ExaminePanel panel = Menu.ExaminePanel;

            TestGame.ClickOption(Gear.MedkitID, ItemMenuTab.examineItemOptionName);
            Engine.Seconds(1.2f);
            // While the panel is open the HUD is hidden, the camera cannot rotate and the menu is
            // not fully shown. ExamineClose brings all three back with the pause menu off and the
            // stack still at 2.
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal(1f, panel.canvas.alpha);
            Assert.Equal("Medkit", panel.GunName.text);
            Assert.Equal("#" + Gear.MedkitID, panel.GunID.text);
            Assert.False(PlayerSlot.Instance.hud.gameObject.activeSelf);
            Assert.False(PlayerSlot.Instance.tpsCamera.canRotate);
            Assert.False(Menu.IsPlayerMenuActive && MenuAlpha == 1f);

            Assert.True(PointerHost.Click("ExamineClose"));
            Engine.Seconds(1);
            Assert.False(panel.gameObject.activeSelf);
            Assert.True(PlayerSlot.Instance.hud.gameObject.activeSelf);
            Assert.True(PlayerSlot.Instance.tpsCamera.canRotate);
            Assert.True(Menu.IsPlayerMenuActive);
            Assert.False(Menu.pauseMenuon);
            Assert.Equal(1f, MenuAlpha);
            Assert.Equal(2, Tab.GetItemCount(Gear.MedkitID));
            TestGame.NoErrors();
        }

        [Fact]
        public void ExaminingAGunShowsItsFiguresAndPutsItBackWithThePartAttachedOnItsRail()
        {
            NewPlayer();
            GameObject rifle = Gear.WorldItem(Gear.RifleID, new Vector3(0, 0, 1));
            Engine.Frame();
            Tab.CollectItemQuick(rifle, true, 1);
            TestGame.Collect(Gear.LaserID, 1);
            TestGame.Tap(DefinedControls.Inventory);
            ExaminePanel panel = Menu.ExaminePanel;

            TestGame.ClickOption(Gear.RifleID, ItemMenuTab.examineItemOptionName);
            Engine.Seconds(1.2f);
            Assert.True(panel.GunPlane.activeSelf);
            Assert.Equal("Rifle", panel.GunName.text);
            // The ID text shows the gun's full ID. After the laser is chosen for the part slot, it
            // becomes the rifle's ID plus the code GetGunIDFromPart builds from no parts, slot 8
            // and the laser.
            Assert.Equal("#" + Gear.FullID(Gear.RifleID), panel.GunID.text);
            Assert.EndsWith("kg", panel.Weight.text);

            Assert.True(PointerHost.Click("PartCell(Clone)"));
            Assert.True(PointerHost.Click("SelectBarCell(Clone)"));
            string withLaser = MainUI.GetGunIDFromPart(Gear.NoParts, 8, Gear.LaserID);
            Assert.Equal("#" + Gear.RifleID + withLaser, panel.GunID.text);
            Assert.True(PointerHost.Click("ExamineClose"));
            Engine.Seconds(1);
            // Closing puts the rifle back as one start cell carrying the new part code, and the
            // laser leaves the grid because it is now on the rail.
            Assert.Equal(1, Tab.GetItemCount(Gear.RifleID));
            Assert.Equal(0, Tab.GetItemCount(Gear.LaserID));
            Assert.Single(Tab._ItemMatrix.Matrix.SelectMany(r => r), c => c.IsStartCell && c.Item.ItemID == Gear.RifleID && c.GunID == withLaser);
            Assert.True(Menu.IsPlayerMenuActive);
            TestGame.NoErrors();
        }

        [Fact]
        public void PauseStopsTheDrawnGunAndResumeGivesItBack()
        {
            GameObject player = NewPlayer();
            PlayerWeaponManager weapons = player.GetComponent<PlayerWeaponManager>();
            TestGame.Collect(Gear.BulletID, 60);
            // Rifle and pistol are loaded with 60 bullets in stock, and the switch key draws a gun
            // with a full clip of 30.
            weapons.LoadGuns(Gear.FullID(Gear.RifleID), Gear.FullID(Gear.PistolID), 0, 0, 0, 0);
            Engine.Frames(2);
            TestGame.Tap(DefinedControls.SwitchGun);
            Engine.Seconds(1);
            var gun = (Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.RangedWeapon)weapons.CurrentActiveGear;

            TestGame.Tap(DefinedControls.Pause);
            Assert.True(Menu.pauseMenuon);
            // Fire held for 0.3 s while paused must not shoot, so the clip stays at 30.
            Input.SetKey(DefinedControls.Fire1, true);
            Engine.Seconds(0.3f);
            Input.SetKey(DefinedControls.Fire1, false);
            Engine.Seconds(1);
            Assert.Equal(30, gun.CurClipProjectileCount);

            TestGame.Tap(DefinedControls.Pause);
            Assert.False(Menu.pauseMenuon);
            // After resuming, 0.5 s pass before firing. A 0.3 s burst then leaves 1 to 29 rounds,
            // and reloading refills the clip to 30 from the stock.
            Engine.Seconds(0.5f);
            Input.SetKey(DefinedControls.Fire1, true);
            Engine.Seconds(0.3f);
            Input.SetKey(DefinedControls.Fire1, false);
            Engine.Seconds(2);
            Assert.InRange(gun.CurClipProjectileCount, 1, 29);
            TestGame.Tap(DefinedControls.Reload);
            Engine.Seconds(2.5f);
            Assert.Equal(30, gun.CurClipProjectileCount);
            TestGame.NoErrors();
        }

        [Fact]
        public void RecyclingItemsFromTheDropPanelAddsToTheRecoveryProgress()
        {
            NewPlayer();
            TestGame.Collect(Gear.MedkitID, 3);
            TestGame.Tap(DefinedControls.Inventory);
            DropDestroySliderPanel drop = Menu.ExaminePanel.dropdestroySlider;

            // The destroy option shows the drop panel. Recycle takes one medkit, adds 0.1 to the
            // recovery progress with its text showing 10, hides the panel and leaves no medkit in
            // the world.
            TestGame.ClickOption(Gear.MedkitID, ItemMenuTab.destroyItemOptionName);
            Assert.Equal(1f, drop.canvasGroup.alpha);
            Assert.True(PointerHost.Click("Recycle"));
            Assert.Equal(2, Tab.GetItemCount(Gear.MedkitID));
            Assert.Equal(0.1f, drop.recoveryProgres, 3);
            Assert.Equal("10点", drop.recoveryProgresText.text);
            Assert.Equal(0f, drop.canvasGroup.alpha);
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Assets.IntenseTPS.Scripts.Inventory.InventoryItemID>(), i => i.ItemID == Gear.MedkitID);
            TestGame.NoErrors();
        }

        [Fact]
        public void PauseKeyShowsTheMainUiResumesAndGoesBackToTheMainMenu()
        {
            TestGame.Boot();
            // A new game from the first save tag, confirmed with CharacterOk, leaves a level
            // running with the main UI hidden.
            Assert.True(PointerHost.Click(UnityEngine.Object.FindObjectOfType<SaveTag>().newGameButton.gameObject));
            Engine.Seconds(3);
            Assert.True(PointerHost.Click("CharacterOk"));
            Engine.Seconds(1.2f);
            CanvasGroup mainUi = MainUI.Instance.GetComponent<CanvasGroup>();

            // Pause shows the main UI and the cursor, and a second Pause hides the UI again. From
            // a third Pause, the back button returns to the main menu with no player left.
            TestGame.Tap(DefinedControls.Pause);
            Assert.True(Menu.pauseMenuon);
            Assert.Equal(1f, mainUi.alpha);
            Assert.True(Cursor.visible);
            Engine.Seconds(1);

            TestGame.Tap(DefinedControls.Pause);
            Assert.False(Menu.pauseMenuon);
            Assert.Equal(0f, mainUi.alpha);
            Engine.Seconds(1);

            TestGame.Tap(DefinedControls.Pause);
            Assert.True(PointerHost.Click("BackToMenuButton"));
            Engine.Seconds(1);
            Assert.True(GameManager.mainMuen);
            Assert.Null(PlayerSlot.playerTransform);
            TestGame.NoErrors();
        }

        [Fact]
        public void HudShowsHealthAndClipChanges()
        {
            GameObject player = NewPlayer();
            var hud = PlayerSlot.Instance.hud;
            // The health text reads current/max; after health is set to 60, two frames update it.
            Assert.Equal("100/100", hud.healthText.text);
            player.GetComponent<AgentHealth>().health = 60;
            Engine.Frames(2);
            Assert.Equal("60/100", hud.healthText.text);

            TestGame.Collect(Gear.BulletID, 60);
            PlayerWeaponManager weapons = player.GetComponent<PlayerWeaponManager>();
            weapons.LoadGuns(Gear.FullID(Gear.RifleID), Gear.FullID(Gear.PistolID), 0, 0, 0, 0);
            Engine.Frames(2);
            TestGame.Tap(DefinedControls.SwitchGun);
            Engine.Seconds(1);
            // The clip text reads current/30 and follows the shots of a 0.3 s burst.
            Assert.Equal("30/30", hud.projectileCountText.text);
            Input.SetKey(DefinedControls.Fire1, true);
            Engine.Seconds(0.3f);
            Input.SetKey(DefinedControls.Fire1, false);
            Engine.Frame();
            int clip = ((Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.RangedWeapon)weapons.CurrentActiveGear).CurClipProjectileCount;
            Assert.InRange(clip, 1, 29);
            Assert.Equal(clip + "/30", hud.projectileCountText.text);
            TestGame.NoErrors();
        }
    }
}
