/*
 * Builds the player character as an inactive prefab and the Animator controller it runs. Player
 * parents a new object under a deactivated holder and calls Body, which adds the bones, the
 * Animator (with a fresh controller from Controller), the Rigidbody and the capsule. Player then
 * adds the managers one after another and fills their private fields by name through Fields.Set,
 * using property objects from the small factory methods below. The updater IDs given to the
 * locomotion, cover, weapon and throwable managers are the strings that Controller puts on the
 * SmbUpdaterOfMgr of the matching layers, so the two sides must change together. The static holder
 * is created once and shared by every call, and it also parents each AudioSource that Sound makes.
 */
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LimbIK;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LookIK;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Player;
using Assets.IntenseTPS.Scripts.Controls;
using UnityEngine;

using static Run.Boot;

namespace Run
{
    /// <summary>
    /// The player character prefab, as the game spawns it (GameManager.characters → PlayerSlot.PlayerSpawn):
    /// its managers on one object in the order in which their Awake methods read each other, their props,
    /// the humanoid bones, and the Animator controller with the states, parameters and events that they expect.
    /// </summary>
    public static class Humanoid
    {
        /// <summary>
        /// Layer index 8. The kick mask and the car's layer are built from it, and the player
        /// object is put on it.
        /// </summary>
        public const int PlayerLayer = 8;
        /// <summary>
        /// A bit mask, not a layer index. Bit 0 is layer 0, the only layer used here as ground,
        /// cover-ray and near-ray geometry.
        /// </summary>
        public const int WorldMask = 1;
        /// <summary>
        /// Layer index 9, combined into the item collector's masks as bit 1 &lt;&lt; 9 = 512.
        /// </summary>
        public const int ItemLayer = 9;
        /// <summary>The triggers that the Use key finds beside the items (boxes, the save point, the car's door), which the
        /// Mods window's ray passes through.</summary>
        public const int UsableLayer = 10;

        /// <summary>
        /// Shared by all calls. It is made or taken from Boot.Prefabs on the first call and
        /// deactivated, so every later prefab and sound object lands under the same inactive
        /// parent.
        /// </summary>
        static GameObject holder;

        /// <summary>The prefab: an active object under an inactive holder, so that only its copies wake.</summary>
        public static GameObject Player()
        {
            // The Unity bool check is also false for a destroyed holder, so a destroyed holder is
            // replaced rather than reused.
            if (!holder)
            {
                // Reuses Boot.Prefabs when it exists. In that case the deactivation below switches
                // that shared object off as well.
                holder = Boot.Prefabs ? Boot.Prefabs : new GameObject("PlayerPrefabs");
                // A child keeps its own active flag but is inactive in the hierarchy. Components
                // added to the player therefore do not wake here, only in copies placed outside
                // the holder.
                holder.SetActive(false);
            }
            // Each call builds a separate Player under the same holder.
            GameObject go = new GameObject("Player");
            go.transform.SetParent(holder.transform, false);
            go.layer = PlayerLayer;
            go.tag = "Player";
            Body(go);
            GameObject kickPoint = new GameObject("KickPoint");
            kickPoint.transform.SetParent(go.transform, false);
            kickPoint.transform.localPosition = new Vector3(0, 0.6f, 0.6f);

            // Fields.Set returns the object it was given, so faction is set on the same new
            // AgentHealth.
            Fields.Set(go.AddComponent<AgentHealth>(), "player", true).faction = Faction.Blue;

            CharacterManager character = go.AddComponent<CharacterManager>();
            character.characterCode = "player1";
            character.saveFileName = "player1";
            character.characterNameE = "Player";
            character.characterNameC = "玩家";
            character.describeE = "A soldier.";
            character.describeC = "一名士兵。";
            character.characterIcon = Boot.EmptySprite("playerIcon");
            character.logo = Boot.EmptySprite("playerLogo");
            // Two optional details. The helmet hangs on the Head bone, and the backpack hangs on
            // the body with def left false.
            character.characterDetails = new List<CharacterDetail>
            {
                new CharacterDetail { nameE = "Helmet", nameC = "头盔", describeE = "A steel helmet.", describeC = "一顶钢盔。", detailObject = Child("Helmet", go.transform.Find("Head")) },
                new CharacterDetail { nameE = "Backpack", nameC = "背包", describeE = "A pack on the back.", describeC = "背上的背包。", def = false, detailObject = Child("Backpack", go.transform) }
            };

            go.AddComponent<UserInput>();

            // One layer-weight entry each for weapon and throw, looked up by their iD strings.
            Fields.Set(go.AddComponent<AnimatorLayerWeightManager>(), "PredefinedAnimLayerProps", new List<AnimLayerProps> { LayerProps("Weapon"), LayerProps("Throw") });
            // Radius 0.3 matches the capsule that Body sets, so the default target does not resize
            // it.
            Fields.Set(go.AddComponent<CapsuleColliderManager>(), "defProps", new CapsuleColliderProps { radiusTarget = 0.3f });

            LocomotionManager locom = go.AddComponent<LocomotionManager>();
            Fields.Set(locom, "smbUpdaterID", "Locomotion");
            // Two locomotion profiles, each carrying a stand and a crouch set of speeds from
            // Locomotion.
            Fields.Set(locom, "predefinedProps", new List<LocomotionProps> { Locomotion("Default"), Locomotion("Rifle") });
            locom.sprintOverSound = Sound("SprintOver");
            locom.trunSound = Sound("Turn");

            GroundedManager grounded = go.AddComponent<GroundedManager>();
            // The cast turns bit 0 into a LayerMask, so only layer 0 counts as ground.
            Fields.Set(grounded, "groundedMask", (LayerMask)WorldMask);
            grounded.jumpForce = 300f;
            grounded.kickCheckPiont = kickPoint.transform;
            // Every layer but the player's. 1 << 8 is 256, and its complement has all bits set
            // except bit 8, so the kick never hits the player's own body.
            grounded.kickMask = ~(1 << PlayerLayer);
            grounded.jumpSound = Sound("Jump");
            grounded.kickSound = Sound("Kick");
            grounded.hitSound = Sound("KickHit");
            grounded.hitObjectSound = Sound("KickObject");
            FootStep foot = go.AddComponent<FootStep>();
            foot.jumpCamShakers.Add(Boot.Shaker("JumpShake"));
            foot.kickCamShakers.Add(Boot.Shaker("KickShake"));

            // Five third-person camera profiles with the same offsets and damping, differing only
            // in field of view from 40 to 60.
            Fields.Set(go.AddComponent<CameraManager>(), "_predefinedThirdPersonCamProps", new List<ThirdPersonCamProps>
            {
                CamProps("Player Menu", 40f), CamProps("Weapon Idle", 60f), CamProps("Weapon Aim Sight", 40f), CamProps("Aim Blind Up", 55f), CamProps("Throw", 55f)
            });

            CoverManager cover = go.AddComponent<CoverManager>();
            Fields.Set(cover, "smbUpdaterID", "Cover");
            CoverProps coverProps = new CoverProps();
            // While in cover the capsule targets height 1.2 with its center at 0.6, so it still
            // spans from the feet (0 to 1.2), against 0 to 1.8 when standing.
            Fields.Set(coverProps, "capsulePropsOnCover", new CapsuleColliderProps { radiusTarget = 0.3f, heightTarget = 1.2f, centerTarget = new Vector3(0, 0.6f, 0) });
            Fields.Set(coverProps, "coverAnimLayerProps", LayerProps("Cover"));
            Fields.Set(cover, "cvrProps", coverProps);

            Fields.Set(go.AddComponent<LookIKManager>(), "PredefinedLookIKProps", new List<LookIKProps>
            {
                Props<LookIKProps>("Default"), Props<LookIKProps>("Player Menu"), Props<LookIKProps>("Weapon"), Props<LookIKProps>("Weapon Edge"),
                Props<LookIKProps>("Weapon Blind Left"), Props<LookIKProps>("Weapon Blind Right"), Props<LookIKProps>("Weapon Blind Up"), Props<LookIKProps>("Throw")
            });
            // Each call adds its own LimbIKManager, so the object carries two of them, told apart
            // by the bone they drive.
            Limb(go, LimbIKManager.LimbBodyBone.RightHand, "Weapon Right Hand");
            Limb(go, LimbIKManager.LimbBodyBone.LeftHand, "Weapon Left Hand");

            PlayerWeaponManager weapons = go.AddComponent<PlayerWeaponManager>();
            Fields.Set(weapons, "smbUpdaterID", "Weapon");
            WeaponAgentProps weaponProps = new WeaponAgentProps();
            Fields.Set(weaponProps, "agentWeaponUserName", "Player");
            Fields.Set(weapons, "agentProps", weaponProps);
            // Added switched off.
            go.AddComponent<GearSwtich>().enabled = false;
            PlayerThrowableManager throwables = go.AddComponent<PlayerThrowableManager>();
            Fields.Set(throwables, "smbUpdaterID", "Throwable");
            ThrowableAgentProps throwProps = new ThrowableAgentProps();
            Fields.Set(throwProps, "agentThrowableUserName", "Player");
            Fields.Set(throwables, "agentThrowableProps", throwProps);
            throwables.pulloutSound = Boot.Clip("pullOutThrowable");
            throwables.throwSound = Boot.Clip("throw");

            go.AddComponent<LocomotionManagerInputModder>();
            CoverManagerInputModder coverInput = go.AddComponent<CoverManagerInputModder>();
            CoverCheckProps check = ScriptableObject.CreateInstance<CoverCheckProps>();
            // Cover checks cast only against layer 0.
            Fields.Set(check, "rayMask", (LayerMask)WorldMask);
            Fields.Set(coverInput, "coverCheckProps", check);
            Fields.Set(coverInput, "coverModderProps", new InputCoverModderProps());

            ItemCollectManager collector = go.AddComponent<ItemCollectManager>();
            // Items and usable triggers: 512 | 1024 = 1536. The shift binds tighter than the
            // bitwise OR.
            Fields.Set(collector, "collectableItemLayers", (LayerMask)(1 << ItemLayer | 1 << UsableLayer));
            // The near ray also stops on layer 0: 1 | 512 | 1024 = 1537.
            Fields.Set(collector, "collectablesNearRayMask", (LayerMask)(WorldMask | 1 << ItemLayer | 1 << UsableLayer));
            go.AddComponent<PlayerDisabler>();
            go.AddComponent<PlayerMenuNHudManager>();
            return go;
        }

        /// <summary>
        /// Layer 0 locomotion, 1 cover, 2 upper body (weapon), 3-6 arms and hands, 7-8 throw; each manager's
        /// SmbUpdaterOfMgr on its layer.
        /// </summary>
        public static RuntimeAnimatorController Controller()
        {
            // A new controller per call, so every humanoid Body builds gets its own copy.
            var c = new RuntimeAnimatorController("Player");
            foreach (string p in new[] { "VelX", "VelY", "Angle", "LastRbMagnitudeSet", "Speed", "LocomotionCycleOffset", "LocomotionNormalizedTime", "CurrentAngleAbs", "Weapon Style", "BackPull", "Throw Distance", "Stability" })
                c.AddParameter(p, AnimatorControllerParameterType.Float);
            c.AddParameter("LocomotionSpeedMultiplier", AnimatorControllerParameterType.Float).defaultFloat = 1f;
            c.AddParameter("ReloadSpeed", AnimatorControllerParameterType.Float).defaultFloat = 1f;
            foreach (string p in new[] { "LocomotionStyle", "Cover", "Weapon Pull", "RightHand", "LeftHand", "Throw" })
                c.AddParameter(p, AnimatorControllerParameterType.Int);
            foreach (string p in new[] { "ShouldMove", "MirrorTurn", "Kick", "Aim" })
                c.AddParameter(p, AnimatorControllerParameterType.Bool);
            c.AddParameter("Grounded", AnimatorControllerParameterType.Bool).defaultBool = true;
            foreach (string p in new[] { "CancelTurn", "QuickTurn", "Fire", "Reload", "SingleReload" })
                c.AddParameter(p, AnimatorControllerParameterType.Trigger);

            AnimatorControllerLayer locomotion = c.AddLayer("Base Layer");
            // Layer 0. Each layer that has a manager gets one SmbUpdaterOfMgr whose ID ties it to
            // that manager.
            locomotion.AddBehaviour<SmbUpdaterOfMgr>().SmbUpdaterID = "Locomotion";
            AnimatorState idle = locomotion.AddState("Idle", 2f, true);
            AnimatorState idleTurn = locomotion.AddState("Idle Turn", 0.6f);
            AnimatorState takeOff = locomotion.AddState("Take Off", 0.4f);
            AnimatorState locomotionState = locomotion.AddState("Locomotion", 1f, true);
            locomotionState.speedParameter = "LocomotionSpeedMultiplier";
            AnimatorState plantTurn = locomotion.AddState("Plant Turn", 0.5f);
            AnimatorState kick = locomotion.AddState("Kick", 0.8f);
            kick.AddBehaviour<RootMotionSMB>();
            // The kick raises KickProcess twice, with 0 at 0.4 and with 1 at 0.9, so its handler
            // can tell the two points apart.
            kick.AddEvent(0.4f, "KickProcess", 0);
            kick.AddEvent(0.9f, "KickProcess", 1);
            AnimatorState airborne = locomotion.AddState("Airborne", 1f, true);
            idle.AddTransition(takeOff).AddCondition(AnimatorConditionMode.If, 0, "ShouldMove").Duration(0.1f);
            // Turning in place needs ShouldMove false and CurrentAngleAbs above 45. An angle of 60
            // enters Idle Turn; 30 stays in Idle.
            idle.AddTransition(idleTurn).AddCondition(AnimatorConditionMode.IfNot, 0, "ShouldMove").AddCondition(AnimatorConditionMode.Greater, 45, "CurrentAngleAbs").Duration(0.1f);
            idleTurn.AddTransition(idle).ExitTime(0.9f).Duration(0.1f);
            takeOff.AddTransition(idle).AddCondition(AnimatorConditionMode.IfNot, 0, "ShouldMove").Duration(0.1f);
            takeOff.AddTransition(locomotionState).ExitTime(0.8f).Duration(0.1f);
            locomotionState.AddTransition(idle).AddCondition(AnimatorConditionMode.IfNot, 0, "ShouldMove").Duration(0.15f);
            locomotionState.AddTransition(plantTurn).AddCondition(AnimatorConditionMode.If, 0, "QuickTurn").Duration(0.1f);
            // A plant turn ends early on CancelTurn, or on its own at 0.9.
            plantTurn.AddTransition(locomotionState).AddCondition(AnimatorConditionMode.If, 0, "CancelTurn").Duration(0.1f);
            plantTurn.AddTransition(locomotionState).ExitTime(0.9f).Duration(0.1f);
            locomotion.AddAnyStateTransition(kick).AddCondition(AnimatorConditionMode.If, 0, "Kick").AddCondition(AnimatorConditionMode.If, 0, "Grounded").Duration(0.1f);
            kick.AddTransition(idle).AddCondition(AnimatorConditionMode.IfNot, 0, "Kick").Duration(0.1f);
            // Losing Grounded from any state goes to Airborne. Regaining it returns to Idle,
            // whatever state came before.
            locomotion.AddAnyStateTransition(airborne).AddCondition(AnimatorConditionMode.IfNot, 0, "Grounded").Duration(0.1f);
            airborne.AddTransition(idle).AddCondition(AnimatorConditionMode.If, 0, "Grounded").Duration(0.1f);

            AnimatorControllerLayer cover = c.AddLayer("Cover");
            cover.AddBehaviour<SmbUpdaterOfMgr>().SmbUpdaterID = "Cover";
            AnimatorState coverEmpty = cover.AddState("Empty");
            AnimatorState coverIdle = cover.AddState("Cover Idle", 2f, true);
            cover.AddState("Edge Peek", 1f, true, "EdgePeek");
            // The Cover int selects the layer: 1 enters Cover Idle and 0 returns to Empty.
            coverEmpty.AddTransition(coverIdle).AddCondition(AnimatorConditionMode.Equals, 1, "Cover").Duration(0.2f);
            coverIdle.AddTransition(coverEmpty).AddCondition(AnimatorConditionMode.Equals, 0, "Cover").Duration(0.2f);

            AnimatorControllerLayer weapon = c.AddLayer("Upper Body");
            weapon.AddBehaviour<SmbUpdaterOfMgr>().SmbUpdaterID = "Weapon";
            AnimatorState empty = weapon.AddState("Empty");
            AnimatorState pullOut = weapon.AddState("PullOutWeapon", 0.6f);
            pullOut.AddEvent(0.5f, "PullingOutHandOnWeapon01");
            AnimatorState idleWeapon = weapon.AddState("IdleWithWeapon", 2f, true);
            AnimatorState aiming = weapon.AddState("AimingWithWeapon", 2f, true);
            AnimatorState holster = weapon.AddState("HolsterWeapon", 0.6f);
            holster.AddEvent(0.5f, "HolsteringHandOffWeapon01");
            AnimatorState reload = weapon.AddState("ReloadWeapon", 2f);
            reload.speedParameter = "ReloadSpeed";
            reload.AddEvent(0.3f, "ReloadingHandOnClip01");
            reload.AddEvent(0.6f, "ReloadingClipToWeapon01");
            reload.AddEvent(0.9f, "ReloadingReloadDone01");
            weapon.AddState("ModifyingWeapon", 1f, true);
            // Weapon Pull equal to 1 draws the weapon. The draw leaves for IdleWithWeapon by exit
            // time alone.
            empty.AddTransition(pullOut).AddCondition(AnimatorConditionMode.Equals, 1, "Weapon Pull").Duration(0.1f);
            pullOut.AddTransition(idleWeapon).ExitTime(0.95f).Duration(0.1f);
            // Idle and aiming share the same exits. Weapon Pull 0 holsters, and either the Reload
            // or the SingleReload trigger enters the one ReloadWeapon state.
            foreach (AnimatorState s in new[] { idleWeapon, aiming })
            {
                s.AddTransition(holster).AddCondition(AnimatorConditionMode.Equals, 0, "Weapon Pull").Duration(0.1f);
                s.AddTransition(reload).AddCondition(AnimatorConditionMode.If, 0, "Reload").Duration(0.1f);
                s.AddTransition(reload).AddCondition(AnimatorConditionMode.If, 0, "SingleReload").Duration(0.1f);
            }
            idleWeapon.AddTransition(aiming).AddCondition(AnimatorConditionMode.If, 0, "Aim").Duration(0.1f);
            aiming.AddTransition(idleWeapon).AddCondition(AnimatorConditionMode.IfNot, 0, "Aim").Duration(0.1f);
            reload.AddTransition(idleWeapon).ExitTime(0.95f).Duration(0.1f);
            // Holstering returns to Empty at 0.95. Its hand-off event fires at 0.5, before that
            // exit.
            holster.AddTransition(empty).ExitTime(0.95f).Duration(0.1f);

            // Layers 3 to 6 each hold one looping pose state, with no transitions or updater.
            foreach (string name in new[] { "Right Arm", "Left Arm", "Right Hand", "Left Hand" })
                c.AddLayer(name).AddState(name + " Pose", 1f, true);

            AnimatorControllerLayer throwing = c.AddLayer("Throw");
            throwing.AddBehaviour<SmbUpdaterOfMgr>().SmbUpdaterID = "Throwable";
            AnimatorState throwEmpty = throwing.AddState("Empty");
            AnimatorState pull = throwing.AddState("PullThrowable", 0.6f);
            pull.AddEvent(0.5f, "OnHandOnThrowable");
            AnimatorState ready = throwing.AddState("ReadyIdle", 1f, true);
            AnimatorState toss = throwing.AddState("ThrowThrowable", 0.6f);
            toss.AddEvent(0.4f, "OnHandOffThrowable");
            // The Throw int drives the layer. 1 pulls the throwable and runs to ReadyIdle; from
            // there 2 throws, then exits to Empty at 0.95, and 3 returns to Empty without
            // throwing.
            throwEmpty.AddTransition(pull).AddCondition(AnimatorConditionMode.Equals, 1, "Throw").Duration(0.1f);
            pull.AddTransition(ready).ExitTime(0.95f).Duration(0.1f);
            ready.AddTransition(toss).AddCondition(AnimatorConditionMode.Equals, 2, "Throw").Duration(0.1f);
            ready.AddTransition(throwEmpty).AddCondition(AnimatorConditionMode.Equals, 3, "Throw").Duration(0.1f);
            toss.AddTransition(throwEmpty).ExitTime(0.95f).Duration(0.1f);
            // Layer 8, the last one, with a single looping pose.
            c.AddLayer("Throw Left Arm").AddState("Left Arm Throw Pose", 1f, true);
            return c;
        }

        static LocomotionProps Locomotion(string id)
        {
            LocomotionProps props = Props<LocomotionProps>(id);
            // Standing speeds are walk 1.5, run 3.5 and sprint 6.
            Fields.Set(props, "standProps", Height(0, Speed(1.5f), Speed(3.5f), Speed(6f)));
            // Crouching speeds are walk 1 and run 2. Sprint is passed as null, so the crouch set
            // has no sprint speed.
            Fields.Set(props, "crouchProps", Height(1, Speed(1f), Speed(2f), null));
            return props;
        }

        static LocomotionControlProps Height(int style, LocomotionSpeedProps walk, LocomotionSpeedProps run, LocomotionSpeedProps sprint)
        {
            LocomotionControlProps props = ScriptableObject.CreateInstance<LocomotionControlProps>();
            // Style 0 is written for the stand set and 1 for the crouch set.
            Fields.Set(props, "animatorLocomStyle", style);
            Fields.Set(props, "hasPlantTurnAnimation", true);
            Fields.Set(props, "walk", walk);
            Fields.Set(props, "run", run);
            Fields.Set(props, "sprint", sprint);
            return props;
        }

        internal static LocomotionSpeedProps Speed(float fullSpeed)
        {
            LocomotionSpeedProps props = ScriptableObject.CreateInstance<LocomotionSpeedProps>();
            // The same value goes to the physics speed and to the nav agent speed, so both movers
            // run at one rate. Speed(3.5f) sets both to 3.5.
            Fields.Set(props.Physics, "fullSpeed", fullSpeed);
            Fields.Set(props.NavAgent, "navAgentSpeed", fullSpeed);
            return props;
        }

        static ThirdPersonCamProps CamProps(string id, float fov)
        {
            // Only the field of view differs between callers. The three offsets share x 0.5 and
            // grow from -1.8 to -3 behind the character.
            ThirdPersonCamProps props = Props<ThirdPersonCamProps>(id);
            Fields.Set(props, "thirdPersonOffsetUp", new Vector3(0.5f, 1.5f, -1.8f));
            Fields.Set(props, "thirdPersonOffsetMid", new Vector3(0.5f, 1.6f, -2.5f));
            Fields.Set(props, "thirdPersonOffsetDown", new Vector3(0.5f, 1.8f, -3f));
            Fields.Set(props, "positionDampTime", 0.05f);
            Fields.Set(props, "rotationDampTime", 0.05f);
            Fields.Set(props, "fieldOfViewDampTime", 0.2f);
            Fields.Set(props, "fieldOfViewDampTimeDown", 0.2f);
            Fields.Set(props, "fieldOfView", fov);
            return props;
        }

        /// <summary>
        /// Fields.Set returns its target, so the expression yields the new AnimLayerProps with its
        /// iD set.
        /// </summary>
        internal static AnimLayerProps LayerProps(string id) => Fields.Set(new AnimLayerProps(), "iD", id);

        internal static T Props<T>(string id) where T : ScriptableObject
        {
            T props = ScriptableObject.CreateInstance<T>();
            props.name = id;
            // LocomotionProps stores its key in a field named id, while every other props type
            // here uses iD. The name is also written to the asset's name.
            Fields.Set(props, typeof(T) == typeof(LocomotionProps) ? "id" : "iD", id);
            return props;
        }

        internal static void Limb(GameObject go, LimbIKManager.LimbBodyBone bone, string weaponId)
        {
            LimbIKManager limb = go.AddComponent<LimbIKManager>();
            Fields.Set(limb, "limbBodyBone", bone);
            // Each limb gets a Default profile, plus one for its weapon hand and one for
            // throwables.
            Fields.Set(limb, "defProps", Props<LimbIKProps>("Default"));
            Fields.Set(limb, "PredefinedLimbIKProps", new List<LimbIKProps> { Props<LimbIKProps>(weaponId), Props<LimbIKProps>("Throwable") });
        }

        /// <summary>What every humanoid has: the bones the Animator maps, the Animator with the controller, the body and its capsule.</summary>
        internal static void Body(GameObject go)
        {
            Child("Head", go.transform, new Vector3(0, 1.65f, 0));
            Child("LeftHand", go.transform, new Vector3(-0.4f, 1f, 0.1f));
            Child("RightHand", go.transform, new Vector3(0.4f, 1f, 0.1f));
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = Controller();
            animator.MapBone(HumanBodyBones.Head, "Head");
            animator.MapBone(HumanBodyBones.LeftHand, "LeftHand");
            animator.MapBone(HumanBodyBones.RightHand, "RightHand");
            // Mass 60.
            go.AddComponent<Rigidbody>().mass = 60f;
            CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
            capsule.center = new Vector3(0, 0.9f, 0);
            capsule.height = 1.8f;
            capsule.radius = 0.3f;
        }

        static AudioSource Sound(string name)
        {
            AudioSource source = Child(name, holder.transform).AddComponent<AudioSource>();
            source.clip = Boot.Clip(name);
            return source;
        }
    }
}
