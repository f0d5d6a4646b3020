// Stand-in for the Unity engine, written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The host API: what Unity's player loop does, run by the start and the tests.</summary>
    public static class Engine
    {
        class InvokeEntry { public MonoBehaviour owner; public string method; public float at, repeat; }

        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();

        /// <summary>The length of one frame in seconds.</summary>
        public static float FrameTime = 1f / 60f;

        public static event Action BeforeFrame, AfterFrame, OnReset;

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static void Seconds(float seconds) => Frames(Mathf.Max(1, Mathf.CeilToInt(seconds / FrameTime - 1e-4f)));

        public static void Frame()
        {
            BeforeFrame?.Invoke();
            Input.BeginFrame();
            Time.frameCount++;
            // Time moves by the fixed FrameTime every frame, however long the frame really took,
            // whereas Unity measures the real length of each frame.
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            Time.frameDelta = FrameTime * Time.timeScale;
            Time.frameTime += Time.frameDelta;
            Lifecycle.RunStarts();
            // Fixed steps catch up with frame time with no cap, unlike Unity, which clamps a
            // frame's advance to Time.maximumDeltaTime; so a 0.5 second frame with fixedDeltaTime
            // 0.02 runs 25 steps before Update.
            while (Time.fixedDeltaTime > 0 && Time.fixedNow + Time.fixedDeltaTime <= Time.frameTime + 1e-5f)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Lifecycle.CallAll("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Resume(c => c.waitingFor is WaitForFixedUpdate);
                Time.inFixedStep = false;
            }
            Lifecycle.RunStarts();
            Lifecycle.CallAll("Update");
            RunInvokes();
            int frame = Time.frameCount;
            Resume(c => c.lastFrame != frame && (c.waitingFor == null
                || c.waitingFor is WaitForSeconds && Time.time >= c.resumeAt
                || c.waitingFor is Coroutine other && other.done
                || c.waitingFor is AsyncOperation op && op.isDone));
            UnityEngine.AI.NavMeshAgent.UpdateAll(Time.deltaTime);
            Animator.UpdateAll(Time.deltaTime);
            Lifecycle.CallAll("LateUpdate");
            Resume(c => c.waitingFor is WaitForEndOfFrame);
            foreach (var p in pendingDestroy.ToArray())
                if (p.at <= Time.time + 1e-5f)
                {
                    pendingDestroy.Remove(p);
                    Lifecycle.DestroyNow(p.obj);
                }
            if (Time.frameCount % 120 == 0) Object.CompactLive();
            AfterFrame?.Invoke();
        }

        /// <summary>Destroys every object at once and resets time and the engine's registries.</summary>
        public static void Reset()
        {
            foreach (GameObject g in Object.Live.OfType<GameObject>().Where(g => g.transform.parent == null).ToArray())
                Lifecycle.DestroyNow(g);
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            Lifecycle.Reset();
            Object.CompactLive();
            Time.Reset();
            OnReset?.Invoke();
        }

        /// <summary>Destroys at once every root object that is not kept by DontDestroyOnLoad.</summary>
        public static void UnloadScene()
        {
            foreach (GameObject g in Object.Live.OfType<GameObject>().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray())
                Lifecycle.DestroyNow(g);
        }

        internal static void ScheduleDestroy(Object obj, float t) => pendingDestroy.Add((obj, Time.time + t));

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToArray())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && ready(c)) Step(c);
        }

        static void Step(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            while (!co.done)
            {
                if (co.owner.IsDestroyed || co.stack.Count == 0) { Finish(co); return; }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested && !(top is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.waitingFor = y is YieldInstruction ? y : null;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (InvokeEntry i in invokes.ToArray())
            {
                if (i.owner.IsDestroyed) { invokes.Remove(i); continue; }
                if (Time.time + 1e-5f < i.at || !invokes.Contains(i)) continue;
                if (i.repeat < 0) invokes.Remove(i);
                else i.at += Mathf.Max(i.repeat, 1e-4f);
                if (!Messages.Invoke(i.owner, i.method, null, out _)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }
    }
}
