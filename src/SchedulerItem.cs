/*
 * Holds one scheduled entry's settings, with nextTime counting down to the next call and deltaTime
 * gathering elapsed time.
 */
using UnityEngine;
using System;

namespace SytaTo
{
    class SchedulerItem
    {
        public String key;
        public Action<float> callback;
        public float delay = 0;
        public float interval = 0;
        public SchedulerType type = SchedulerType.ONCE;
        public object target;
        public float nextTime;
        public float deltaTime;

        public SchedulerItem()
        {
        }
    }
}
