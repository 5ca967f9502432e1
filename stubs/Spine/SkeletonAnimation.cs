// Stand-in for Spine's Unity runtime (Spine.Unity): the SkeletonAnimation component with its
// AnimationState and skeleton, and the colour extensions on Skeleton, as DRSlot.cs uses them.
// Each frame the animation state runs on by the frame's time.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        private Spine.AnimationState _state;
        private Skeleton _skeleton;

        public Spine.AnimationState AnimationState
        {
            get
            {
                if (_state == null)
                {
                    _state = new Spine.AnimationState();
                }
                return _state;
            }
        }

        public Skeleton skeleton
        {
            get
            {
                if (_skeleton == null)
                {
                    _skeleton = new Skeleton();
                }
                return _skeleton;
            }
        }

        void Awake()
        {
            // A fresh state for each component, a copy made by Instantiate included.
            _state = new Spine.AnimationState();
            _skeleton = new Skeleton();
        }

        void Update()
        {
            AnimationState.Update(Time.deltaTime);
        }
    }

    public static class SkeletonExtensions
    {
        public static Color GetColor(this Skeleton skeleton)
        {
            return new Color(skeleton.R, skeleton.G, skeleton.B, skeleton.A);
        }

        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.R = color.r;
            skeleton.G = color.g;
            skeleton.B = color.b;
            skeleton.A = color.a;
        }
    }
}
