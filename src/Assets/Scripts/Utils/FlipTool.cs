/*
 * Turns a set of transforms to face left or right from an aim direction, either by mirroring
 * chosen scale axes or by rotating 180 degrees around y. LookingLeft holds the logical facing, and
 * CheckFlipAim calls Flip only when the aim crosses a tolerance band around 90 degrees.
 */
using System;
using UnityEngine;

[Serializable]
public class FlipTool
{
    public Transform[] flippingBodiesX;

    public Transform[] flippingBodiesY;

    public Transform[] flippingBodiesZ;

    public Transform[] flippingBodies180RotY;

    public bool inverted;

    [Space]
    public float angleTolerance = 5f;

    public bool LookingLeft { get; private set; }

    public void CheckFlipAim(Transform origin, Vector2 direction)
    {
        float bulletAngle = Vector2.Angle(direction, origin.right);

        // Dead band: with angleTolerance 5, a right-facing tool flips above 95 degrees and a
        // left-facing one flips back below 85, so aim near vertical does not jitter.
        if (LookingLeft && bulletAngle < (90f - angleTolerance))
        {
            Flip(!LookingLeft);
        }
        else if (!LookingLeft && bulletAngle > (90f + angleTolerance))
        {
            Flip(!LookingLeft);
        }
    }

    void Flip(bool toLeft)
    {
        LookingLeft = toLeft;

        // inverted swaps only the visual result; LookingLeft keeps the logical direction.
        if (inverted)
            toLeft = !toLeft;

        for (int i = 0, j = flippingBodiesX.Length; i < j; i++)
        {
            var transform = flippingBodiesX[i];
            var scale = transform.localScale;
            // Scale is set to exactly -1 or 1, replacing any other magnitude on that axis.
            scale.x = toLeft ? -1 : 1;
            transform.localScale = scale;
        }

        for (int i = 0, j = flippingBodiesY.Length; i < j; i++)
        {
            var transform = flippingBodiesY[i];
            var scale = transform.localScale;
            scale.y = toLeft ? -1 : 1;
            transform.localScale = scale;
        }

        for (int i = 0, j = flippingBodiesZ.Length; i < j; i++)
        {
            var transform = flippingBodiesZ[i];

            var scale = transform.localScale;
            scale.z = toLeft ? -1 : 1;
            transform.localScale = scale;
        }

        for (int i = 0, j = flippingBodies180RotY.Length; i < j; i++)
        {
            var transform = flippingBodies180RotY[i];
            Vector3 euler180 = transform.localRotation.eulerAngles;
            euler180.y = toLeft ? 180 : 0;
            transform.localRotation = Quaternion.Euler(euler180);
        }
    }
}
