/*
 * Runs work queued from any thread on Unity's main thread and ties the EventDispatcher's lifetime
 * to this component. PerformUnityThread appends actions to a static list under a lock; Update
 * drains that list once per frame and runs the actions outside the lock. OnDestroy disposes the
 * dispatcher and stops further queuing.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using System;

namespace SytaTo
{
	public class EventManager : MonoBehaviour
    {
		public static EventManager instance;

		private static object _performLock = new object();
		private const long LOCK_WAIT_TIME = 5;

		private EventDispatcher dispatcher = null;
		private static List<Action> performList = new List<Action>();
		private static bool dispose = false;

		public static EventManager Instance
		{
			get
			{
				if(instance != null)
				{
					return instance;
				}

				// An EventManager already in the scene is reused before a new GameObject is
				// created.
				instance = FindObjectOfType(typeof(EventManager)) as EventManager;
				if(instance == null)
				{
					GameObject obj = new GameObject("_EventManager_");
                    instance = obj.AddComponent(typeof(EventManager)) as EventManager;
				}

				return instance;
			}
		}

		private void Awake()
		{
			if(instance == null)
			{
				instance = this;
            }

			dispatcher = EventDispatcher.Instance;

            DontDestroyOnLoad(this);
		}

		private void Update()
		{
			RunPerformUnityThread();
		}

        private void RunPerformUnityThread()
        {
			List<Action> copyList = null;

			// If the lock is not obtained within 5 milliseconds, this frame runs nothing and the
			// queued actions wait for a later frame.
			if (Monitor.TryEnter(_performLock, TimeSpan.FromMilliseconds(LOCK_WAIT_TIME))) {
                try {
					if (!dispose && performList.Count > 0)
					{
						copyList = new List<Action>();
						copyList.AddRange(performList);
						performList.Clear();
					}
                } finally {
                    Monitor.Exit(_performLock);
                }
            }

			// Actions run after the lock is released, so an action may queue more work, and that
			// work runs on the next frame.
			if (copyList != null && copyList.Count > 0) {
				foreach (Action action in copyList)
				{
					if (action != null) {
						action();
					}
                }
			}
        }

		public static void PerformUnityThread(Action action)
		{
			if (action == null) {
				return;
			}

			lock(_performLock)
			{
				if (dispose) {
					return;
				}

				performList.Add(action);
			}

		}

		private void OnDestroy()
		{
			if (dispatcher != null) {
				dispatcher.Dispose();
				dispatcher = null;
			}

			lock(_performLock)
			{
				dispose = true;
				performList.Clear();
			}
		}
    }
}
