// Stand-in for the Unity engine, written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public float waitTime { get; set; }
        /// <summary>
        /// Here the end is fixed when the object is built, so a later change to waitTime does
        /// nothing; Unity reads waitTime when the wait starts.
        /// </summary>
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    /// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float resumeAt;
        internal int lastFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }
    }

    /// <summary>A background operation (scene or bundle load) that a coroutine can wait for.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal Func<float> progressSource;
        internal Action onActivate;
        bool m_done;

        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public float progress => m_done ? 1f : progressSource?.Invoke() ?? 0f;
        public bool isDone => m_done;
        /// <summary>
        /// A handler added after Finish never runs here; Unity calls it at once if the operation is
        /// already done.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            if (m_done) return;
            m_done = true;
            onActivate?.Invoke();
            completed?.Invoke(this);
        }
    }
}
