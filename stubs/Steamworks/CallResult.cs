// Stand-in for Steamworks.NET, written from this project's callers: a local signed-in Steam user.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    /// <summary>Hands the result of the call it was last set to to its function, with bIOFailure false.</summary>
    public sealed class CallResult<T>
    {
        Action<T, bool> func;
        ulong call;

        CallResult(Action<T, bool> func) { this.func = func; }

        public static CallResult<T> Create(Action<T, bool> func = null) => new CallResult<T>(func);

        /// <summary>Waits for this call instead of the one set before; a func given here replaces the one given before.</summary>
        public void Set(SteamAPICall_t hAPICall, Action<T, bool> func = null)
        {
            if (func != null) this.func = func;
            if (call != 0) CallResults.Forget(call);
            call = hAPICall.m_SteamAPICall;
            CallResults.Listen(call, result =>
            {
                call = 0;
                this.func?.Invoke((T)result, false);
            });
        }
    }

    /// <summary>The results of calls, run at the end of the first frame that starts after the call, as the client's callbacks run once a frame; a result that no CallResult waits for is dropped.</summary>
    static class CallResults
    {
        static readonly List<(ulong call, int frame, object result)> ready = new List<(ulong, int, object)>();
        static readonly Dictionary<ulong, Action<object>> listeners = new Dictionary<ulong, Action<object>>();
        static ulong lastCall;

        static CallResults()
        {
            Engine.AfterFrame += Run;
            Engine.OnReset += Reset;
        }

        internal static SteamAPICall_t Post(object result)
        {
            ready.Add((++lastCall, Time.frameCount, result));
            return new SteamAPICall_t(lastCall);
        }

        internal static void Listen(ulong call, Action<object> listener) => listeners[call] = listener;

        internal static void Forget(ulong call) => listeners.Remove(call);

        internal static void Reset()
        {
            ready.Clear();
            listeners.Clear();
        }

        static void Run()
        {
            var due = ready.FindAll(r => r.frame < Time.frameCount);
            ready.RemoveAll(r => r.frame < Time.frameCount);
            foreach (var (call, _, result) in due)
                if (listeners.Remove(call, out Action<object> listener))
                    listener(result);
        }
    }
}
