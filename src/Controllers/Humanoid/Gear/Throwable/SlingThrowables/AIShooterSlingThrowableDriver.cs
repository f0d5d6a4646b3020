/*
 * Drives a sling throwable for an AI shooter from one combined command. ProcessCommand for
 * GearCommandAIPullOutAndThrowSlingThrowable sends a pull-out command through ThrowMan and stores
 * the throw info. OnOwnerUpdate then keeps the body and look IK turned toward the target, and
 * sends the throw once the throwable has waited long enough in its ready idle state. Animator
 * state callbacks record when ready idle began and mark the command finished when the empty state
 * is reached. At hand-off, the clone follows the stored path.
 */
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.AI;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.SlingThrowables
{
    public class AIShooterSlingThrowableDriver : SlingThrowableDriver, IGearCommandHandler<GearCommandAIPullOutAndThrowSlingThrowable>
    {
        /// <summary>
        /// False from a pull-out or throw command until the animator enters the empty state; it
        /// starts true so a fresh driver reports no pending work.
        /// </summary>
        protected bool _lastCommandFinished = true;

        public override bool LastCommandFinished()
        {
            return _lastCommandFinished;
        }
        bool _isAIStartedPulling;
        float _readyIdleEnterTime;
        AIMemInfoSlingThrowableThrowPosition _throwInfo;

        public override void OnOwnerUpdate()
        {
            base.OnOwnerUpdate();
            if (_isAIStartedPulling)
            {
                if (_throwInfo != null)
                {
                    if (locomController != null)
                        locomController.TurnToPosition = _throwInfo.ThrowToPosition;
                    if (lookIKController != null)
                        lookIKController.lookAtPosition = _throwInfo.ThrowToPosition;
                }
                // Example: with AiWaitsToAimTime 0.5 and ready idle entered at 10.0 s, the throw
                // is sent on the first update after 10.5 s in which the manager accepts it; until
                // then the check repeats every frame.
                if (_isAIStartedPulling && _SlingThrowable.IsReadyToThrow && Time.time - _readyIdleEnterTime > _SlingThrowable.AiWaitsToAimTime
                    && ThrowMan.CanGearNDriverProcessCommand(new GearCommandThrowSlingThrowable())
                    )
                {
                    ThrowMan.SendCommandToCurrentActiveGearNDriver(new GearCommandThrowSlingThrowable());
                    _isAIStartedPulling = false;
                }
            }
        }
        public override void ProcessCommand(GearCommandPullOutThrowable command)
        {
            base.ProcessCommand(command);
            _lastCommandFinished = false;
        }
        public override void ProcessCommand(GearCommandThrowSlingThrowable command)
        {
            base.ProcessCommand(command);
            _lastCommandFinished = false;

        }
        public bool CanProcessCommand(GearCommandAIPullOutAndThrowSlingThrowable command)
        {
            return ThrowMan.CanGearNDriverProcessCommand(new GearCommandPullOutThrowable());
        }
        public void ProcessCommand(GearCommandAIPullOutAndThrowSlingThrowable command)
        {
            ThrowMan.SendCommandToCurrentActiveGearNDriver(new GearCommandPullOutThrowable());
            // OnOwnerUpdate reads ThrowToPosition from this info and OnHandOffThrowable reads its
            // Path.
            _throwInfo = command.Info;
            _isAIStartedPulling = true;
        }
        public override void OnStateEnterCurrentUser(AnimatorStateInfo stateInfo)
        {
            base.OnStateEnterCurrentUser(stateInfo);
            if (stateInfo.shortNameHash == SlingThrowable.state_Empty)
            {
                _lastCommandFinished = true;
            }
            else if (stateInfo.shortNameHash == SlingThrowable.state_ReadyIdle)
            {
                _readyIdleEnterTime = Time.time;
            }
        }
        public override void OnHandOffThrowable()
        {
            if (_throwInfo != null)
            {
                SlingThrowable clone = GetThrowReadyClone();

                if (clone)
                {
                    // A copy of the path is passed, so the coroutine does not share the list held
                    // by the throw info.
                    clone.StartCoroutine(MoveProjectileAtPath(clone.transform, new List<Vector3>(_throwInfo.Path), _SlingThrowable.ThrowSpeed, _SlingThrowable.ThrowableEnableLayerMask));
                }
                base.OnHandOffThrowable();
            }
        }
    }
}
