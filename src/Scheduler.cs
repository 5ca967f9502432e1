/*
 * Runs timed callbacks from a single MonoBehaviour that survives scene loads. Each entry is keyed
 * by a string and tied to a target object. Every frame, Update subtracts the frame time from each
 * entry's countdown. When it reaches zero, the callback gets the time gathered since the last
 * call. One-shot entries are then removed and repeating ones restart from their interval. Schedule
 * rejects duplicate keys, and entries can be removed by key or by target.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

namespace SytaTo
{
    public class Scheduler : MonoBehaviour
    {
        private const string LOG_TAG = "Scheduler";
        private static bool dispose = false;
        private static Scheduler instance = null;
        private Dictionary<string, SchedulerItem> schedulers = new Dictionary<string, SchedulerItem>();

        public Scheduler()
        {
        }

        /// <summary>
        /// Returns the cached instance, or else an existing Scheduler in the scene, or else a new
        /// one added to a new GameObject.
        /// </summary>
        public static Scheduler Instance
        {
            get
            {
                if (instance != null)
                {
                    return instance;
                }

                instance = FindObjectOfType(typeof(Scheduler)) as Scheduler;
                if (instance == null)
                {
                    GameObject go = new GameObject("_GalvoRo_Scheduler_");
                    instance = go.AddComponent(typeof(Scheduler)) as Scheduler;
                }

                return instance;
            }
        }

        /// <summary>
        /// True when no instance exists or the dispose flag is set.
        /// </summary>
        public static bool IsDispose
        {
            get
            {
                if (instance == null)
                {
                    return true;
                }

                return dispose;
            }
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }

            // Keeps the scheduler and its entries alive when a new scene loads.
            DontDestroyOnLoad(this);
        }

        // Update is called once per frame
        void Update()
        {
            try
            {
                float deltaTime = Time.deltaTime;

                if (dispose) {
                    return;
                }

                Dictionary<string, SchedulerItem>.Enumerator it = new Dictionary<string, SchedulerItem>(schedulers).GetEnumerator();
                KeyValuePair<string, SchedulerItem> item;
                List<string> removeKeys = new List<string>();
                
                while (it.MoveNext())
                {
                    item = it.Current;
                    SchedulerItem scheduler = item.Value;
                    SchedulerItem current;
                    // Skips entries that a callback earlier this frame removed or replaced under
                    // the same key.
                    if (!schedulers.TryGetValue(item.Key, out current) || current != scheduler)
                    {
                        continue;
                    }
                    
                    // Example: delay 0.5 with 0.2-second frames leaves 0.3, then 0.1, then -0.1.
                    // The callback then fires with 0.6.
                    scheduler.nextTime = scheduler.nextTime - deltaTime;
                    scheduler.deltaTime = scheduler.deltaTime + deltaTime;
                    if (scheduler.nextTime <= 0)
                    {
                        // The loop runs over a copy, so a callback may change the schedule; an
                        // exception from one callback is logged and the other items still run.
                        try
                        {
                            scheduler.callback(scheduler.deltaTime);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                        
                        if (scheduler.type == SchedulerType.ONCE)
                        {
                            // One-shot keys are collected and removed after the loop.
                            removeKeys.Add(scheduler.key);
                        }
                        else
                        {
                            // With interval 0, as ScheduleUpdate uses, a repeating entry fires
                            // again on every later frame.
                            scheduler.nextTime = scheduler.interval;
                            scheduler.deltaTime = 0;
                        }
                    }
                }

                int removeCount = removeKeys.Count;
                if (removeCount > 0)
                {
                    for (int i = 0; i < removeCount; i++)
                    {
                        schedulers.Remove(removeKeys[i]);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Sets the dispose flag and empties the schedule. After that Update does nothing and
        /// Schedule and Unschedule return false.
        /// </summary>
        void OnDestory()
        {
            dispose = true;
            schedulers.Clear();
        }

        /// <summary>
        /// Joins a new GUID and TimeUtil.CurrentMilliSecond() so one-shot entries get distinct
        /// keys.
        /// </summary>
        private string GenerateKey()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat("{0}_{1}", System.Guid.NewGuid().ToString(), TimeUtil.CurrentMilliSecond());
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Repeats every frame after the delay, under a key the caller chooses.
        /// </summary>
        public bool ScheduleUpdate(Action<float> callback, object target, float delay, String key)
        {
            return Schedule(callback, target, 0, delay, SchedulerType.REPEAT, key);
        }

        public bool ScheduleOnce(Action<float> callback, object target, float delay)
        {
            String key = GenerateKey();

            return Schedule(callback, target, 0, delay, SchedulerType.ONCE, key);
        }

        /// <summary>
        /// Refuses when disposed, when callback, target or key is null, or when the key is taken,
        /// in which case the existing entry is kept. The first call comes after delay seconds.
        /// </summary>
        public bool Schedule(Action<float> callback, object target, float interval, float delay, SchedulerType type, string key)
        {
            if (dispose)
            {
                return false;
            }

            if (callback == null || target == null || key == null)
            {
                return false;
            }

            if (schedulers.ContainsKey(key))
            {
                return false;
            }

            SchedulerItem item = new SchedulerItem();
            item.callback = callback;
            item.target = target;
            item.interval = interval;
            item.delay = delay;
            item.type = type;
            item.key = key;
            item.nextTime = item.delay;
            item.deltaTime = 0f;
            schedulers.Add(item.key, item);

            return true;
        }

        public bool Unschedule(String key)
        {
            if (dispose)
            {
                return false;
            }

            return schedulers.Remove(key);
        }

        /// <summary>
        /// Removes every entry whose target is this exact object. Keys are gathered first because
        /// removing during enumeration of a Dictionary throws. It returns true if any entry was
        /// removed.
        /// </summary>
        public bool Unschedule(object target)
        {
            if (dispose)
            {
                return false;
            }

            if (target == null)
            {
                return false;
            }

            bool result = false;
            List<String> removeKeys = new List<String>();

            Dictionary<string, SchedulerItem>.Enumerator it = schedulers.GetEnumerator();
            while (it.MoveNext())
            {
                KeyValuePair<string, SchedulerItem> item = it.Current;
                if (item.Value.target == target)
                {
                    removeKeys.Add(item.Value.key);
                }
            }

            int removeCount = removeKeys.Count;

            if (removeCount > 0)
            {
                result = true;
                for (int i = 0; i < removeCount; i++)
                {
                    schedulers.Remove(removeKeys[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// True only if the key exists and its target is the same object. A null key makes
        /// TryGetValue throw ArgumentNullException.
        /// </summary>
        public bool IsScheduled(string key, object target)
        {
            SchedulerItem item = null;
            schedulers.TryGetValue(key, out item);

            if (item == null)
            {
                return false;
            }

            if (item.target == target)
            {
                return true;
            }

            return false;
        }
    }
}
