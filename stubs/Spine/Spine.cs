// Stand-in for the Spine runtime (namespace Spine): Skeleton (its tint colour), AnimationState and
// TrackEntry, as DRSlot.cs uses them. Nothing is drawn: the state keeps which animation plays on
// each track and how far it has run.
using System.Collections.Generic;

namespace Spine
{
    public class Skeleton
    {
        public Skeleton()
        {
            R = 1;
            G = 1;
            B = 1;
            A = 1;
        }

        public float R { get; set; }

        public float G { get; set; }

        public float B { get; set; }

        public float A { get; set; }
    }

    public class TrackEntry
    {
        internal TrackEntry(int trackIndex, string animationName, bool loop)
        {
            TrackIndex = trackIndex;
            AnimationName = animationName;
            Loop = loop;
        }

        public int TrackIndex { get; private set; }

        public bool Loop { get; set; }

        /// <summary>
        /// Seconds the animation has run on its track.
        /// </summary>
        public float TrackTime { get; set; }

        internal string AnimationName { get; private set; }
    }

    public class AnimationState
    {
        private readonly List<TrackEntry> _tracks = new List<TrackEntry>();

        /// <summary>
        /// Plays the animation on the track from its start, replacing what played there.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (_tracks.Count <= trackIndex)
            {
                _tracks.Add(null);
            }
            TrackEntry entry = new TrackEntry(trackIndex, animationName, loop);
            _tracks[trackIndex] = entry;
            return entry;
        }

        internal void Update(float delta)
        {
            foreach (TrackEntry entry in _tracks)
            {
                if (entry != null)
                {
                    entry.TrackTime += delta;
                }
            }
        }
    }
}
