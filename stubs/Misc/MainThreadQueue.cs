// Part of the stand-ins for the outside services (Facebook, Purchasing, BestHTTP): a queue of
// callbacks that run on the Player's main thread once per frame, after LateUpdate, as the real
// SDKs deliver their answers on a later frame. Work finished on other threads (HTTP) is posted
// here too. The engine hook is in MainThreadHook.cs.
using System;
using System.Collections.Generic;

namespace StandInServices
{
    internal static partial class MainThreadQueue
    {
        private static readonly object _lock = new object();
        private static List<Action> _pending = new List<Action>();
        private static bool _hooked;

        /// <summary>
        /// Runs the action on the main thread at the end of the next frame. Safe from any thread.
        /// </summary>
        public static void Post(Action action)
        {
            lock (_lock)
            {
                _pending.Add(action);
                if (!_hooked)
                {
                    _hooked = true;
                    HookEngine();
                }
            }
        }

        /// <summary>
        /// Runs what was posted before this call; what those actions post waits for the next
        /// frame.
        /// </summary>
        public static void RunPending()
        {
            List<Action> actions;
            lock (_lock)
            {
                if (_pending.Count == 0)
                {
                    return;
                }
                actions = _pending;
                _pending = new List<Action>();
            }
            foreach (Action action in actions)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        static partial void HookEngine();
    }
}
