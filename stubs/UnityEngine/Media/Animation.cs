// Stand-in for UnityEngine.Animator, Animation, AnimationClip, AnimationCurve, Keyframe and
// ParticleSystem. Nothing is animated or drawn: they keep the state and parameters they are
// given. Animator.StatePlayed tells the host which state an animator was told to play or which
// trigger was set, so it can raise the animation events the missing clips would have raised.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Raised with the animator and the state name on Play, with the trigger name on
        // SetTrigger, and with the parameter name on SetInteger (the states some animators go to
        // by an integer).
        public static event Action<Animator, string> StatePlayed;

        Dictionary<string, object> parameterValues;
        // The animator whose table the values are (Instantiate copies fields as they are).
        Animator parametersOwner;

        Dictionary<string, object> parameters
        {
            get
            {
                if (!ReferenceEquals(parametersOwner, this))
                {
                    parameterValues = parameterValues == null
                        ? new Dictionary<string, object>()
                        : new Dictionary<string, object>(parameterValues);
                    parametersOwner = this;
                }
                return parameterValues;
            }
        }

        public float speed { get; set; } = 1f;

        // The state last asked for with Play, and the normalized time it was asked at.
        public string currentState { get; private set; }
        public float currentStateTime { get; private set; }

        public bool isInitialized
        {
            get { return gameObject != null && gameObject.activeInHierarchy; }
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            currentState = stateName;
            currentStateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            Raise(stateName);
        }

        public void StopPlayback()
        {
        }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            Raise(name);
        }

        public void ResetTrigger(string name)
        {
            parameters[name] = false;
        }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public void SetInteger(string name, int value)
        {
            parameters[name] = value;
            Raise(name);
        }

        public void SetFloat(string name, float value)
        {
            parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            object v;
            return parameters.TryGetValue(name, out v) && v is bool && (bool)v;
        }

        public int GetInteger(string name)
        {
            object v;
            return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0;
        }

        public float GetFloat(string name)
        {
            object v;
            return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f;
        }

        void Raise(string name)
        {
            Action<Animator, string> handler = StatePlayed;
            if (handler != null)
            {
                handler(this, name);
            }
        }
    }

    public class AnimationClip : Object
    {
    }

    // The legacy animation component.
    public class Animation : Behaviour
    {
        bool playing;

        public AnimationClip clip { get; set; }

        public bool isPlaying
        {
            get { return playing; }
        }

        public bool Play()
        {
            playing = clip != null;
            return playing;
        }

        public bool Play(string animation)
        {
            playing = true;
            return true;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [System.Serializable]
    public class AnimationCurve
    {
        Keyframe[] curveKeys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])curveKeys.Clone(); }
            set
            {
                curveKeys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(curveKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        // Straight lines between the keys; the first and last values hold outside them.
        public float Evaluate(float time)
        {
            if (curveKeys.Length == 0)
            {
                return 0f;
            }
            if (time <= curveKeys[0].time)
            {
                return curveKeys[0].value;
            }
            for (int i = 1; i < curveKeys.Length; i++)
            {
                Keyframe a = curveKeys[i - 1];
                Keyframe b = curveKeys[i];
                if (time <= b.time)
                {
                    float span = b.time - a.time;
                    float t = span > 0f ? (time - a.time) / span : 1f;
                    return a.value + (b.value - a.value) * t;
                }
            }
            return curveKeys[curveKeys.Length - 1].value;
        }
    }

    public class ParticleSystem : Component
    {
        bool playing;
        bool looping = true;

        public bool isPlaying
        {
            get { return playing; }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Clear()
        {
        }

        // A view on the system's main settings: setting through a copy changes the system.
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool loop
            {
                get { return system.looping; }
                set { system.looping = value; }
            }
        }
    }
}
