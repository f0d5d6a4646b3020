/*
 * Moves the agent to positions requested through AIBBDGoTo blackboard entries, using
 * LocomotionManagerOrderModder, and reports whether they can be reached. On activation it reads
 * the entry, sets the destination and the speed type. Each update it sends the destination again
 * and checks the path, writing the result to isPathValid and to the entry's IsReachableValid. The
 * action is finished when there is no entry or the modder reports arrival. It is always
 * interruptible, and exiting drops the entry and stops movement. InitAIMono must run before
 * OnStart and OnActionActivated, which use locomModder.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.Other;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Assets.IntenseTPS.Scripts.AI.AIDirectors.Humanoid
{
    public class AIDirectorLocomotion : MonoBehaviour, IAIDirector
    {
        /// <summary>
        /// Largest horizontal gap allowed between the navmesh path's end and the requested
        /// destination for the path to count as valid.
        /// </summary>
        [SerializeField]
        [Range(0.0001f, 0.1f)]
        private float pathValidCheckDistance = 0.06f;
        /// <summary>
        /// Optional route that is handed to the agent in OnStart.
        /// </summary>
        [SerializeField] private PatrolRoute patrolRoute;
        private LocomotionManagerOrderModder locomModder;
        private AIBlackboard blackboard;
        private AIBBDGoTo _cGoToData;
        private Vector3 lastDestination;

        #region ACTION_START

        private AIBrain ai;

        public void InitAIMono(AIBrain ai)
        {
            this.ai = ai;

            locomModder = ai.AiMono.GetComponent<LocomotionManagerOrderModder>();
        }

        public void OnStart(AIBrain ai)
        {
            blackboard = ai.Blackboard;

            // The path is assumed valid until a go-to request says otherwise.
            ai.WorldState.SetKey(AIWorldKeys.isPathValid, true);

            if (patrolRoute)
            {
                patrolRoute.AddToAgent(ai);
            }
        }

        #endregion ACTION_START

        #region ACTION_UPDATE

        public void OnUpdate()
        {
            if (_cGoToData != null)
            {
                // Passes false for _resume, unlike activation, which uses the default of true.
                SetGoToPositionToCurBbData(false);

                bool isPathValid = PathValid();
                ai.WorldState.SetKey(AIWorldKeys.isPathValid, isPathValid);
                _cGoToData.GoToPosInfo.IsReachableValid = isPathValid;
            }
        }

        bool PathValid()
        {
            var agent = locomModder.Agent;
            // Partial or invalid paths fail, and so does having no path with none being computed.
            if (agent.pathStatus != NavMeshPathStatus.PathComplete || (!agent.hasPath && !agent.pathPending))
            {
                return false;
            }

            // A pending path counts as valid. Otherwise only X and Z are compared, using the path
            // end's height. For example, an end of (5,0,5) and a destination of (5,2,5.05) are
            // 0.05 apart, which is under the default 0.06, so the path is valid.
            return (agent.pathPending || Vector3.Distance(agent.pathEndPosition, new Vector3(lastDestination.x, agent.pathEndPosition.y, lastDestination.z)) < pathValidCheckDistance);
        }

        public void OnActionActivated()
        {
            _cGoToData = blackboard.GetBBData<AIBBDGoTo>();

            if (_cGoToData != null)
            {
                SetGoToPositionToCurBbData();
                ai.WorldState.SetKey(AIWorldKeys.isPathValid, true);
                locomModder.SetTryMoveSpeedType(_cGoToData.TryMoveSpeedType, _cGoToData.UseAutoBreak);
            }
            else
            {
                // With no go-to entry the path is reported invalid.
                ai.WorldState.SetKey(AIWorldKeys.isPathValid, false);
            }
        }

        private void SetGoToPositionToCurBbData(bool _resume = true)
        {
            if (_cGoToData == null)
            {
                return;
            }

            locomModder.SetMovePosition(_cGoToData.MoveToPosition, _resume);
            // Kept so PathValid can compare the computed path end against it.
            lastDestination = _cGoToData.MoveToPosition;
        }

        public bool HasStateFinished()
        {
            if (_cGoToData == null)
            {
                return true;
            }
            // With a request held, finishing is left to the modder's arrival check.
            return locomModder.HasReached();
        }

        #endregion ACTION_UPDATE

        #region END

        public bool IsInterruptable()
        {
            return true;
        }

        public void OnActionExit()
        {
            _cGoToData = null;
            locomModder.Stop();
        }

        #endregion END

        #region HELPERS

        public void OnAgentDead()
        {
            enabled = false;
        }

        #endregion HELPERS
    }
}
