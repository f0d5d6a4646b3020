/*
 * Drives a spawned player with simulated keys, axes and engine time, then checks its physics,
 * animator parameters, collider and cameras. Each test takes a fresh player from TestGame.Player,
 * passing true for the rifle, cover, sight and night-vision cases. An axis or key set through
 * Input keeps its value until it is set again, while Engine.Frame, Frames and Seconds advance the
 * simulation. TestGame.NoErrors is checked after each phase. Fields.Set and Fields.Get reach
 * private serialized fields so tunable values can be pinned before a check.
 */
using System.Linq;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LimbIK;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using Assets.IntenseTPS.Scripts.Controls;
using Run;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// Makes a static obstacle: a BoxCollider with no Rigidbody, placed by its centre, so a
        /// wall of height 2 needs a centre at y 1 to stand on the ground.
        /// </summary>
        static void Box(string name, Vector3 position, Vector3 size)
        {
            GameObject box = new GameObject(name, typeof(BoxCollider));
            box.GetComponent<BoxCollider>().size = size;
            box.transform.position = position;
        }

        /// <summary>
        /// Horizontal speed only: y is dropped so jumping or falling does not count, e.g. a
        /// velocity of (3, 1, 4) gives 5.
        /// </summary>
        static float Speed(Transform player)
        {
            Vector3 v = player.GetComponent<Rigidbody>().velocity;
            return new Vector2(v.x, v.z).magnitude;
        }

        /// <summary>
        /// Holds the key for exactly one frame so it registers as a single press, then waits a
        /// second so camera and animation transitions finish before anything is asserted.
        /// </summary>
        static void Press(string key)
        {
            Input.SetKey(key, true);
            Engine.Frame();
            Input.SetKey(key, false);
            Engine.Seconds(1);
        }


        /// <summary>
        /// Rows give the held modifier (empty for none), the expected ground speed and the
        /// animator's LocomotionStyle; only crouch uses style 1.
        /// </summary>
        [Theory]
        [InlineData("", 1.5f, 0)]
        [InlineData("WalkRun", 3.5f, 0)]
        [InlineData("Sprint", 6f, 0)]
        [InlineData("Crouch", 1f, 1)]
        public void HoldingVerticalMovesThePlayerForwardAtTheChosenPace(string control, float speed, int locomotionStyle)
        {
            Transform player = TestGame.Player();
            // each pace's take-off and plant-turn curves give their own cycle offset: walk .1 and .15, run .2 and .25, sprint .3 and .35
            LocomotionProps props = player.GetComponent<LocomotionManager>().controller.SerializedProps;
            foreach (LocomotionControlProps height in new[] { props.StandProps, props.CrouchProps })
                foreach (var (pace, offset) in new[] { (height.Walk, 0.1f), (height.Run, 0.2f), (height.Sprint, 0.3f) })
                    if (pace != null)
                    {
                        // Constant curves, so the offset read back does not depend on where the
                        // curve is sampled.
                        Fields.Set(pace.Animations, "takeOffLocomOffset", AnimationCurve.Linear(0, offset, 1, offset));
                        Fields.Set(pace.Animations, "plantTurnToLocomOffSet", AnimationCurve.Linear(0, offset + 0.05f, 1, offset + 0.05f));
                    }
            // Crouching and plain walking both expect the walk offset 0.1, so a crouched player is
            // expected to move at its crouch Walk pace.
            float paceOffset = control == "WalkRun" ? 0.2f : control == "Sprint" ? 0.3f : 0.1f;
            // A null key leaves every modifier released, which is the plain walk row.
            string key = control == "WalkRun" ? DefinedControls.WalkRun : control == "Sprint" ? DefinedControls.Sprint : control == "Crouch" ? DefinedControls.Crouch : null;
            if (key != null) Input.SetKey(key, true);
            Input.SetAxis(DefinedControls.Vertical, 1);
            Engine.Seconds(2);

            TestGame.NoErrors();
            // After two seconds the player must be past one second's worth of its target speed,
            // e.g. beyond z 3.5 when running.
            Assert.True(player.position.z > speed, "position " + player.position);
            // Allows 15% under and 10% over the pace, e.g. sprint must read between 5.1 and 6.6.
            Assert.InRange(Speed(player), speed * 0.85f, speed * 1.1f);
            Animator animator = player.GetComponent<Animator>();
            Assert.Equal(locomotionStyle, animator.GetInteger("LocomotionStyle"));
            Assert.Equal(paceOffset, animator.GetFloat("LocomotionCycleOffset"), 3);

            // Reversing the axis makes the player turn back, which is when the plant-turn offset
            // is expected to apply.
            Input.SetAxis(DefinedControls.Vertical, -1);
            Engine.Seconds(1.5f);
            TestGame.NoErrors();
            // The reading is compared modulo 0.5, e.g. 0.75 would count as 0.25, the run's
            // plant-turn value.
            Assert.Equal(paceOffset + 0.05f, Mathf.Repeat(animator.GetFloat("LocomotionCycleOffset"), 0.5f), 3);
        }

        [Fact]
        public void JumpLiftsAMovingPlayerAndCostsEnergy()
        {
            Transform player = TestGame.Player();
            GroundedManager grounded = player.GetComponent<GroundedManager>();
            // The player is moving for half a second first, so the jump starts from running rather
            // than standing.
            Input.SetAxis(DefinedControls.Vertical, 1);
            Engine.Seconds(0.5f);
            float energy = grounded.curEnergy;
            Transform camera = PlayerSlot.Instance.tpsCamera.transform;
            Input.SetKey(DefinedControls.Jump, true);
            Engine.Frame();
            // Measured one frame after the jump press, when the camera should be shaken away from
            // its resting rotation.
            float shaken = Quaternion.Angle(camera.rotation, Quaternion.identity);
            Engine.Seconds(0.2f);

            TestGame.NoErrors();
            Assert.True(player.position.y > 0.3f, "position " + player.position);
            // Energy must have dropped by at least jumpEnergy less one unit of slack, e.g. from
            // 100 with jumpEnergy 20 it must end below 81.
            Assert.True(grounded.curEnergy < energy - grounded.jumpEnergy + 1f, "energy " + grounded.curEnergy);
            Assert.True(shaken > 0.1f, "shake " + shaken);
            // After 0.2 seconds more the shake has settled and the camera is back at its resting
            // rotation to two decimals.
            Assert.Equal(0, Quaternion.Angle(camera.rotation, Quaternion.identity), 2);
        }

        [Fact]
        public void KickPushesABodyInFrontAndEndsSoThePlayerMovesAgain()
        {
            Transform player = TestGame.Player();
            // A loose body with physics, one metre ahead of the player and resting at half height.
            GameObject crate = new GameObject("Crate", typeof(BoxCollider), typeof(Rigidbody));
            crate.transform.position = new Vector3(0, 0.5f, 1f);
            // A few frames let the crate settle before the kick starts.
            Engine.Frames(5);
            // With no weapon out, a one-frame tap of Fire1 is what starts the kick.
            Input.SetKey(DefinedControls.Fire1, true);
            Engine.Frame();
            Input.SetKey(DefinedControls.Fire1, false);
            Engine.Seconds(0.6f);
            Assert.True(crate.GetComponent<Rigidbody>().velocity.z > 0.1f, "crate " + crate.GetComponent<Rigidbody>().velocity);

            Engine.Seconds(1);
            // By 1.6 seconds after the tap the Kick flag is cleared, which is what lets locomotion
            // resume below.
            Assert.False(player.GetComponent<Animator>().GetBool("Kick"));
            Input.SetAxis(DefinedControls.Vertical, 1);
            Engine.Seconds(1);
            TestGame.NoErrors();
            Assert.True(Speed(player) > 1f, "speed " + Speed(player));
        }

        [Fact]
        public void SprintWithoutEnergyKeepsThePlayerRunning()
        {
            Transform player = TestGame.Player();
            // Five units of energy are too few to sprint, so holding Sprint should fall back to
            // the WalkRun pace of 3.5.
            player.GetComponent<GroundedManager>().curEnergy = 5;
            Input.SetKey(DefinedControls.Sprint, true);
            Input.SetKey(DefinedControls.WalkRun, true);
            Input.SetAxis(DefinedControls.Vertical, 1);
            Engine.Seconds(2);

            TestGame.NoErrors();
            Assert.InRange(Speed(player), 3.5f * 0.85f, 3.5f * 1.1f);
            // The object spawned when sprinting runs out is expected as a child of the player.
            Assert.NotNull(player.Find("SprintOver(Clone)"));
        }

        [Fact]
        public void TheCameraFollowsThePlayerAndTurnsWithTheMouseWithinItsLimits()
        {
            Transform player = TestGame.Player();
            var camera = PlayerSlot.Instance.tpsCamera;
            // Divides out the camera's multiplier and the global sensitivity so one frame of input
            // turns the view by 90 degrees, e.g. a multiplier of 2 and sensitivity 1.5 give an
            // input of 30.
            Input.SetAxis(DefinedControls.MouseX, 90f / (camera.sensitivityMultiplier.x * GameManager.mouseSensitivity));
            Engine.Frame();
            Input.SetAxis(DefinedControls.MouseX, 0);
            // Forward input is relative to moveRefer, so after the 90-degree turn the player walks
            // along +x with z near zero.
            Input.SetAxis(DefinedControls.Vertical, 1);
            Engine.Seconds(1);

            TestGame.NoErrors();
            Assert.Equal(90f, PlayerSlot.Instance.moveRefer.eulerAngles.y, 1);
            Assert.True(player.position.x > 0.8f && Mathf.Abs(player.position.z) < 0.2f, "position " + player.position);
            Assert.True(Vector3.Distance(camera.transform.position, player.position) < 4f, "camera " + camera.transform.position);
            Assert.Equal(90f, camera.transform.eulerAngles.y, 1);

            // A large MouseY held for a second pushes the pitch until it clamps at the camera's
            // vertical limit.
            Input.SetAxis(DefinedControls.MouseY, 100f);
            Engine.Seconds(1);
            // The clamped pitch equals the negated x of the limits pair.
            Assert.Equal(-camera.GetVerticalLimitsMaxMin().x, camera.VerticalRotation, 3);

            // a first-person camera, enabled, looks along its start rotations (yaw 120, pitch 10)
            GameObject go = new GameObject("FirstPerson");
            // Unity defers Awake and OnEnable of components added to an inactive object, so
            // defaultProps is in place before the camera first runs.
            go.SetActive(false);
            go.AddComponent<Camera>();
            FirstPersonCamera fps = go.AddComponent<FirstPersonCamera>();
            Fields.Set(fps, "defaultProps", ScriptableObject.CreateInstance<FirstPersonCamProps>());
            go.SetActive(true);
            // The start rotations go on the last props layer before EnableCamera applies them.
            fps.CamControllerLayers.LastValue.StartRotationsHV = new Vector2(120, 10);
            fps.EnableCamera();
            Engine.Frame();
            Assert.Equal(120f, fps.transform.eulerAngles.y, 1);
            Assert.Equal(10f, fps.transform.eulerAngles.x, 1);
        }

        /// <summary>Turns the camera by the angle in a frame, waits half a second and tells, frame by frame for six
        /// frames, whether the player turns along the cover (T) or not (f).</summary>
        static string TurnCamera(CoverManager cover, float angle)
        {
            var camera = PlayerSlot.Instance.tpsCamera;
            // Same scaling as the mouse-turn test, so one frame turns the view by exactly the
            // given angle.
            Input.SetAxis(DefinedControls.MouseX, angle / (camera.sensitivityMultiplier.x * GameManager.mouseSensitivity));
            Engine.Frame();
            Input.SetAxis(DefinedControls.MouseX, 0);
            // Half a second lets the cover input settle before sampling.
            Engine.Seconds(0.5f);
            string turns = "";
            // Six samples show a steady state rather than a one-frame flicker.
            for (int i = 0; i < 6; i++)
            {
                Engine.Frame();
                turns += cover.LocomController.OverrideTurnToDir ? "T" : "f";
            }
            return turns;
        }

        [Fact]
        public void WalkingUpToAWallWithARifleOutTakesCoverAndWalkingAwayLeavesIt()
        {
            Transform player = TestGame.Player(true);
            // A wall 3 m ahead, 4 m wide, 2 m tall and 0.5 m thick, standing on the ground.
            Box("Wall", new Vector3(0, 1, 3), new Vector3(4, 2, 0.5f));
            CoverManager cover = player.GetComponent<CoverManager>();
            Input.SetAxis(DefinedControls.Vertical, 1);
            // Two and a half seconds of forward input bring the player to the wall and into cover.
            Engine.Seconds(2.5f);
            TestGame.NoErrors();
            Assert.True(cover.IsCoverActive);
            Assert.Equal(1, player.GetComponent<Animator>().GetInteger("Cover"));
            // The cover capsule height of 1.2 replaces the standing 1.8 checked after leaving.
            Assert.Equal(1.2f, player.GetComponent<CapsuleCollider>().height, 2);

            // with the camera on the right, the player turns along the wall while the camera looks within the right
            // side's angles (-25..15 from the wall's normal, about -10 here), and not once it has turned past them
            // (about 45), nor when it comes back to the left side's (about 19)
            Input.SetAxis(DefinedControls.Vertical, 0);
            Assert.Equal("TTTTTT", TurnCamera(cover, 0));
            // The turns add up: after +60 and -28 the camera sits 32 degrees right of its start,
            // so -32 brings it back to where the first call saw TTTTTT.
            Assert.Equal("ffffff", TurnCamera(cover, 60));
            Assert.Equal("ffffff", TurnCamera(cover, -28));
            Assert.Equal("TTTTTT", TurnCamera(cover, -32));
            // the turn holds inside the right side's angles when the left side's (mirrored) would have been left
            InputCoverModderProps props = Fields.Get<InputCoverModderProps>(player.GetComponent<CoverManagerInputModder>(), "coverModderProps");
            Fields.Set(props, "startOverriddenTurnAtAngle", new Vector2(-30, 0));
            Fields.Set(props, "exitOverriddenTurnToTolerance", new Vector2(-5, 5));
            Assert.Equal("TTTTTT", TurnCamera(cover, 0));

            // Walking backwards for as long as the approach took leaves cover and restores the
            // standing capsule.
            Input.SetAxis(DefinedControls.Vertical, -1);
            Engine.Seconds(2.5f);
            TestGame.NoErrors();
            Assert.False(cover.IsCoverActive);
            Assert.Equal(0, player.GetComponent<Animator>().GetInteger("Cover"));
            Assert.Equal(1.8f, player.GetComponent<CapsuleCollider>().height, 2);
        }

        [Fact]
        public void ALowerPriorityOverrideYieldsToTheWinnerAndTheDefaultComesBackWhenAllAreReleased()
        {
            Transform player = TestGame.Player();
            CapsuleColliderManager manager = player.GetComponent<CapsuleColliderManager>();
            CapsuleCollider capsule = player.GetComponent<CapsuleCollider>();
            var strong = new CapsuleColliderController(new CapsuleColliderProps { heightTarget = 1.2f });
            var weak = new CapsuleColliderController(new CapsuleColliderProps { heightTarget = 1.5f });

            // Lower priority numbers win: strong at 1 beats weak at 5, whichever was added first.
            manager.OverrideController("strong", 1, strong);
            manager.OverrideController("weak", 5, weak);
            Engine.Seconds(1);
            Assert.Same(strong, manager.controller);
            Assert.Equal(1.2f, capsule.height, 2);

            // Releasing the winner hands control to the next override still held rather than to
            // the default.
            manager.ReleaseController("strong");
            Engine.Seconds(1);
            Assert.Same(weak, manager.controller);
            Assert.Equal(1.5f, capsule.height, 2);

            manager.ReleaseController("weak");
            Engine.Seconds(1);
            // With every key released the default controller's 1.8 height comes back.
            Assert.Equal(1.8f, capsule.height, 2);
            Assert.False(manager.IsOverridenWithKey("weak"));

            // a controller the manager makes starts from the default's targets without sharing them
            CapsuleColliderController made = manager.CreateController();
            // Only the made controller's target is changed, so the default must still give 1.8
            // once it is released.
            made.HeightTarget = 1.2f;
            manager.OverrideController("made", 1, made);
            Engine.Seconds(1);
            Assert.Equal(1.2f, capsule.height, 2);
            manager.ReleaseController("made");
            Engine.Seconds(1);
            Assert.Equal(1.8f, capsule.height, 2);

            // an ID that names no props gives the default props
            var layers = player.GetComponent<AnimatorLayerWeightManager>();
            layers.OverrideController("unknown", 1, layers.CreateController("NoSuchProps"));
            LimbIKManager limb = player.GetComponent<LimbIKManager>();
            LimbIKController ik = limb.CreateController("NoSuchProps");
            // Full position weight makes the fallback-props IK controller actually act during the
            // half second it holds.
            ik.PosTargetWeight = 1;
            limb.OverrideController("unknown", 1, ik);
            Engine.Seconds(0.5f);
            layers.ReleaseController("unknown");
            limb.ReleaseController("unknown");
            Engine.Seconds(0.5f);
            // The fallback cases pass only if overriding and releasing them logs no error.
            TestGame.NoErrors();
        }

        [Fact]
        public void TheSightKeyLooksThroughTheRifleScopeAndPressedAgainBringsTheThirdPersonViewBack()
        {
            Transform player = TestGame.Player(true);
            var camera = PlayerSlot.Instance.tpsCamera;
            Press(DefinedControls.Sight);
            TestGame.NoErrors();
            // The first press switches the camera to first person at the follow point with the
            // scope's 22-degree field of view.
            Assert.True(camera.fps);
            Assert.True(Vector3.Distance(camera.transform.position, camera.FpsFollowTransform.position) < 0.01f, "camera " + camera.transform.position);
            Assert.Equal(22f, camera.Cam.fieldOfView, 0);

            Press(DefinedControls.Sight);
            TestGame.NoErrors();
            // The second press leaves first person, clears Aim, pulls the camera more than 2 m
            // back and restores the 60-degree view.
            Assert.False(camera.fps);
            Assert.False(player.GetComponent<Animator>().GetBool("Aim"));
            Assert.True(Vector3.Distance(camera.transform.position, player.position) > 2f, "camera " + camera.transform.position);
            Assert.Equal(60f, camera.Cam.fieldOfView, 0);
        }

        [Fact]
        public void TheNightVisionKeyTurnsTheGogglesAndTheCameraEffectOnAndOff()
        {
            Transform player = TestGame.Player(true);
            // The goggles are found anywhere under the player, then must be the same object the
            // weapon manager holds.
            NVG goggles = player.GetComponentInChildren<NVG>();
            var effect = PlayerSlot.Instance.tpsCamera.Cam.GetComponent<DeferredNightVisionEffect>();
            Press(DefinedControls.NightVision);
            TestGame.NoErrors();
            Assert.Same(goggles, player.GetComponent<PlayerWeaponManager>().NVG);
            // One press turns on both the camera's night-vision effect and the goggles' nvgOn
            // animation, and a second press turns both off.
            Assert.True(effect.enabled);
            Assert.True(goggles.GetComponent<Animator>().GetBool("nvgOn"));

            Press(DefinedControls.NightVision);
            TestGame.NoErrors();
            Assert.False(effect.enabled);
            Assert.False(goggles.GetComponent<Animator>().GetBool("nvgOn"));
        }
    }
}
