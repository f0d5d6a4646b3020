// Stand-in for the Unity engine, written from this project's callers.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Plays a RuntimeAnimatorController: parameters, layers with weights, states, transitions, animation events and
    /// StateMachineBehaviours; calls OnAnimatorMove and OnAnimatorIK on the object's scripts. No root motion.
    /// </summary>
    public class Animator : Behaviour
    {
        RuntimeAnimatorController m_controller;
        Runtime m_runtime;
        List<HumanBodyBones> boneIds = new List<HumanBodyBones>();
        List<Transform> boneTransforms = new List<Transform>();
        Vector3[] ikPositions = new Vector3[4];
        Quaternion[] ikRotations = new Quaternion[4];
        bool[] ikPositionSet = new bool[4];
        bool[] ikRotationSet = new bool[4];
        float[] ikPositionWeights = new float[4];
        float[] ikRotationWeights = new float[4];
        Vector3[] ikHintPositions = new Vector3[4];
        float[] ikHintPositionWeights = new float[4];
        Vector3 lookAtPosition;
        float lookAtWeight, lookAtBodyWeight, lookAtHeadWeight, lookAtEyesWeight, lookAtClampWeight;

        class LayerRun
        {
            public float weight;
            public AnimatorState state;
            public float time;
            public AnimatorState next;
            public float nextTime;
            public AnimatorStateTransition transition;
            public bool anyState;
            public float transitionTime;
            public bool started;
        }

        class Runtime
        {
            public int ownerId;
            public RuntimeAnimatorController controller;
            public Dictionary<int, int> parameterIndex = new Dictionary<int, int>();
            public float[] values;
            public LayerRun[] layers;
            public Dictionary<StateMachineBehaviour, StateMachineBehaviour> behaviours = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_controller;
            set => m_controller = value;
        }

        /// <summary>
        /// Unity reads this from the avatar; here it is true only once MapBone has mapped at least
        /// one bone.
        /// </summary>
        public bool isHuman => boneIds.Count > 0;

        public int layerCount => R == null ? 0 : R.layers.Length;

        public Vector3 deltaPosition => Vector3.zero;

        public Quaternion deltaRotation => Quaternion.identity;

        /// <summary>Host: the humanoid bone is the descendant transform of that name.</summary>
        public void MapBone(HumanBodyBones bone, string transformName)
        {
            int i = boneIds.IndexOf(bone);
            if (i >= 0)
            {
                boneIds.RemoveAt(i);
                boneTransforms.RemoveAt(i);
            }
            boneIds.Add(bone);
            boneTransforms.Add(FindDescendant(transform, transformName));
        }

        static Transform FindDescendant(Transform t, string name)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = t.GetChild(i);
                if (c.name == name) return c;
                Transform found = FindDescendant(c, name);
                if (found != null) return found;
            }
            return null;
        }

        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            int i = boneIds.IndexOf(humanBoneId);
            return i < 0 ? null : boneTransforms[i];
        }

        /// <summary>Unity's hash of a state, tag or parameter name (CRC-32 of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => Get(id, AnimatorControllerParameterType.Float);
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => (int)Get(id, AnimatorControllerParameterType.Int);
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => Get(id, AnimatorControllerParameterType.Bool) != 0f;

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => Set(id, AnimatorControllerParameterType.Float, value);
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(StringToHash(name), value, dampTime, deltaTime);

        /// <summary>Moves the value toward the target, by deltaTime / (dampTime + deltaTime) of the way.</summary>
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(id);
            SetFloat(id, dampTime + deltaTime > 0f ? current + (value - current) * deltaTime / (dampTime + deltaTime) : value);
        }

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => Set(id, AnimatorControllerParameterType.Int, value);
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => Set(id, AnimatorControllerParameterType.Bool, value ? 1f : 0f);
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => Set(id, AnimatorControllerParameterType.Trigger, 1f);
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => Set(id, AnimatorControllerParameterType.Trigger, 0f);

        static bool IsBoolKind(AnimatorControllerParameterType type) =>
            type == AnimatorControllerParameterType.Bool || type == AnimatorControllerParameterType.Trigger;

        /// <summary>A parameter that the controller lacks, or of another type, reads 0 and ignores writes, as in Unity.</summary>
        float Get(int id, AnimatorControllerParameterType type)
        {
            Runtime r = R;
            if (r == null || !r.parameterIndex.TryGetValue(id, out int i)) return 0f;
            AnimatorControllerParameterType actual = r.controller.parameters[i].type;
            return actual == type || IsBoolKind(actual) && IsBoolKind(type) ? r.values[i] : 0f;
        }

        void Set(int id, AnimatorControllerParameterType type, float value)
        {
            Runtime r = R;
            if (r == null || !r.parameterIndex.TryGetValue(id, out int i)) return;
            AnimatorControllerParameterType actual = r.controller.parameters[i].type;
            if (actual == type || IsBoolKind(actual) && IsBoolKind(type)) r.values[i] = value;
        }

        float Value(Runtime r, string parameter) =>
            r.parameterIndex.TryGetValue(StringToHash(parameter), out int i) ? r.values[i] : 0f;

        public float GetLayerWeight(int layerIndex) => R.layers[layerIndex].weight;

        public void SetLayerWeight(int layerIndex, float weight) => R.layers[layerIndex].weight = weight;

        public bool IsInTransition(int layerIndex) => Layer(layerIndex)?.transition != null;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerRun l = Layer(layerIndex);
            return l?.state == null ? default : Info(layerIndex, l.state, l.time);
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            LayerRun l = Layer(layerIndex);
            return l?.next == null ? default : Info(layerIndex, l.next, l.nextTime);
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            LayerRun l = Layer(layerIndex);
            if (l?.transition == null) return default;
            return new AnimatorTransitionInfo
            {
                nameHash = StringToHash((l.anyState ? "AnyState" : l.state.name) + " -> " + l.next.name),
                normalizedTime = l.transition.duration > 0f ? l.transitionTime / l.transition.duration : 1f
            };
        }

        /// <summary>Every StateMachineBehaviour of this Animator's copy of the controller that is a T.</summary>
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour =>
            R == null ? new T[0] : R.behaviours.Values.OfType<T>().ToArray();

        LayerRun Layer(int layerIndex)
        {
            Runtime r = R;
            return r == null || layerIndex < 0 || layerIndex >= r.layers.Length ? null : r.layers[layerIndex];
        }

        AnimatorStateInfo Info(int layerIndex, AnimatorState s, float time) => new AnimatorStateInfo
        {
            shortNameHash = StringToHash(s.name),
            fullPathHash = StringToHash(m_controller.layers[layerIndex].name + "." + s.name),
            tagHash = StringToHash(s.tag ?? ""),
            normalizedTime = time,
            length = s.length,
            speed = s.speed,
            loop = s.loop
        };

        /// <summary>
        /// This Animator's state for its controller, made when first needed and again when the controller changes
        /// (a copy made by Instantiate makes its own).
        /// </summary>
        Runtime R
        {
            get
            {
                if (m_controller == null) return null;
                if (m_runtime == null || m_runtime.ownerId != GetInstanceID() || m_runtime.controller != m_controller) Bind();
                return m_runtime;
            }
        }

        void Bind()
        {
            var r = new Runtime { ownerId = GetInstanceID(), controller = m_controller };
            List<AnimatorControllerParameter> parameters = m_controller.parameters;
            r.values = new float[parameters.Count];
            for (int i = 0; i < parameters.Count; i++)
            {
                r.parameterIndex[parameters[i].nameHash] = i;
                AnimatorControllerParameter p = parameters[i];
                r.values[i] = p.type == AnimatorControllerParameterType.Float ? p.defaultFloat
                    : p.type == AnimatorControllerParameterType.Int ? p.defaultInt : p.defaultBool ? 1f : 0f;
            }
            r.layers = m_controller.layers.Select(l => new LayerRun { weight = l.defaultWeight, state = l.defaultState }).ToArray();
            foreach (AnimatorControllerLayer layer in m_controller.layers)
                foreach (StateMachineBehaviour b in layer.behaviours.Concat(layer.states.SelectMany(s => s.behaviours)))
                    if (!r.behaviours.ContainsKey(b)) r.behaviours[b] = Instantiate(b);
            m_runtime = r;
        }

        IEnumerable<StateMachineBehaviour> Behaviours(int layerIndex, AnimatorState s) =>
            m_controller.layers[layerIndex].behaviours.Concat(s.behaviours).Select(b => m_runtime.behaviours[b]);

        /// <summary>
        /// A goal never set reads the object's own position in this stub, where Unity gives the
        /// goal's position in the current pose.
        /// </summary>
        public Vector3 GetIKPosition(AvatarIKGoal goal) => ikPositionSet[(int)goal] ? ikPositions[(int)goal] : transform.position;
        /// <summary>
        /// IK goals, hints and look-at settings are only stored here; nothing moves any bone toward
        /// them, unlike Unity, which applies them to a humanoid after OnAnimatorIK.
        /// </summary>
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { ikPositions[(int)goal] = goalPosition; ikPositionSet[(int)goal] = true; }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { ikRotations[(int)goal] = goalRotation; ikRotationSet[(int)goal] = true; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => ikPositionWeights[(int)goal] = value;
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => ikRotationWeights[(int)goal] = value;
        public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition) => ikHintPositions[(int)hint] = hintPosition;
        public void SetIKHintPositionWeight(AvatarIKHint hint, float value) => ikHintPositionWeights[(int)hint] = value;
        public void SetLookAtPosition(Vector3 lookAtPosition) => this.lookAtPosition = lookAtPosition;

        public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f)
        {
            lookAtWeight = weight;
            lookAtBodyWeight = bodyWeight;
            lookAtHeadWeight = headWeight;
            lookAtEyesWeight = eyesWeight;
            lookAtClampWeight = clampWeight;
        }

        /// <summary>Steps every enabled Animator on an active object that has a controller (after Update).</summary>
        internal static void UpdateAll(float dt)
        {
            foreach (Animator a in Object.Live.OfType<Animator>().ToArray())
                if (!a.IsDestroyed && a.isActiveAndEnabled && a.m_controller) a.Step(dt);
        }

        bool Running => !IsDestroyed && isActiveAndEnabled && m_runtime?.controller == m_controller;

        void Step(float dt)
        {
            Runtime r = R;
            for (int i = 0; i < r.layers.Length && Running; i++) StepLayer(r, i, dt);
            if (!Running) return;
            Messages.Call(gameObject, "OnAnimatorMove");
            ForCurrentStates(r, -1, (b, info, i) => b.OnStateMove(this, info, i));
            for (int i = 0; i < r.layers.Length && Running; i++)
            {
                if (!m_controller.layers[i].iKPass) continue;
                Messages.Call(gameObject, "OnAnimatorIK", i);
                ForCurrentStates(r, i, (b, info, layer) => b.OnStateIK(this, info, layer));
            }
        }

        void ForCurrentStates(Runtime r, int only, System.Action<StateMachineBehaviour, AnimatorStateInfo, int> call)
        {
            for (int i = 0; i < r.layers.Length && Running; i++)
            {
                if (only >= 0 && i != only) continue;
                LayerRun l = r.layers[i];
                if (l.state == null || !l.started) continue;
                foreach (StateMachineBehaviour b in Behaviours(i, l.state).ToArray()) call(b, Info(i, l.state, l.time), i);
                if (l.next != null)
                    foreach (StateMachineBehaviour b in Behaviours(i, l.next).ToArray()) call(b, Info(i, l.next, l.nextTime), i);
            }
        }

        void StepLayer(Runtime r, int i, float dt)
        {
            LayerRun l = r.layers[i];
            if (l.state == null) return;
            AnimatorState entered = null;
            if (!l.started)
            {
                l.started = true;
                entered = l.state;
                Enter(i, l.state, l.time);
            }

            float from = l.time;
            l.time += Advance(r, l.state, dt);
            FireEvents(r, i, l.state, from, l.time);
            // While a transition runs, no other transition is checked until it ends, unlike Unity,
            // which can interrupt a transition whose interruption source allows it.
            if (l.next != null)
            {
                float nextFrom = l.nextTime;
                l.nextTime += Advance(r, l.next, dt);
                FireEvents(r, i, l.next, nextFrom, l.nextTime);
                // The duration is counted in seconds here whatever the transition's fixed-duration
                // setting; Unity reads a non-fixed duration as a fraction of the source state's
                // length.
                l.transitionTime += dt;
                if (l.transitionTime >= l.transition.duration) Finish(i, l);
            }
            else
            {
                bool anyState = true;
                AnimatorStateTransition t = m_controller.layers[i].anyStateTransitions.FirstOrDefault(x => x.destination != l.state && CanTake(r, x, l.state, from, l.time));
                if (t == null)
                {
                    anyState = false;
                    t = l.state.transitions.FirstOrDefault(x => CanTake(r, x, l.state, from, l.time));
                }
                if (t != null)
                {
                    foreach (AnimatorCondition c in t.conditions)
                        if (r.parameterIndex.TryGetValue(StringToHash(c.parameter), out int p) && r.controller.parameters[p].type == AnimatorControllerParameterType.Trigger)
                            r.values[p] = 0f;
                    l.transition = t;
                    l.anyState = anyState;
                    l.next = t.destination;
                    // The destination always starts at time 0 in this stub, where Unity starts it
                    // at the transition's offset.
                    l.nextTime = 0f;
                    l.transitionTime = 0f;
                    entered = l.next;
                    Enter(i, l.next, 0f);
                    if (t.duration <= 0f) Finish(i, l);
                }
            }

            if (!Running) return;
            if (l.state != entered)
                foreach (StateMachineBehaviour b in Behaviours(i, l.state).ToArray()) b.OnStateUpdate(this, Info(i, l.state, l.time), i);
            if (l.next != null && l.next != entered)
                foreach (StateMachineBehaviour b in Behaviours(i, l.next).ToArray()) b.OnStateUpdate(this, Info(i, l.next, l.nextTime), i);
        }

        float Advance(Runtime r, AnimatorState s, float dt)
        {
            float speed = s.speed * (string.IsNullOrEmpty(s.speedParameter) ? 1f : Value(r, s.speedParameter));
            return dt * speed / (s.length > 0f ? s.length : 1f);
        }

        /// <summary>
        /// With an exit time below 1 the transition is open from that point of each loop; from 1 up, once the state
        /// has played that far.
        /// </summary>
        bool CanTake(Runtime r, AnimatorStateTransition t, AnimatorState s, float from, float to)
        {
            if (!t.hasExitTime && t.conditions.Count == 0) return false;
            if (t.hasExitTime)
            {
                float e = t.exitTime;
                bool reached = e >= 1f ? to >= e : to >= e && (to - Mathf.Floor(to) >= e || Mathf.Floor(to) > Mathf.Floor(from));
                if (!reached) return false;
            }
            foreach (AnimatorCondition c in t.conditions)
            {
                float v = Value(r, c.parameter);
                bool ok;
                switch (c.mode)
                {
                    case AnimatorConditionMode.If: ok = v != 0f; break;
                    case AnimatorConditionMode.IfNot: ok = v == 0f; break;
                    case AnimatorConditionMode.Greater: ok = v > c.threshold; break;
                    case AnimatorConditionMode.Less: ok = v < c.threshold; break;
                    case AnimatorConditionMode.Equals: ok = v == c.threshold; break;
                    default: ok = v != c.threshold; break;
                }
                if (!ok) return false;
            }
            return true;
        }

        void Enter(int i, AnimatorState s, float time)
        {
            foreach (StateMachineBehaviour b in Behaviours(i, s).ToArray()) b.OnStateEnter(this, Info(i, s, time), i);
        }

        void Finish(int i, LayerRun l)
        {
            AnimatorState old = l.state;
            float oldTime = l.time;
            l.state = l.next;
            l.time = l.nextTime;
            l.next = null;
            l.transition = null;
            foreach (StateMachineBehaviour b in Behaviours(i, old).ToArray()) b.OnStateExit(this, Info(i, old, oldTime), i);
        }

        /// <summary>
        /// Calls the events whose time the state passed in [from, to), every loop for a looping state; a layer at
        /// weight 0 (other than the first) fires none.
        /// </summary>
        void FireEvents(Runtime r, int i, AnimatorState s, float from, float to)
        {
            if (i > 0 && r.layers[i].weight <= 0f) return;
            foreach (AnimatorStateEvent e in s.events.ToArray())
            {
                bool hit = s.loop ? System.Math.Ceiling(to - e.normalizedTime) > System.Math.Ceiling(from - e.normalizedTime) : from <= e.normalizedTime && e.normalizedTime < to;
                if (!hit || !Running) continue;
                if (e.parameter == null) Messages.Call(gameObject, e.functionName);
                else Messages.Call(gameObject, e.functionName, e.parameter);
            }
        }
    }
}
