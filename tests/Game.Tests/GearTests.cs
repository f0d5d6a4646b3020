/*
 * Tests of the player's gear: guns, throwables and inventory items. The static helpers build a
 * spawned player, load guns after collecting ammo, and place red-faction targets. The tests press
 * keys through Input.SetKey and TestGame.Tap and move game time on with Engine.Seconds and
 * Engine.Frames. They then read clip counts, target health, item counts from the player menu's
 * item tab and manager state. Each test ends with TestGame.NoErrors.
 */
using System.Linq;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.SlingThrowables;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LookIK;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab;
using Run;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GearTests
    {
        /// <summary>
        /// Gear ID for the ProbeRifle; ArmedPlayer(true) loads it in the first slot instead of the
        /// rifle.
        /// </summary>
        const int ProbeID = 299;

        /// <summary>The boot scene with the gear items and the player menu, a floor, and the player spawned by PlayerSlot.</summary>
        static GameObject NewPlayer(bool probeRifle = false)
        {
            GameObject player = TestGame.Player().gameObject;
            // Registers the ProbeRifle type under this name and ID so that LoadGuns can build it
            // from its full ID.
            if (probeRifle) Gear.AddGun<ProbeRifle>("Probe", ProbeID, false);
            return player;
        }

        /// <summary>A new player whose given managers are taken off once the night vision goggles have taken the
        /// weapon manager, a second after the spawn.</summary>
        static GameObject NewPlayerWithout(params System.Type[] managers)
        {
            GameObject player = NewPlayer();
            // 1.1 seconds is just past the one second named above, so the managers are removed
            // only after the goggles have taken the weapon manager.
            Engine.Seconds(1.1f);
            foreach (System.Type manager in managers)
                Object.Destroy(player.GetComponent(manager));
            // Object.Destroy takes effect at the end of the frame, so one frame runs before the
            // player is returned without those components.
            Engine.Frame();
            return player;
        }

        /// <summary>
        /// Read through the PlayerSlot singleton at each use rather than kept, so it gives the tab
        /// of the slot as it is at that moment.
        /// </summary>
        static ItemMenuTab Tab => PlayerSlot.Instance.itemTab;


        /// <summary>A player with the rifle in hand, the pistol in the other slot and 60 bullets.</summary>
        static PlayerWeaponManager ArmedPlayer(bool probeRifle = false)
        {
            PlayerWeaponManager weapons = NewPlayer(probeRifle).GetComponent<PlayerWeaponManager>();
            // The tab's bullet count then falls by each round fired. For example, a clip fired
            // down from 30 to 22 leaves 60 - 8 = 52.
            TestGame.Collect(Gear.BulletID, 60);
            // The first-slot gun and the pistol are passed as full IDs, the same form the
            // flashlight test builds from a gear ID plus a parts string.
            weapons.LoadGuns(Gear.FullID(probeRifle ? ProbeID : Gear.RifleID), Gear.FullID(Gear.PistolID), 0, 0, 0, 0);
            // Two frames let the loaded guns be created before a test taps SwitchGun.
            Engine.Frames(2);
            return weapons;
        }

        /// <summary>
        /// The key is released only after the given game time. One more frame then runs so that the
        /// release is read before the next step.
        /// </summary>
        static void Hold(string key, float seconds)
        {
            Input.SetKey(key, true);
            Engine.Seconds(seconds);
            Input.SetKey(key, false);
            Engine.Frame();
        }

        /// <summary>
        /// This is an unchecked cast, so it throws if the active gear is not a ranged weapon.
        /// Callers use it only after a gun is loaded and pulled out.
        /// </summary>
        static RangedWeapon Gun(PlayerWeaponManager weapons) => (RangedWeapon)weapons.CurrentActiveGear;

        static AgentHealth Target(Vector3 position, Vector3 size)
        {
            var go = new GameObject("Target");
            // The object stays inactive while its collider, health and receiver are set up. When
            // it is activated, their startup code then finds the faction set and the receiver
            // already linked to the health.
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = size;
            AgentHealth health = go.AddComponent<AgentHealth>();
            health.faction = Faction.Red;
            go.AddComponent<DamageReceiver>()._agentHealth = health;
            go.SetActive(true);
            return health;
        }

        [Fact]
        public void PlayerPullsOutAimsFiresIntoATargetAndReloadsFromTheAmmo()
        {
            PlayerWeaponManager weapons = ArmedPlayer();
            // A 6 by 6 board 10 units ahead and 1.5 up, large enough that a 0.3 s burst from the
            // player hits it.
            AgentHealth target = Target(new Vector3(0, 1.5f, 10), new Vector3(6, 6, 1));
            // SwitchGun pulls out the first-slot gun; one second covers the pull-out before
            // IsPulledOut is checked.
            TestGame.Tap(DefinedControls.SwitchGun);
            Engine.Seconds(1);
            Assert.True(Gun(weapons).IsPulledOut);

            // A 0.3 s press fires some but not all of the 30-round clip, hence the range 1 to 29
            // below.
            Hold(DefinedControls.Fire1, 0.3f);
            Engine.Seconds(0.5f);
            int clip = Gun(weapons).CurClipProjectileCount;
            Assert.InRange(clip, 1, 29);
            Assert.Equal(60 - (30 - clip), Tab.GetItemCount(Gear.BulletID));
            Assert.True(target.health < 100, "target health " + target.health);

            // Two seconds pass before the reload tap, and 2.5 s then cover the reload that refills
            // the clip to 30.
            Engine.Seconds(2);
            TestGame.Tap(DefinedControls.Reload);
            Engine.Seconds(2.5f);
            Assert.Equal(30, Gun(weapons).CurClipProjectileCount);

            // A reload with the AP bullet ID loads that ammo type, which the gun then reports by
            // its projectile name.
            TestGame.Collect(Gear.ApBulletID, 30);
            Assert.True(Gun(weapons).GetComponent<PlayerRangedWeaponDriver>().Reload(Gear.ApBulletID));
            Engine.Seconds(2.5f);
            Assert.Equal("5.56 AP", Gun(weapons).ProjectileName);
            TestGame.NoErrors();
        }

        [Fact]
        public void APlayerWithoutLocomotionCoverOrLookIKManagersAimsAndFiresTheRifle()
        {
            // The three managers are removed one second after spawn. The rifle must still pull
            // out, fire into the target and aim with Fire2.
            GameObject player = NewPlayerWithout(typeof(LocomotionManager), typeof(CoverManager), typeof(LookIKManager));
            PlayerWeaponManager weapons = player.GetComponent<PlayerWeaponManager>();
            TestGame.Collect(Gear.BulletID, 60);
            // An empty string is given for the second gun, so only the rifle is loaded.
            weapons.LoadGuns(Gear.FullID(Gear.RifleID), "", 0, 0, 0, 0);
            Engine.Frames(2);
            AgentHealth target = Target(new Vector3(0, 1.5f, 10), new Vector3(6, 6, 1));
            TestGame.Tap(DefinedControls.SwitchGun);
            Engine.Seconds(1);

            Hold(DefinedControls.Fire1, 0.3f);
            Assert.InRange(Gun(weapons).CurClipProjectileCount, 1, 29);
            Assert.True(target.health < 100, "target health " + target.health);
            // Holding Fire2 for half a second is only checked to log no error.
            Hold(DefinedControls.Fire2, 0.5f);
            TestGame.NoErrors();
        }

        [Fact]
        public void DyingWhileReloadingWithTheAPRoundsLeavesTheClipWithItsRounds()
        {
            PlayerWeaponManager weapons = ArmedPlayer();
            TestGame.Collect(Gear.ApBulletID, 30);
            TestGame.Tap(DefinedControls.SwitchGun);
            Engine.Seconds(1);
            // Firing first leaves the clip short, so the AP reload below has rounds to replace.
            Hold(DefinedControls.Fire1, 0.3f);
            Engine.Seconds(2);
            RangedWeapon rifle = Gun(weapons);
            int clip = rifle.CurClipProjectileCount;
            Assert.True(rifle.GetComponent<PlayerRangedWeaponDriver>().Reload(Gear.ApBulletID));
            // Three frames into the reload it must still be running when the player is killed.
            Engine.Frames(3);
            Assert.True(rifle.IsReloadingWeapon);

            // 1000 damage kills the player in the middle of the reload.
            weapons.GetComponent<AgentHealth>().SimpleDamage(1000);
            // The death must leave the clip count and the 5.56 round name as they were before the
            // reload started.
            Assert.Equal(clip, rifle.CurClipProjectileCount);
            Assert.Equal("5.56", rifle.ProjectileName);
            TestGame.NoErrors();
        }

        [Fact]
        public void DyingWhileAimingLeavesNoListenerOfTheGunOnTheInput()
        {
            PlayerWeaponManager weapons = ArmedPlayer();
            TestGame.Tap(DefinedControls.SwitchGun);
            Engine.Seconds(1);
            // Fire1 is still down when the player dies, so the gun's driver is destroyed while it
            // is listening to the buttons.
            Input.SetKey(DefinedControls.Fire1, true);
            Engine.Seconds(0.2f);
            weapons.GetComponent<AgentHealth>().SimpleDamage(1000);
            Engine.Frames(2);
            Input.SetKey(DefinedControls.Fire1, false);
            // The destroyed gun is no longer the active gear.
            Assert.True(weapons.CurrentActiveGear == null);

            // the buttons' listeners: none is left on the destroyed gun's driver

            var holders = (System.Collections.IEnumerable)Fields.Get(weapons.GetComponent<UserInput>(), "buttonInputs");
            var listeners = holders.Cast<object>().Select(h => (System.Delegate)Fields.Get(h, "_buttonEventFire2")).Where(d => d != null).SelectMany(d => d.GetInvocationList());
            Assert.DoesNotContain(listeners, l => l.Target is PlayerRangedWeaponDriver);
            TestGame.NoErrors();
        }

        [Fact]
        public void ARifleCloneWithoutOwnerAndTheBonesOfAnAnimatorWithoutHandsAreSetUp()
        {
            TestGame.Boot();
            // A world item copy of the rifle has no owner; calling OnAfterCloneGearOwnerSet on it
            // must leave it not aiming.
            var rifle = Gear.WorldItem(Gear.RifleID, Vector3.zero).GetComponent<RangedWeapon>();
            rifle.OnAfterCloneGearOwnerSet();
            Assert.Equal(AimType.NOT_AIMING, rifle.CurrentAimType);

            // The animator maps only the Head bone, so the bones object builds its aim fixers but
            // neither hand fixer.
            var animator = new GameObject("Agent").AddComponent<Animator>();
            animator.MapBone(HumanBodyBones.Head, "Head");
            var bones = new RangedWeaponCharacterBones(animator, rifle, null);
            Assert.NotNull(bones.AimFixers);
            Assert.Null(bones.RightHandFixer);
            Assert.Null(bones.LeftHandFixer);
            TestGame.NoErrors();
        }

        /// <summary>A rifle that notes whether the driver had taken the pull-out command (it turns GearSwtich on) when the rifle got it.</summary>
        class ProbeRifle : Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.RaycastWeapons.AutomaticRifle
        {
            /// <summary>
            /// Set when the pull-out command reaches the rifle: true only if GearSwtich was already
            /// enabled at that moment.
            /// </summary>
            public bool driverFirst;
            public override void ProcessCommand(GearCommandPullOutWeapon command)
            {
                driverFirst = GearOwner.GetComponent<GearSwtich>().enabled;
                base.ProcessCommand(command);
            }
        }

        [Fact]
        public void PullOutReachesTheGearBeforeItsDriverAndIsRefusedWhileItRuns()
        {
            PlayerWeaponManager weapons = ArmedPlayer(true);
            var probe = (ProbeRifle)weapons.CurrentActiveGear;
            var gearSwitch = weapons.GetComponent<GearSwtich>();

            // The rifle sees GearSwtich still off, so it got the command first. GearSwtich is on
            // right after the send, and while it is on, neither a pull-out nor a holster command
            // is accepted.
            weapons.SendCommandToCurrentActiveGearNDriver(new GearCommandPullOutWeapon());
            Assert.False(probe.driverFirst);
            Assert.True(gearSwitch.enabled);
            Assert.False(weapons.CanGearNDriverProcessCommand(new GearCommandPullOutWeapon()));
            Assert.False(weapons.CanGearNDriverProcessCommand(new GearCommandHolsterWeapon()));

            // Once the one-second pull-out ends, a holster command is accepted again.
            Engine.Seconds(1);
            Assert.True(probe.IsPulledOut);
            Assert.True(weapons.CanGearNDriverProcessCommand(new GearCommandHolsterWeapon()));
            TestGame.NoErrors();
        }

        [Fact]
        public void SwitchingGunsKeepsEachGunsClip()
        {
            PlayerWeaponManager weapons = ArmedPlayer();
            TestGame.Tap(DefinedControls.SwitchGun);
            Engine.Seconds(1);
            Hold(DefinedControls.Fire1, 0.3f);
            int rifleClip = Gun(weapons).CurClipProjectileCount;
            Assert.InRange(rifleClip, 1, 29);
            Engine.Seconds(2);

            // The second tap brings out the pistol with its untouched 12-round clip. The third tap
            // brings the rifle back, which must return with its partial clip rather than a
            // refilled one.
            TestGame.Tap(DefinedControls.SwitchGun);
            Engine.Seconds(2);
            Assert.True(Gun(weapons).isSecondary);
            Assert.True(Gun(weapons).IsPulledOut);
            Assert.Equal(12, Gun(weapons).CurClipProjectileCount);

            TestGame.Tap(DefinedControls.SwitchGun);
            Engine.Seconds(2);
            Assert.False(Gun(weapons).isSecondary);
            Assert.Equal(rifleClip, Gun(weapons).CurClipProjectileCount);
            TestGame.NoErrors();
        }

        [Fact]
        public void TheBoltActionCyclesItsBoltBetweenShotsAndFiresAgainWithinTwoSeconds()
        {
            PlayerWeaponManager weapons = NewPlayer().GetComponent<PlayerWeaponManager>();
            TestGame.Collect(Gear.BulletID, 30);
            weapons.LoadGuns(Gear.FullID(Gear.BoltActionID), "", 0, 0, 0, 0);
            Engine.Frames(2);
            TestGame.Tap(DefinedControls.SwitchGun);
            Engine.Seconds(1);
            // Taps come 0.6 s apart, and the clip is read after each. The expected counts are 30
            // after the first tap and 29 after the second. They stay at 29 for the next two taps
            // and reach 28 on the fifth, 1.8 s after the shot before it.
            var clips = new int[5];
            for (int i = 0; i < clips.Length; i++)
            {
                TestGame.Tap(DefinedControls.Fire1);
                Engine.Seconds(0.6f);
                clips[i] = Gun(weapons).CurClipProjectileCount;
            }
            Assert.Equal(new[] { 30, 29, 29, 29, 28 }, clips);
            TestGame.NoErrors();
        }

        [Fact]
        public void TheLightKeyTurnsTheFlashlightOnTheRifleOnAndHeldTheLaser()
        {
            PlayerWeaponManager weapons = NewPlayer().GetComponent<PlayerWeaponManager>();
            // The rifle ID gets a parts string built from Gear.NoParts with the flashlight and the
            // laser added through MainUI.GetGunIDFromPart.
            string parts = MainUI.GetGunIDFromPart(MainUI.GetGunIDFromPart(Gear.NoParts, 8, Gear.FlashlightID), 9, Gear.LaserID);
            weapons.LoadGuns(Gear.RifleID + parts, "", 0, 0, 0, 0);
            Engine.Frames(2);
            TestGame.Tap(DefinedControls.SwitchGun);
            Engine.Seconds(1);
            // Both attachments start off after the pull-out.
            Assert.False(Gun(weapons)._flashLight.enabled);
            Assert.False(Gun(weapons)._laserRender.enabled);

            // A tap of Light turns only the flashlight on; holding the key for a second also turns
            // the laser on.
            TestGame.Tap(DefinedControls.Light);
            Assert.True(Gun(weapons)._flashLight.enabled);
            Hold(DefinedControls.Light, 1f);
            Assert.True(Gun(weapons)._laserRender.enabled);
            TestGame.NoErrors();
        }

        [Fact]
        public void CollectedGrenadeIsEquippedThrownAndExplodesOnWhatIsNear()
        {
            GameObject player = NewPlayer();
            var throwables = player.GetComponent<PlayerThrowableManager>();
            // Collecting grenades alone makes the grenade the active throwable after two frames,
            // with no menu step.
            TestGame.Collect(Gear.GrenadeID, 2);
            Engine.Frames(2);
            Assert.Equal(Gear.GrenadeID, throwables.CurrentActiveGear.GearID);

            // Throw readies the grenade. After a second, throwToPos holds the aimed landing point,
            // and a 1-unit target is placed half a unit above it.
            TestGame.Tap(DefinedControls.Throw);
            Engine.Seconds(1);
            AgentHealth target = Target(throwables.throwableDriver.throwToPos + Vector3.up * 0.5f, Vector3.one);
            TestGame.Tap(DefinedControls.Fire1);
            // Four seconds cover the flight and the explosion. One of the two grenades is used,
            // leaving 1 in the tab and 1 in gearCounts under the grenade ID plus "-1".
            Engine.Seconds(4);
            Assert.True(target.health < 100, "target health " + target.health);
            Assert.Equal(1, Tab.GetItemCount(Gear.GrenadeID));
            Assert.Equal(1, throwables.gearCounts[Gear.GrenadeID + "-1"]);
            TestGame.NoErrors();
        }

        [Fact]
        public void UsingAThrowableWithoutThePullWaitTakesItAndPullsItOnce()
        {
            var throwables = NewPlayer().GetComponent<PlayerThrowableManager>();
            // UseGear with false takes the ball into hand without the pull wait; a second later it
            // is ready to throw.
            throwables.UseGear(Gear.PokeBallID, false);
            Engine.Seconds(1);
            Assert.Equal(Gear.PokeBallID, throwables.CurrentActiveGear.GearID);
            Assert.True(throwables.throwableDriver._SlingThrowable.IsReadyToThrow);

            // with a grenade in hand, the grenade is not pulled: the ball that takes its place is
            GameObject player = NewPlayer();
            throwables = player.GetComponent<PlayerThrowableManager>();
            TestGame.Collect(Gear.GrenadeID, 1);
            Engine.Frames(2);
            var grenade = throwables.throwableDriver._SlingThrowable;
            throwables.UseGear(Gear.PokeBallID, false);
            Engine.Seconds(1);
            // The grenade that was in hand must neither be pulling nor be pulled, while the ball
            // that replaced it is ready.
            Assert.False(grenade.IsPulling || grenade.Pulled);
            Assert.True(throwables.throwableDriver._SlingThrowable.IsReadyToThrow);
            TestGame.NoErrors();
        }

        [Fact]
        public void AGrenadeIsPulledAndThrownByAPlayerWithoutLookIKOrWeaponManager()
        {
            // Without the weapon manager, the throw must still run from the Throw and Fire1 taps
            // alone.
            GameObject player = NewPlayerWithout(typeof(LookIKManager), typeof(PlayerWeaponManager));
            var throwables = player.GetComponent<PlayerThrowableManager>();
            TestGame.Collect(Gear.GrenadeID, 1);
            Engine.Frames(2);

            TestGame.Tap(DefinedControls.Throw);
            Engine.Seconds(1);
            Assert.True(throwables.throwableDriver._SlingThrowable.IsReadyToThrow);
            TestGame.Tap(DefinedControls.Fire1);
            Engine.Seconds(1);
            // The only grenade is spent, so the tab shows 0, and a thrown FragGrenade clone with
            // its player set is in the scene.
            Assert.Equal(0, Tab.GetItemCount(Gear.GrenadeID));
            Assert.Contains(Object.FindObjectsOfType<FragGrenade>(), g => g.IsThrownClone && g.player);
            TestGame.NoErrors();
        }

        /// <summary>The wall stands between the start and the path's first step.</summary>
        [Fact]
        public void TheThrowPathEndsBeforeAWallBetweenTwoOfItsPoints()
        {
            TestGame.Fresh();
            var wall = new GameObject("Wall");
            // The wall at z 0.2, 0.05 thick and 4 wide, lies across the line from the origin
            // toward the target at z 10. The returned path therefore holds only the start point.
            wall.transform.position = new Vector3(0, 0, 0.2f);
            wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.05f);
            var thrower = new GameObject("Thrower").transform;
            var path = SlingThrowableDriver.GetThrowPath(thrower, Vector3.zero, new Vector3(0, 0, 10), 9.81f, 45, 0.05f, ~0);
            Assert.Equal(new[] { Vector3.zero }, path);
        }

        [Fact]
        public void CollectedItemsAreCountedAndDroppedBackIntoTheWorld()
        {
            NewPlayer();
            TestGame.Collect(Gear.MedkitID, 3);
            Assert.Equal(3, Tab.GetItemCount(Gear.MedkitID));

            // Dropping goes through the medkit's Drop option in the menu and then a second Drop
            // button. It leaves 2 medkits in the tab and exactly one medkit item in the world.
            PlayerSlot.Instance.playerMenuEnabler.EnablePlayerMenu();
            TestGame.ClickOption(Gear.MedkitID, Gear.DropOption);
            Assert.True(UnityEngine.EventSystems.PointerHost.Click("Drop"));
            Engine.Frame();
            Assert.Equal(2, Tab.GetItemCount(Gear.MedkitID));
            Assert.Single(Object.FindObjectsOfType<Assets.IntenseTPS.Scripts.Inventory.InventoryItemID>(), i => i.ItemID == Gear.MedkitID);
            TestGame.NoErrors();
        }

        [Fact]
        public void UseOptionReachesTheListenerOfTheItemsTypeOnceAfterARespawn()
        {
            NewPlayer();
            // The respawn finishes only after the CharacterOk button is clicked; two frames then
            // let the new player be set up.
            PlayerSlot.Instance.ReloadPlayer(Vector3.zero);
            Engine.Seconds(1.2f);
            Assert.True(UnityEngine.EventSystems.PointerHost.Click("CharacterOk"));
            Engine.Frames(2);
            AgentHealth health = PlayerSlot.playerTransform.GetComponent<AgentHealth>();
            // From 40 health, one use that reaches a single listener gives 70 and leaves 1 of the
            // 2 medkits, which is what the asserts check.
            health.health = 40;
            TestGame.Collect(Gear.MedkitID, 2);

            PlayerSlot.Instance.playerMenuEnabler.EnablePlayerMenu();
            TestGame.ClickOption(Gear.MedkitID, GameManager.eatItemOptionName);
            Assert.Equal(70, health.health);
            Assert.Equal(1, Tab.GetItemCount(Gear.MedkitID));
            TestGame.NoErrors();
        }

    }
}
