// Stand-in for the UnityEngine.Animations and UnityEngine.Playables namespaces. src/ only names
// them in using directives (CDailyStampUnit.cs); one small type each makes the namespaces exist.
namespace UnityEngine.Animations
{
    [System.Flags]
    public enum Axis
    {
        None = 0,
        X = 1,
        Y = 2,
        Z = 4
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }
}
