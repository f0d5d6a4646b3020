/*
 * Moves a humanoid along NavMesh paths by feeding a NavMeshAgent's plan into the LocomotionManager
 * in place of player input. The agent never moves the transform itself. Instead, each direction
 * request turns the gap between the agent's simulated position and the character into a move
 * direction, pulls the agent back when it runs ahead, and picks a speed type, with optional
 * braking near the destination. It also sets the agent's speed from the current height's speed
 * props. Callers steer it through SetMovePosition, Stop, Resume and HasReached; on arrival the
 * path is cleared and a brief slide settles the body.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;


namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion
{
    /// <summary>
    /// Distances along the agent's path that control braking: sprint is kept only beyond
    /// StopSprintRemDistance, walking starts inside StopRunRemDistance, and being inside
    /// StopDistance counts as arrival.
    /// </summary>
    [System.Serializable]
    public class LocomotionOrderModderProps
    {
        public float StopSprintRemDistance
        {
            get { return stopSprintRemDistance; }
        }
        public float StopRunRemDistance
        {
            get { return stopRunRemDistance; }
        }
        public float StopDistance
        {
            get { return stopDistance; }
        }

        [SerializeField] 
        private float stopSprintRemDistance = 1f;
        [SerializeField]
        private float stopRunRemDistance = 0.7f;
        [SerializeField, Range(0, 1)] 
        private float stopDistance = 0.3f;

    }

    public class LocomotionManagerOrderModder : LayeredManagerBaseHaveSmbUpdaterModder<LocomotionManager, LocomotionController>
    {
        public NavMeshAgent Agent 
        {
            get { return _agent; }
        }
        public LocomotionManager LocomMan 
        {
            get { return Manager; }
        }

        [SerializeField]
        private LocomotionOrderModderProps props;
        [SerializeField]
        private bool useAutoBreak = true;
        /// <summary>
        /// Horizontal gap between the character and the agent below which no movement is requested.
        /// </summary>
        [SerializeField, Range(0.01f, 2)]
        private float _agentMinDistToMove = 0.1f;
        [SerializeField]
        LocomSpeedType tryMovespeedType;
        /// <summary>
        /// Low-pass filtered local offset to the agent, and the velocity derived from it; both
        /// persist between frames.
        /// </summary>
        private Vector2 smoothDeltaPosition;
        private Vector2 velocity;
        [SerializeField] private float slideTime = 0.001f;
        [SerializeField] private float slideDampTime = 0.1f;
        private NavMeshAgent _agent;
        private Vector3 _vel; // Slide system velocity.

        void Awake()
        {
            _agent = GetComponentInChildren<NavMeshAgent>();
            if (!_agent)
            {

                
                GameObject cGObj = new GameObject();
                cGObj.transform.SetParent(transform);
                _agent = cGObj.AddComponent<NavMeshAgent>();
            }
            // The agent only plans, and the character's own locomotion moves the body, with
            // GetWorldMoveDirs keeping the two together. The high acceleration lets the agent
            // reach its speed almost at once.
            _agent.updatePosition = false;
            _agent.updateRotation = false;
            _agent.acceleration = 1000f;
            StartUp(GetComponent<LocomotionManager>());
            Manager.OnGetWorldMoveDirections += GetWorldMoveDirs;
        }
        void Start()
        {
            if (_agent)
            {
                // Starts the agent's simulated position at the character.
                _agent.nextPosition = transform.position;
            }
        }
        /// <summary>
        /// The requested type takes effect on the next GetWorldMoveDirs call, with or without
        /// braking.
        /// </summary>
        public void SetTryMoveSpeedType(LocomSpeedType _speedType,bool _useAutoBreak)
        {
            tryMovespeedType = _speedType;
            useAutoBreak = _useAutoBreak;
        }
        /// <summary>
        /// Pass false to set a destination while the agent stays stopped.
        /// </summary>
        public void SetMovePosition(Vector3 pos, bool _resume = true)
        {
            _agent.SetDestination(pos);
            if (_resume)
            {
                Resume();
            }
        }
        public void Stop()
        {
            _agent.isStopped = true;
        }
        public void Resume()
        {
            _agent.isStopped = false;
        }
        /// <summary>
        /// Also true whenever the agent is stopped, so after Stop, callers see the move as
        /// finished.
        /// </summary>
        public bool HasReached()
        {
            return (!_agent.pathPending && _agent.remainingDistance < props.StopDistance) || _agent.isStopped;
        }
        void GetWorldMoveDirs(out Vector3 _worldMoveDir, out Vector3 _worldMoveDirRaw)
        {
            Vector3 worldDeltaPosition = (_agent.nextPosition - transform.position);
            // Map 'worldDeltaPosition' to local space
            float dx = Vector3.Dot(transform.right, worldDeltaPosition);
            float dy = Vector3.Dot(transform.forward, worldDeltaPosition);

            Vector2 _deltaPosition = new Vector2(dx, dy);

            //Low-pass filter to alienate jump-karma effect
            float smooth = Mathf.Min(1.0f, Time.deltaTime / 0.15f);
            // The blend factor is the share of 0.15 s that this frame covers; at 60 fps about 0.11
            // of the gap closes each frame.
            smoothDeltaPosition = Vector2.Lerp(smoothDeltaPosition, _deltaPosition, smooth);

            // Update velocity if time advances
            if (Time.deltaTime > 1e-05f)
                velocity = smoothDeltaPosition / Time.deltaTime;


            var dist = Vector3.Distance(transform.position, new Vector3(_agent.nextPosition.x, transform.position.y, _agent.nextPosition.z));
            // All four must hold: enough filtered speed, distance left beyond StopDistance, the
            // agent not stopped, and a horizontal gap above _agentMinDistToMove.
            bool shouldMove = velocity.magnitude > 0.1f && _agent.remainingDistance > props.StopDistance && !_agent.isStopped && dist > _agentMinDistToMove;

            // If the agent has run ahead by more than its radius, it is pulled back to 90% of the
            // offset; for example, with radius 0.5 and offset 1 it ends 0.9 away.
            if (worldDeltaPosition.magnitude > _agent.radius)
                _agent.nextPosition = transform.position + 0.9f * worldDeltaPosition;

            // Only the horizontal heading to the agent is used; both outputs are normalized, so
            // the scale has no effect.
            var direction = (-transform.position + new Vector3(_agent.nextPosition.x, transform.position.y, _agent.nextPosition.z)).normalized * 2;

            if (shouldMove)
            {
                _worldMoveDir = direction.normalized;
                _worldMoveDirRaw = direction.normalized;
            }
            else
            {
                _worldMoveDir = Vector3.zero;
                _worldMoveDirRaw = Vector3.zero;

                // On arrival the path is cleared, so this runs once per destination, and a short
                // slide settles the body toward the agent.
                if (_agent.hasPath && HasReached())
                {
                    Stop();
                    _agent.ResetPath();
                    StartCoroutine(Slide());
                }
            }

            // Braking by remaining distance, with the defaults 1 and 0.7 and Sprint requested: 1.5
            // left keeps Sprint, 0.8 drops to Run and 0.5 drops to Walk. The first branch needs
            // sprint speed props for the current height.
            if (useAutoBreak)
            {
                if (LocomMan.cLocomHeightProps.Sprint && _agent.remainingDistance > props.StopSprintRemDistance)
                {
                    Manager.TryMoveSpeedType = tryMovespeedType;
                }else if(_agent.remainingDistance < props.StopRunRemDistance)
                {
                    Manager.TryMoveSpeedType = LocomSpeedType.Walk;
                }
                else
                {
                    if(tryMovespeedType == LocomSpeedType.Sprint)
                    {
                        Manager.TryMoveSpeedType = LocomSpeedType.Run;
                    }
                    else
                    {
                        Manager.TryMoveSpeedType = tryMovespeedType;
                    }
                }
            }
            else
            {
                Manager.TryMoveSpeedType = tryMovespeedType;
            }

            var cLocomSpeed = LocomMan.CurrentSpeedType;
            // The agent's speed follows the speed type the manager actually uses, and falls back
            // to walk speed when the run or sprint props are not assigned.
            if (cLocomSpeed == LocomSpeedType.Sprint && LocomMan.cLocomHeightProps.Sprint)
            {
                _agent.speed = LocomMan.cLocomHeightProps.Sprint.NavAgent.NavAgentSpeed;
            }
            else if (cLocomSpeed == LocomSpeedType.Run && LocomMan.cLocomHeightProps.Run)
            {
                _agent.speed = LocomMan.cLocomHeightProps.Run.NavAgent.NavAgentSpeed;
            }
            else
            {
                _agent.speed = LocomMan.cLocomHeightProps.Walk.NavAgent.NavAgentSpeed;
            }
        }
        private IEnumerator Slide()
        {
            // Runs for slideTime seconds or until a new path arrives. Time.time is fixed within a
            // frame, so the first step runs at once, and the default 0.001 s gives a single step
            // at normal frame rates.
            float _slideEnterTime = Time.time;

            while (Time.time - _slideEnterTime < slideTime && !_agent.hasPath)
            {

                transform.position = Vector3.SmoothDamp(
                    transform.position,
                    _agent.nextPosition,
                    ref _vel,
                    slideDampTime
                    );

                yield return null; //wait one frame
            }
        }
        void OnDestroy()
        {
            if(Manager)
            Manager.OnGetWorldMoveDirections -= GetWorldMoveDirs;
        }
        protected override void OnAgentDead()
        {
            base.OnAgentDead();
            // Disabling the agent ends path following after death.
            if(Agent)
            Agent.enabled = false;
        }
    }
}
