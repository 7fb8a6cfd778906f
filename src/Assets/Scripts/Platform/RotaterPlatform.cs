/*
 * Turns a platform about its local z axis in fixed steps, with a separate tilt-and-shake bump on
 * another transform, by overriding tween hooks of DiscreteReactivePlatform. rotatedAmount tracks
 * the target angle across moves, and currentBump records the direction of the running bump so that
 * ShouldRestartBump can react when the direction changes.
 */
using UnityEngine;
using DG.Tweening;

public class RotaterPlatform : DiscreteReactivePlatform {

    /// <summary>
    /// Applied only when moveAmount is exactly 180. A 180-degree target is equally far both ways,
    /// so the tween aims 0.5 short to set the turning direction, and the rest is snapped on kill.
    /// </summary>
    public const float unperfectRotationAmountOffset = 0.5f;

    [Header("About the rotation")]
    public Transform toRotateMove;
    public Transform toRotateBump;
    public BumpData bumpStyle;
    [System.Serializable]
    public class BumpData
    {
        public float bumpInDuration = 0.2f;
        public float bumpShakeDuration = 0.25f;
        public float bumpShakeAmount = 5f;
        public int bumpShakeVibrato = 200;
        public float bumpShakeRandomness = 45f;
        public float bumpAmount = 10f;
    }
    /// <summary>
    /// Target z angle in degrees, seeded in Awake. C# % keeps the sign, so it stays within -360 to
    /// 360, e.g. 0 - 90 gives -90.
    /// </summary>
    [ReadOnly] public float rotatedAmount;
    public Ease bumpEaseIn = Ease.InSine;
    public Ease bumpEaseOut = Ease.InSine;
    public Ease moveEase = Ease.OutCirc;
    public float moveAmount = 90;
    public float moveDuration = 0.2f;

    /// <summary>
    /// None means no bump is in progress.
    /// </summary>
    DirectionRotation currentBump = DirectionRotation.None;

    protected override void Awake()
    {
        base.Awake();
        rotatedAmount = toRotateMove.localRotation.eulerAngles.z;
    }

    void Reset()
    {
        toRotateMove = this.transform;
        toRotateBump = this.transform;
    }

    #region Rotation
    protected override void BackToRestBumpPosition()
    {
        toRotateBump.localRotation = Quaternion.identity;
    }

    protected override Tween TweenInBump(ForceInfo info, TweenCallback onBumpEnd = null)
    {
        // Stored even when the direction is None, so ShouldRestartBump compares against the latest
        // force.
        currentBump = info.rotation;
        Sequence seq = DOTween.Sequence();
        switch (currentBump)
        {
            case DirectionRotation.Clockwise:
                seq.Append(toRotateBump.DOLocalRotate(Vector3.forward * bumpStyle.bumpAmount, bumpStyle.bumpInDuration)
                    .SetEase(bumpEaseIn)
                    );
                break;
            case DirectionRotation.Counter_Clockwise:
                seq.Append(toRotateBump.DOLocalRotate(Vector3.forward * -bumpStyle.bumpAmount, bumpStyle.bumpInDuration)
                    .SetEase(bumpEaseIn)
                    );
                break;
            default:
                return null;
        }
        // onBumpEnd fires once the tilt-in finishes and before the shake starts.
        seq.AppendCallback(onBumpEnd);
        seq.Append(toRotateBump.DOShakeRotation(
                bumpStyle.bumpShakeDuration,
                Vector3.forward * bumpStyle.bumpShakeAmount,
                bumpStyle.bumpShakeVibrato,
                bumpStyle.bumpShakeRandomness
        )
        .SetLoops(1000)
        );

        return seq;
    }

    protected override Tween TweenOutBump(ForceInfo info)
    {
        currentBump = DirectionRotation.None;
        return toRotateBump.DOLocalRotate(Vector3.zero, bumpStyle.bumpInDuration)
            .SetEase(bumpEaseOut);
    }

    protected override bool ShouldRestartBump(ForceInfo info)
    {
        // Restarts, for example, when a clockwise bump is followed by a counter-clockwise force.
        return base.ShouldRestartBump(info) || currentBump != info.rotation;
    }

    protected override Tween TweenMove (ForceInfo info)
	{
        bool specialMove = moveAmount==180f;
        float rotationAmount = moveAmount;

        if (specialMove) {
            rotationAmount -= unperfectRotationAmountOffset;
        }
        
        switch (info.rotation) {
            case DirectionRotation.Clockwise:
                rotatedAmount = (rotatedAmount + rotationAmount) % 360f;
                break;
            case DirectionRotation.Counter_Clockwise:
                rotatedAmount = (rotatedAmount - rotationAmount) % 360f;
                break;
            default:
                // Any other direction leaves rotatedAmount unchanged and gives no tween.
                return null;
        }
        Tweener tw = toRotateMove.DOLocalRotate(Vector3.forward * rotatedAmount, moveDuration)
            .SetEase(moveEase);
        if (specialMove) {
            switch (info.rotation) {
                case DirectionRotation.Clockwise:
                    rotatedAmount = (rotatedAmount + unperfectRotationAmountOffset) % 360f;
                    break;
                case DirectionRotation.Counter_Clockwise:
                    rotatedAmount = (rotatedAmount - unperfectRotationAmountOffset) % 360f;
                    break;
            }
            // OnKill also runs when the tween completes under DOTween's default auto-kill, so the
            // exact angle is always applied in the end.
            tw.OnKill(() => {
                toRotateMove.localRotation = Quaternion.Euler(0f, 0f, rotatedAmount);
            });
        }
        return tw;
	}
    #endregion
}
