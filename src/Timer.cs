/*
 * Coroutine helpers for Unity callbacks. Each helper returns an IEnumerator for the caller to run,
 * for example with StartCoroutine, and runs the action after a scaled delay, after a real-time
 * delay, or at the end of the frame.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    public class Timer
    {
        public Text timeText;

        public static IEnumerator Start(float duration, Action callback)
        {
            return Start(duration, false, callback);
        }

        /// <summary>
        /// When repeat is true, the loop runs forever and calls back once every duration seconds.
        /// </summary>
        public static IEnumerator Start(float duration, bool repeat, Action callback)
        {
            do
            {
                yield return new WaitForSeconds(duration);
                if (callback != null) callback();
            } while (repeat);
        }

        /// <summary>
        /// Polls unscaled real time every frame, so a time scale of zero does not stall it.
        /// </summary>
        public static IEnumerator StartRealtime(float time, Action callback)
        {
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < start + time)
            {
                yield return null;
            }

            if (callback != null) callback();

        }

        public static IEnumerator NextFrame(Action callback)
        {
            yield return new WaitForEndOfFrame();
            if (callback != null) callback();
        }

    }
}
