/*
 * Runs one AI agent each frame: it polls sensors in turn, updates memory and systems, re-ranks
 * goals, then plans and executes actions from a queue. The constructor clones every sensor,
 * system, action and goal asset so each agent owns its copies. OnStart must run before OnUpdate,
 * because it links those clones to this brain and creates the planner. OnUpdate either installs a
 * new plan, parks a different plan when an interruption is allowed, or moves the head node through
 * activation, update and finish, notifying directors at each step. The blackboard is pruned on
 * replans and after each update, and OnAgentDie clears memory and the blackboard.
 */
using Assets.IntenseTPS.Scripts.AI.AIActions;
using Assets.IntenseTPS.Scripts.AI.AIGoals;
using Assets.IntenseTPS.Scripts.AI.AISensors;
using Assets.IntenseTPS.Scripts.AI.AISystems;
using Assets.IntenseTPS.Scripts.Other;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI
{
    public sealed class AIBrain
    {
        #region Properties

        /// <summary>
        /// Current plan in queue
        /// </summary>
        public Queue<RunTimePlanNode> Plan { get; private set; }

        /// <summary>
        /// Reference to AI's transfrom
        /// </summary>
        public Transform Transform { get; private set; }

        /// <summary>
        /// Reference to AI's gameobject
        /// </summary>
        public GameObject GameObject { get; private set; }

        /// <summary>
        /// Reference to AI's World State
        /// </summary>
        public AIWorldState WorldState { get; private set; }

        /// <summary>
        /// Reference to AI's Memory
        /// </summary>
        public AIMemory Memory { get; private set; }

        /// <summary>
        /// Reference to AI's blackboard
        /// </summary>
        public AIBlackboard Blackboard { get; private set; }

        /// <summary>
        /// List of all clones goal scriptable objects
        /// </summary>
        public ReadOnlyCollection<AIGoal> Goals { get { return goals.AsReadOnly(); } }

        /// <summary>
        /// List of all clones system scriptable objects
        /// </summary>
        public ReadOnlyCollection<AISystem> Systems { get { return systems.AsReadOnly(); } }

        /// <summary>
        /// List of all clones sensor scriptable objects
        /// </summary>
        public ReadOnlyCollection<AISensor> Sensors { get { return sensors.AsReadOnly(); } }

        /// <summary>
        /// Reference to AI's mono
        /// </summary>
        public AIMono AiMono { get; private set; }

        /// <summary>
        /// Becomes true only at the end of OnStart, once the planner exists; nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool Started { get; private set; }

        #endregion Properties

        #region Private Fields

        /// <summary>
        /// The goal the running Plan serves. It comes from the planner's out parameter or from
        /// nextGoal, and goal ranking uses it to find goals sorted ahead of it.
        /// </summary>
        private AIGoal currentGoal;
        //Tracking for sensor update per Frame
        private int currentSensorRefreshIndex = 0;
        //AI Planner
        private AIPlanner planner;
        //Next plan is may be prepared during while current plan is running.
        private Queue<RunTimePlanNode> nextPlan;
        /// <summary>
        /// Kept paired with nextPlan; both move into currentGoal and Plan together once the current
        /// plan has emptied.
        /// </summary>
        private AIGoal nextGoal;
        // Countdown until goal priorities are forced to be rechecked
        private float _tempForceToReEvaluateGoalsTime = 0;
        // Lask plan time. will be used for giving a minimum time to finish an action.
        private float lastPlanTime = float.NegativeInfinity;

        //List of directors (extensions to ai's brain)
        private List<IAIDirector> directors;
        //List of ai systems
        private List<AISystem> systems;
        //List of all clones sensor scriptable objects
        private List<AISensor> sensors;
        //List of all clones action scriptable objects
        private List<AIAction> actions;
        //List of all clones goal scriptable objects
        private List<AIGoal> goals;
        //Polling sensors. Be carefull in these. performance wise.
        private List<AISensorPolling> pollingSensors;
        private AIBrainProps brainProps;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Every required reference is checked before anything is stored. If one is missing, the
        /// constructor logs, deactivates the agent's GameObject (through the transform, else
        /// through the mono) and returns, so all fields stay null. The blackboard is not part of
        /// this check.
        /// </summary>
        public AIBrain(
            Transform _transform
            , AIWorldState _startWorldState
            , AIBlackboard _blackBoard
            , List<IAIDirector> aiDirectors
            , AIMemory _memory
            , AIBrainProps _brainProps
            , AIMono _aiMono
            , AISensorSet _sensorSet
            , AISystemSet _systemSet
            , AIGoalSet _goalSet
            , AIActionSet _actionSet)
        {
            // The asset sets are tested with Unity's implicit bool, so destroyed assets fail the
            // check just as null ones do.
            if (!_goalSet || !_actionSet || !_systemSet || !_sensorSet || _startWorldState == null || aiDirectors == null || _memory == null || _brainProps == null || _transform == null || _aiMono == null)
            {
                Debug.Log("AIBrain needed reference is null...");
                if (_transform)
                    _transform.gameObject.SetActive(false);
                else if (_aiMono)
                    _aiMono.gameObject.SetActive(false);
                return;
            }

            AiMono = _aiMono;
            Blackboard = _blackBoard;
            WorldState = _startWorldState;

            // Cloning with Object.Instantiate means runtime changes to sensors, systems, actions
            // and goals stay on this agent's copies, not on the shared assets.
            GetScriptables(_sensorSet, _systemSet, _actionSet, _goalSet);

            Transform = _transform;
            GameObject = _transform.gameObject;
            // Null directors are filtered out here, so the later loops can call every director
            // without a null check.
            directors = aiDirectors.Where(x => x != null).ToList();
            Memory = _memory;
            brainProps = _brainProps;
        }

        #endregion Constructors

        #region Public Functions

        /// <summary>
        /// Called when brain is starting
        /// </summary>
        public void OnStart()
        {
            foreach (var director in directors)
            {
                if (director != null) director.OnStart(this);
            }

            foreach (var sensor in sensors)
            {
                sensor.OnAIStart(this);
            }

            // A second pass, so each sensor's OnAILateStart runs only after every sensor has
            // finished OnAIStart.
            foreach (var sensor in sensors)
            {
                sensor.OnAILateStart(this);
            }

            foreach (var sys in systems)
            {
                sys.OnAIStart(this);
            }

            foreach (var goal in goals)
            {
                // Goals and actions both receive this brain through SetReferences before their
                // OnAIStart is called.
                goal.SetReferences(this);
                goal.OnAIStart();
            }

            foreach (var action in actions)
            {
                action.SetReferences(this);
                action.OnAIStart();
            }

            // The planner is created last, from the started clones. OnUpdate calls it when no plan
            // exists, so calling OnUpdate before OnStart reaches a null planner.
            planner = new AIPlanner(this, actions, goals);
            Started = true;
        }

        /// <summary>
        /// Called when bots mono class is updated.
        /// </summary>
        public void OnUpdate()
        {
            // With stopPlanning set, the else branch runs only perception, systems, goal ranking
            // and director updates. The plan queue stays as it is and the blackboard is not
            // pruned.
            if (!brainProps.stopPlanning)
            {
                // Perception runs first so planning below sees this frame's world state. The
                // result is true when a system asked for a replan or the goal order changed.
                bool forceReplan = UpdateSensorsSystemsNGoalPriorities();

                bool onDirectorUpdateCalled = false;
                bool onPlanInterrupedCalled = false;

                #region PLANNING

                // Two cases. With no plan, take the parked nextPlan or plan now. With a forced
                // replan during a running plan, act only under the interruption conditions below.
                if (forceReplan || Plan == null || Plan.Count == 0)
                {
                    if (Plan == null || Plan.Count == 0)
                    {
                        // nextPlan is set only when a running plan was interrupted, so this uses
                        // the plan computed at that moment instead of planning again.
                        if (nextPlan != null)
                        {
                            Plan = nextPlan;
                            currentGoal = nextGoal;
                            nextPlan = null;
                            // Entries stored with UntilReplan are dropped whenever a new plan
                            // becomes current.
                            Blackboard.OnReplan();
                        }
                        else
                        {
                            Plan = planner.GetPlan(WorldState, out currentGoal);
                            Blackboard.OnReplan();
                        }
                        // Marks this frame as a plan switch, so the execution and director
                        // sections below skip it and the new head action activates next frame.
                        onPlanInterrupedCalled = true;
                        // Starts the minPlanInterval window, during which a forced replan cannot
                        // interrupt the running plan.
                        lastPlanTime = Time.time;
                    }
                    else if (Plan != null
                        && Plan.Peek().Action.IsInterruptable()
                        && !HaveUnInterruptableDirector()
                        && Time.time - lastPlanTime > brainProps.minPlanInterval)
                    {
                        // Plans from the current world state, but the result only replaces the
                        // running plan if its action sequence differs.
                        Queue<RunTimePlanNode> tempPlan = planner.GetPlan(WorldState, out var tempGoal);
                        bool samePlan = true;

                        // Two plans count as the same only when their lengths match and each
                        // action matches by position. For example, [A, B] against [A, C] differs
                        // at index 1. A null result always counts as different.
                        if (tempPlan != null && Plan.Count == tempPlan.Count)
                        {
                            for (int i = 0; i < Plan.Count && i < tempPlan.Count; i++)
                            {
                                if (Plan.ElementAt(i).Action != tempPlan.ElementAt(i).Action)
                                {
                                    samePlan = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            samePlan = false;
                        }

                        // A different plan is parked in nextPlan and the running one is cleared.
                        // Next frame the empty-plan branch then installs it with its goal and
                        // prunes the blackboard.
                        if (!samePlan)
                        {
                            onPlanInterrupedCalled = true;
                            nextPlan = tempPlan;
                            nextGoal = tempGoal;
                            // Only an activated head action receives OnActionDeactivated, keeping
                            // every activation paired with one deactivation or finish.
                            if (Plan.Peek().IsActivated)
                            {
                                Plan.Peek().Action.OnActionDeactivated();
                                Plan.Peek().IsActivated = false;
                            }

                            foreach (var director in directors)
                            {
                                director.OnActionExit();
                            }

                            Plan.Clear();
                        }
                    }
                }

                #endregion PLANNING

                #region Plan

                // Only the head node is handled, one step per frame: activate, then update until
                // it has finished or become invalid, then dequeue.
                if (!onPlanInterrupedCalled && Plan != null && Plan.Count > 0)
                {
                    if (!Plan.Peek().IsActivated)
                    {
                        onDirectorUpdateCalled = true;
                        // TryActivate receives the node's Cache. On failure the whole plan is
                        // dropped and directors exit, so the next frame plans again from scratch.
                        if (Plan.Peek().Action.TryActivate(Plan.Peek().Cache))
                        {
                            if (brainProps.voice)
                            {
                                // Speaks the node's string form, produced by concatenating it with
                                // an empty string.
                                brainProps.voice.Say(Plan.Peek() + "");
                            }

                            Plan.Peek().Action.LastActivatedAt = Time.time;
                            Plan.Peek().IsActivated = true;
                            foreach (var director in directors)
                            {
                                director.OnActionActivated();
                            }
                        }
                        else
                        {
                            Plan.Clear();
                            foreach (var director in directors)
                            {
                                director.OnActionExit();
                            }
                        }
                    }
                    else if (Plan.Peek().IsActivated)
                    {
                        // An invalid action is abandoned only when directors allow it and the
                        // action is interruptible. Otherwise it stays activated without OnUpdate,
                        // and directors update instead.
                        if (Plan.Peek().Action.IsStillValid())
                        {
                            AIAction action = Plan.Peek().Action;
                            action.OnUpdate();

                            // Whether the action has finished depends on its FinishType; see
                            // HasFinished.
                            if (HasFinished(action))
                            {
                                onDirectorUpdateCalled = true;
                                Plan.Peek().IsActivated = false;

                                action.OnActionFinishedSuccessfully();
                                // The action's postEffects are passed to OverrideCombine with this
                                // brain's WorldState only when AutoApplyPostEffects is set.
                                if (action.AutoApplyPostEffects) AIWorldState.OverrideCombine(action.postEffects, WorldState);

                                foreach (var director in directors)
                                {
                                    director.OnActionExit();
                                }

                                // Dequeued after the exit callbacks. The next node activates on
                                // the following frame, because only one branch of this section
                                // runs per frame.
                                Plan.Dequeue();
                            }
                        }
                        else
                        {
                            // Abort is allowed when no director refuses interruption, or when
                            // every director's state has finished. For example, one
                            // uninterruptible director whose state has finished still lets the
                            // action be dropped.
                            if (!(HaveUnInterruptableDirector()) || (directors.FirstOrDefault(x => !x.HasStateFinished()) == null))
                            {
                                if (Plan.Peek().Action.IsInterruptable())
                                {
                                    onDirectorUpdateCalled = true;
                                    Plan.Peek().Action.OnActionDeactivated();
                                    Plan.Peek().IsActivated = false;

                                    Plan.Clear();

                                    foreach (var director in directors)
                                    {
                                        director.OnActionExit();
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion Plan

                #region Directors

                // Directors get OnUpdate only on frames with no plan switch and no activation
                // attempt, finish or abort. On those frames they got an activation or exit
                // callback instead.
                if (!onPlanInterrupedCalled && !onDirectorUpdateCalled)
                {
                    foreach (var director in directors)
                    {
                        director.OnUpdate();
                    }
                }
                #endregion Directors

                // Quick entries last exactly one update pass and are removed after everything this
                // frame has read them.
                Blackboard.OnAfterUpdate();
            }
            else
            {
                UpdateSensorsSystemsNGoalPriorities();
                foreach (var director in directors)
                {
                    director.OnUpdate();
                }
            }
        }

        /// <summary>
        /// When ai dies
        /// </summary>
        public void OnAgentDie()
        {
            // Notifies directors, sensors and systems, then wipes memory and the whole blackboard.
            // Goals, actions and the plan queue are not touched.
            foreach (var director in directors)
            {
                director.OnAgentDead();
            }

            foreach (var sensor in sensors)
            {
                sensor.OnAgentDead();
            }

            foreach (var sys in systems)
            {
                sys.OnAgentDead();
            }

            if (brainProps.voice)
            {
                brainProps.voice.Say("Down");
            }

            Memory.OnAgentDead();
            Blackboard.OnAgentDead();
        }

        #endregion Public Functions

        #region Private Functions

        private bool HaveUnInterruptableDirector()
        {
            // FirstOrDefault yields null when no director matches, so an empty director list gives
            // false.
            return directors.FirstOrDefault(x => !x.IsInterruptable()) != null;
        }

        private bool HasFinished(AIAction action)
        {
            // ActionOnly asks the action. StateOnly needs every director's state finished, which
            // holds trivially with no directors. Both needs the action and all directors. Any
            // other value never finishes.
            switch (action.FinishType)
            {
                case AIActionFinishType.ActionOnly:
                    return action.HasFinished();

                case AIActionFinishType.StateOnly:
                    foreach (var director in directors)
                    {
                        if (!director.HasStateFinished())
                        {
                            return false;
                        }
                    }
                    return true;

                case AIActionFinishType.Both:
                    if (action.HasFinished())
                    {
                        foreach (var director in directors)
                        {
                            if (!director.HasStateFinished())
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Refresh sensors with their intervals, call systems if system has start working
        /// </summary>
        private bool UpdateSensorsSystemsNGoalPriorities()
        {
            bool forceReplan = false;
            bool systemsNeedsToReCalculate = false;

            // Polling sensors are visited in turn, resuming where the last frame stopped. Only
            // sensors past their UpdateInterval are polled.
            if (pollingSensors.Count > 0)
            {
                // The starting index is remembered so the loop stops after one full lap, even if
                // fewer sensors succeed than the per-frame budget.
                int lastSensorIndex = currentSensorRefreshIndex;
                int sensorCounter = 0;
                // Only successful polls count toward sensorUpdatePerFrame. For example, with 4
                // sensors, a budget of 1 and a start index of 2, it tries 2, 3, 0 and 1 until one
                // succeeds; a budget of 0 polls nothing.
                while (sensorCounter < brainProps.sensorUpdatePerFrame)
                {
                    if (Time.time - pollingSensors[currentSensorRefreshIndex].LastWorkTime > pollingSensors[currentSensorRefreshIndex].UpdateInterval)
                    {
                        if (pollingSensors[currentSensorRefreshIndex].OnUpdate())
                        {
                            // LastWorkTime advances only on success, so a sensor whose OnUpdate
                            // returned false is retried on its next turn. lastCallTime records
                            // every attempt.
                            pollingSensors[currentSensorRefreshIndex].LastWorkTime = Time.time;
                            sensorCounter++;
                        }
                        pollingSensors[currentSensorRefreshIndex].lastCallTime = Time.time;
                    }
                    currentSensorRefreshIndex++;
                    // Wraps the index around the list, so the next frame continues after the last
                    // visited sensor.
                    currentSensorRefreshIndex %= pollingSensors.Count;
                    if (currentSensorRefreshIndex == lastSensorIndex)
                    {
                        break;
                    }
                }
            }

            // Memory updates every frame, after sensors and before systems.
            Memory.Update();

            #region SYSTEMS
            if (systems.Count > 0)
            {
                for (int i = 0; i < systems.Count; i++)
                {
                    // The elapsed time since the system last ran is handed to it as DeltaTime, and
                    // it runs only when that exceeds UpdateInterval. For example, with an interval
                    // of 0.5 and a last run at 10.0, it skips at 10.4 and runs at 10.6 with a
                    // DeltaTime of 0.6.
                    var deltaTime = Time.time - systems[i].LastUpdateTime;
                    if (deltaTime > systems[i].UpdateInterval)
                    {
                        systems[i].DeltaTime = deltaTime;
                        bool tempForceReplan = false;
                        bool tempSystemsNeedsToReCalculate = false;
                        systems[i].OnUpdate(out tempForceReplan, out tempSystemsNeedsToReCalculate);
                        systems[i].LastUpdateTime = Time.time;

                        // Flags are OR-ed across systems, so any single system can force a replan
                        // or a goal recalculation.
                        forceReplan |= tempForceReplan;
                        systemsNeedsToReCalculate |= tempSystemsNeedsToReCalculate;
                    }
                }
            }
            #endregion

            // The timer is tested before it is decremented. Starting from 0, the first frame does
            // not force a check, but the next one does, since the timer is then negative.
            bool needsCheckGoalPriorities = (systemsNeedsToReCalculate || (_tempForceToReEvaluateGoalsTime < 0));
            _tempForceToReEvaluateGoalsTime -= Time.deltaTime;

            #region Goal Priorities
            if (needsCheckGoalPriorities)
            {
                // Resets the countdown so the next forced check comes
                // forceToCheckGoalPrioritiesInterval seconds after this one.
                _tempForceToReEvaluateGoalsTime = brainProps.forceToCheckGoalPrioritiesInterval;
                // Snapshot of the previous order, used to detect any reordering.
                List<AIGoal> oldGoals = new List<AIGoal>(goals);
                foreach (var goal in goals)
                {
                    goal.CalculatePriority();
                }

                // OrderBy is ascending and stable: index 0 holds the lowest Priority value, and
                // ties keep their previous order. Goals at lower indices than currentGoal count as
                // ranked ahead of it below.
                goals = goals.OrderBy(x => x.Priority).ToList();

                bool goalWithHigherPriorityCanStarted = false;
                // FindIndex returns -1 when currentGoal is absent or null, so the loop below
                // checks no goals.
                int currentGoalIndex = goals.FindIndex(x => x == currentGoal);
                for (int i = 0; i < currentGoalIndex; i++)
                {
                    if (goals[i].IsApplicapable())
                    {
                        goalWithHigherPriorityCanStarted = true;
                        break;
                    }
                }

                #region No Worse Priority Check For Replanning

                // Any change against the snapshot forces a replan, as does an applicable goal
                // ranked ahead of the current one. For example, an old order [A, B, C] against a
                // new order [B, A, C] differs at index 0. With no goals, nothing forces a replan.
                for (int i = 0; i < goals.Count; i++)
                {
                    if (goals[i] != oldGoals[i] || goalWithHigherPriorityCanStarted)
                    {
                        forceReplan = true;
                        break;
                    }
                }
                #endregion
            }
            #endregion

            return forceReplan;
        }

        private void GetScriptables(AISensorSet sensorSet, AISystemSet systemSet, AIActionSet actionSet, AIGoalSet goalSet)
        {
            sensors = new List<AISensor>();
            // Each set is deduplicated and entries that are Unity-null are dropped through
            // FindAll's implicit bool, then each remaining asset is cloned.
            foreach (var sensor in sensorSet.Sensors.Distinct().ToList().FindAll(x => x))
            {
                sensors.Add(Object.Instantiate(sensor));
            }
            sensors = sensors.ToList();

            systems = new List<AISystem>();
            foreach (var system in systemSet.Systems.Distinct().ToList().FindAll(x => x))
            {
                systems.Add(Object.Instantiate(system));
            }
            systems = systems.ToList();
            // Shuffle is applied only to systems and polling sensors; actions and goals keep the
            // set's order.
            systems.Shuffle();

            actions = new List<AIAction>();
            foreach (var action in actionSet.Actions.Distinct().ToList().FindAll(x => x))
            {
                actions.Add(Object.Instantiate(action));
            }
            actions = actions.ToList();

            goals = new List<AIGoal>();
            foreach (var goal in goalSet.Goals.Distinct().ToList().FindAll(x => x))
            {
                goals.Add(Object.Instantiate(goal));
            }
            goals = goals.ToList();

            pollingSensors = new List<AISensorPolling>();
            // These are the same clone instances as in sensors, filtered by type, not separate
            // copies.
            pollingSensors = sensors.OfType<AISensorPolling>().ToList();
            pollingSensors.Shuffle();
            foreach (var item in pollingSensors)
            {
                // Negative infinity makes every polling sensor due on its first turn.
                item.LastWorkTime = float.NegativeInfinity;
            }
        }

        #endregion Private Functions
    }

    #region Other Classes

    /// <summary>
    /// Tuning set in the inspector. sensorUpdatePerFrame caps successful sensor polls per frame,
    /// minPlanInterval is the number of seconds before a forced replan may interrupt a running
    /// plan, and forceToCheckGoalPrioritiesInterval is the number of seconds between forced goal
    /// re-rankings.
    /// </summary>
    [System.Serializable]
    public class AIBrainProps
    {
        /// <summary>
        /// Optional; when unset, the brain speaks nothing.
        /// </summary>
        public AIVoice voice;
        /// <summary>
        /// When true, the brain still perceives, updates systems and goals and runs directors, but
        /// never plans or executes actions.
        /// </summary>
        public bool stopPlanning;
        public int sensorUpdatePerFrame = 1;
        public float minPlanInterval = 2.5f;
        public float forceToCheckGoalPrioritiesInterval = 2f;
    }

    #endregion Other Classes
}
