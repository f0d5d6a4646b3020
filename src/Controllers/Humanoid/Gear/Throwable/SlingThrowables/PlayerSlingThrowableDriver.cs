/*
 * Drives a sling throwable for the player from input and the third-person camera. Awake creates a
 * throw camera controller and two marker objects parented far ahead of the camera, which the
 * locomotion turn and look IK follow, and it listens for Fire1 to send the throw command. While
 * the throwable is pulling or ready, ManageThrowPath maps the camera's vertical angle to a throw
 * distance and arc and draws it with the LineRenderer. At hand-off it launches the clone along
 * that arc. Pulling out overrides the camera and hides the weapon; hand-off removes one item from
 * inventory and updates the HUD count.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Player;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.SlingThrowables
{
    public class PlayerSlingThrowableDriver : SlingThrowableDriver
    {
        protected UserInput userInput { get; private set; }
        protected CameraManager camMan { get; private set; }
        protected CamSystemController tpCamController { get; private set; }
        protected ItemMenuTab ItemTab { get; private set; }

        public PlayerThrowableManager PlThrowMan { get; private set; }
        protected LineRenderer lineRenderer { get; private set; }

        public Vector3 throwToPos { get; protected set; }
        Transform turnedLocomotionTurnTo;
        Transform lookIKLookAtTransform;

        protected override void Awake()
        {
            base.Awake();
            lineRenderer = GetComponent<LineRenderer>();
            PlThrowMan = AgentTransform.GetComponent<PlayerThrowableManager>();

            camMan = AgentTransform.GetComponent<CameraManager>();
            userInput = AgentTransform.GetComponent<UserInput>();

            if (camMan && camMan.ThirdPersonCam)
            {
                tpCamController = camMan.CreateController(CameraMode.THIRDPERSON, _SlingThrowable.PlayerTPCamPropsID);

                // Used only as a template: both markers are instantiated from it, and it is
                // destroyed at the end of this block.
                GameObject turnedTptransform = new GameObject();
                if (locomController != null)
                {
                    locomController.CanCrouch = false;

                    // Parented to the camera 5000 units ahead, the marker moves with the camera,
                    // so the body turns toward wherever the view points.
                    turnedLocomotionTurnTo = Instantiate(turnedTptransform,
                        camMan.ThirdPersonCam.transform.TransformPoint(Vector3.forward * 5000f),
                        camMan.ThirdPersonCam.transform.rotation,
                        camMan.ThirdPersonCam.transform).transform;
                    locomController.TurnToTransform = turnedLocomotionTurnTo;
                }
                // The throw path aims at this transform too, so it is made with or without look IK.
                lookIKLookAtTransform = Instantiate(turnedTptransform,
                    camMan.ThirdPersonCam.transform.TransformPoint(Vector3.forward * 5000f),
                    camMan.ThirdPersonCam.transform.rotation,
                    camMan.ThirdPersonCam.transform).transform;
                if (lookIKController != null)
                {
                    lookIKController.lookAtTransform = lookIKLookAtTransform;
                }
                Destroy(turnedTptransform);
            }

            if (weaponController != null)
            {
                weaponController.CanSwitchSide = false;
            }

            PlayerMenuNHudManager menuNHudMan;
            if (menuNHudMan = AgentTransform.GetComponent<PlayerMenuNHudManager>())
            {
                ItemTab = menuNHudMan.ItemTab;
            }
            // Every Fire1 press calls PlayerThrowSlingThrowable; OnDestroy removes this listener
            // again.
            if (userInput)
                userInput.ListenButton(DefinedControls.Fire1, PlayerThrowSlingThrowable, ButtonListenType.Down);
        }
        protected override void LateAwake()
        {
            base.LateAwake();
            SetAllThrowableHud();
        }
        /// <summary>
        /// Needs both the HUD and the item tab of the manager; without either, nothing is shown.
        /// </summary>
        public void SetAllThrowableHud()
        {
            if (PlThrowMan.InGameHud && PlThrowMan.ItemTab)
            {
                PlThrowMan.InGameHud.EnableThrowablePanel();
                PlThrowMan.InGameHud.SetThrowableCount(PlThrowMan.ItemTab.GetItemCount(_SlingThrowable.GearID));
                PlThrowMan.InGameHud.SetThrowableImage(_SlingThrowable.HudSprite);
                PlThrowMan.InGameHud.SetThrowableNameText(_SlingThrowable.ThrowableNameHud);
            }
        }

        public override void OnOwnerUpdate()
        {
            base.OnOwnerUpdate();
            if (_SlingThrowable.IsPulling || _SlingThrowable.IsReadyToThrow)
                ManageThrowPath();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The markers are children of the camera, not of this object, so they have to be
            // destroyed here explicitly.
            if (turnedLocomotionTurnTo)
                Destroy(turnedLocomotionTurnTo.gameObject);
            if (lookIKLookAtTransform)
                Destroy(lookIKLookAtTransform.gameObject);

            if (userInput)
                userInput.CancelListenButton(DefinedControls.Fire1, PlayerThrowSlingThrowable, ButtonListenType.Down);
        }
        /// <summary>
        /// Acts as a toggle. When nothing is pulled out, it sends a pull-out command if that is
        /// allowed and returns true. When a throwable is already pulled out and ready, it cancels
        /// the throw and clears pullout. Every other case returns false.
        /// </summary>
        public virtual bool PlayerPullThrowable()
        {
            if (!PlThrowMan.pullout)
            {
                if (PlThrowMan && PlThrowMan.controller.CanPull && PlThrowMan.CanGearNDriverProcessCommand(new GearCommandPullOutThrowable()))
                {
                    PlThrowMan.SendCommandToCurrentActiveGearNDriver(new GearCommandPullOutThrowable());

                    PlThrowMan.pullout = true;
                    return true;
                }
                else
                    return false;
            }
            else
            {
                if (_SlingThrowable.IsReadyToThrow)
                {
                    _SlingThrowable.CancelThrow();
                    PlThrowMan.pullout = false;
                    return false;
                }
                return false;
            }
        }
        protected virtual void PlayerThrowSlingThrowable()
        {

            if (PlThrowMan)
            {
                // pullout is cleared whether or not the command takes effect, so the next
                // PlayerPullThrowable call starts a new pull.
                PlThrowMan.SendCommandToCurrentActiveGearNDriver(new GearCommandThrowSlingThrowable());
                PlThrowMan.pullout = false;
            }
        }
        public override bool CanProcessCommand(GearCommandPullOutThrowable command)
        {
            // Adds the manager's CanPull flag to the base checks.
            return PlThrowMan.controller.CanPull && base.CanProcessCommand(command);
        }
        public override void ProcessCommand(GearCommandPullOutThrowable command)
        {
            base.ProcessCommand(command);

            if (camMan)
                camMan.OverrideController(SlingThrowableDriver.overrideID, GameManager.throwOverridePriority, tpCamController);

            // Run immediately, so the animator distance and the path are set in the same frame as
            // the pull-out.
            ManageThrowPath();
            PlThrowMan.gearSwtich.Active(false);//hide current weapon
            MainUI.UiSound(PlThrowMan.pulloutSound);
        }
        public override void ProcessCommand(GearCommandThrowSlingThrowable command)
        {
            base.ProcessCommand(command);
            PlThrowMan.gearSwtich.DisActive();
            lineRenderer.enabled = false;
            MainUI.UiSound(PlThrowMan.throwSound);
        }
        protected override void RemoveOverriders()
        {
            base.RemoveOverriders();
            if (camMan)
                camMan.ReleaseController(SlingThrowableDriver.overrideID);
        }
        public override void OnHandOnThrowable()
        {
            base.OnHandOnThrowable();
            if (_SlingThrowable.ShowPlayerThrowPath && lineRenderer)
            {
                lineRenderer.enabled = true;
                // Cleared so that an old path is not drawn until ManageThrowPath fills the line
                // again.
                lineRenderer.positionCount = 0;
            }
        }
        void ManageThrowPath(SlingThrowable clone = null)
        {
            if (tpCamController != null && tpCamController.ThirdPersonCamera != null)
            {
                // Maps the camera's vertical rotation onto 0..1 between the limits' y and x; with
                // x 60, y -30 and a vertical rotation of -15, the factor is (15 + 30) / 90 = 0.5.
                // The animator gets this value as it is, while Mathf.Lerp below clamps it to 0..1.
                float distFac = (-tpCamController.ThirdPersonCamera.VerticalRotation - tpCamController.ThirdPersonCamera.GetVerticalLimitsMaxMin().y) /
    (tpCamController.ThirdPersonCamera.GetVerticalLimitsMaxMin().x - tpCamController.ThirdPersonCamera.GetVerticalLimitsMaxMin().y);
                if (AgentAnimator)
                    AgentAnimator.SetFloat("Throw Distance", distFac);
                // Direction from this object to the look marker, which sits far ahead of the
                // camera.
                Vector3 horDir = (-transform.position + lookIKLookAtTransform.position).normalized;
                // With ThrowDistance (5, 25) and a factor of 0.5, the target lies 15 units from
                // the agent; the vertical angle is interpolated the same way.
                float dist = Mathf.Lerp(_SlingThrowable.ThrowDistance.x, _SlingThrowable.ThrowDistance.y, distFac);
                throwToPos = AgentTransform.position + horDir * dist;

                var path = GetThrowPath(transform, transform.position, throwToPos, _SlingThrowable.ThrowSpeed,
                    Mathf.Lerp(_SlingThrowable.ThrowVerticalAngle.x,
                      _SlingThrowable.ThrowVerticalAngle.y, distFac), _SlingThrowable.LineRendererResolution, _SlingThrowable.ThrowableEnableLayerMask);

                if (lineRenderer && lineRenderer.enabled)
                {
                    lineRenderer.positionCount = path.Count;
                    for (int i = 0; i < lineRenderer.positionCount; i++)
                    {
                        lineRenderer.SetPosition(i, path[i]);
                    }
                }

                // Only the hand-off call passes a clone; the per-frame calls just refresh the
                // target and the line.
                if (path != null && clone)
                    clone.StartCoroutine(MoveProjectileAtPath(clone.transform, path, _SlingThrowable.ThrowSpeed, _SlingThrowable.ThrowableEnableLayerMask));
            }
        }

        public override void OnHandOffThrowable()
        {
            // The clone is launched along a path computed now, so it follows the aim at the moment
            // of release.
            var clone = GetThrowReadyClone();
            if (clone)
            {
                ManageThrowPath(clone);
            }
            base.OnHandOffThrowable();
            // The inventory keys this gear as its GearID followed by -1; one item is removed from
            // both the gear list and the item matrix.
            PlThrowMan.RemoveGear(_SlingThrowable.GearID.ToString() + "-1");
            PlThrowMan.ItemTab._ItemMatrix.DestroyItem(_SlingThrowable.GearID, 1);
            int currentCount;
            // If the key is gone, TryGetValue leaves currentCount at 0, so the HUD shows zero.
            PlThrowMan.gearCounts.TryGetValue(_SlingThrowable.GearID.ToString() + "-1", out currentCount);
            if (PlThrowMan.InGameHud && PlThrowMan.ItemTab)
            {
                PlThrowMan.InGameHud.SetThrowableCount(currentCount);
            }
        }

        public override void OnCancelThrow()
        {
            base.OnCancelThrow();
            if (lineRenderer)
            {
                lineRenderer.enabled = false;
            }
            PlThrowMan.gearSwtich.DisActive();
            // Cancelling hides this driver's whole object.
            gameObject.SetActive(false);
        }
    }
}
