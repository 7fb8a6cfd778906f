/*
 * Picks the mover's tween: DOLocalMove when localMovement is set, otherwise the world-space
 * DOMove.
 */
using UnityEngine;
using DG.Tweening;

public partial class MovementRotationInfinite
{
    private MovingFunction MoveFunc(Transform mover)
    {
        if (localMovement)
            return mover.DOLocalMove;
        else
            return mover.DOMove;
    }
}
