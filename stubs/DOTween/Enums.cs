// Stands in for DOTween's enums (DG.Tweening.Ease, LoopType, RotateMode, PathType, PathMode).
// Every Ease value is accepted; the stand-in moves all of them linearly (see EaseManager).
namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash,
        INTERNAL_Zero,
        INTERNAL_Custom
    }

    // Incremental loops are played as Restart loops.
    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd
    }

    // The path is followed through its waypoints in straight segments, whatever the type.
    public enum PathType
    {
        Linear,
        CatmullRom,
        CubicBezier
    }

    public enum PathMode
    {
        Ignore,
        Full3D,
        TopDown2D,
        Sidescroller2D
    }
}
