// Stand-in for DOTween's enums: Ease, LoopType, RotateMode, UpdateType.
namespace DG.Tweening
{
    /// <summary>
    /// Lacks DOTween's Flash, InFlash, OutFlash, InOutFlash and internal eases.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public enum UpdateType { Normal, Late, Fixed }
}
