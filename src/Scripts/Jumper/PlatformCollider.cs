/*
 * Decides whether a raycast hit landed on a side of this collider that is marked as safe. Each
 * side has a flag, and the side is found by comparing the hit normal with the transform's local
 * axes.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class PlatformCollider : MonoBehaviour
{
    #region Safe Surfaces
    [Header("Safe Surfaces")]
    public bool up = true;
    public bool down = true;
    public bool left = true;
    public bool right = true;
    #endregion

    /// <summary>
    /// Each normal must lie within 0.1 degrees of an axis, so a 45 degree slope returns false
    /// whatever the flags are. Up is tested first, then down, right and left.
    /// </summary>
    public bool ValidateHit(RaycastHit2D hit)
    {
        Vector2 normal = hit.normal;

        if (Vector2.Angle(transform.up, normal) <= 0.1)
        {
            return up;
        }
        else  if (Vector2.Angle(-transform.up, normal) <= 0.1)
        {
            return down;
        }
        else if (Vector2.Angle(transform.right, normal) <= 0.1)
        {
            return right;
        }
        else if (Vector2.Angle(-transform.right, normal) <= 0.1)
        {
            return left;
        }

        return false;
    }
}
