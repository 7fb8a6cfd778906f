/*
 * Extends the jumper by recording which collider the latest jump target was found on.
 * FindJumpTarget reuses the base search and updates that record after every search.
 */
using UnityEngine;
using DG.Tweening;

public class SlidingJumper : Jumper {

    [Header("Sliding")]
    public float baseSlidingLength = 1f;
    public float slideTime = 0.25f;
    public Ease slidingEasingFunction;

    [ReadOnly]
    public bool isSliding;
    Collider2D latestCollider;

    #region Sliding
    protected override void JumpTo(Transform jumpTarget, Platform platform)
    {
        base.JumpTo(jumpTarget, platform);
        if (_jumpSequence == null) return;
    }

    protected override Transform FindJumpTarget(Platform platform, RaycastHit2D hit)
    {
        Transform jumpTarget = base.FindJumpTarget(platform, hit);
        
        if (jumpTarget != null)
        {
            // The stored collider is cleared whenever no target is found, so it never points at an
            // earlier hit.
            latestCollider = hit.collider;
        }
        else
        {
            latestCollider = null;
        }

        return jumpTarget;
    }

    #endregion
}
