/*
 * Moves the object to a point found by a 2D raycast instead of a fixed destination. The ray's
 * origin and direction can follow the transform's position and rotation, and a rotated offset can
 * be added to the result. The scene view draws the same ray, and GetDestinationPosition uses the
 * same helpers to turn it into the destination.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

/// <summary>
/// See on scene the Result By Raycast
/// </summary>
public class MovementRotationRayCastDestination : MovementRotation
{
	#region Variables

	[Header("Raycast: All position destination is overrided by this result")]
    public LayerMask layer;
    public Vector2 origin, direction = Vector2.up;
    public bool directionRelativeToRotation = true;
    public bool originRelativeToPosition = true;
    public float raycastDistance = 20;

    public Vector2 resultRotatedOffset;
    /// <summary>
    /// after raycast add origin relative vector that was used to raycast
    /// </summary>
    public bool addOriginOffsetToDestinationResult = true;

	#endregion
	#region override functions

    protected override void Reset()
    {
        base.Reset();
        // This is set after base.Reset so the base defaults cannot overwrite it.
        disableRotation = true;
    }
	#endregion

	public void OnDrawGizmosSelected()
	{
        //draw the ray if selected

        Gizmos.color = Color.cyan;
        Vector2 dir = GetRaycastDirection().normalized;
        Vector2 ori = GetRaycastOrigin();
        // This uses the same origin and direction helpers as GetDestinationPosition, so the cyan
        // ray and sphere show what the movement will hit.
        Gizmos.DrawRay(ori, dir * raycastDistance);
        Gizmos.DrawSphere(Physics2D.Raycast(ori, dir, raycastDistance, layer.value).point, 1f);

        Gizmos.color = Color.magenta;
        Gizmos.DrawLine(transform.position, GetRotatedResultOffset() + transform.position);

    }

    #region core metodos
    protected override Vector3 GetDestinationPosition()
    {
        Vector2 raycastDirect = GetRaycastDirection().normalized;
        Vector2 ori = GetRaycastOrigin();
        RaycastHit2D hit = Physics2D.Raycast(ori, raycastDirect, raycastDistance, layer.value);
        // If nothing is hit, the far end of the ray is used, so there is always a destination
        // within raycastDistance.
        Vector2 hitPoint = hit.collider != null ? hit.point : ori + raycastDirect * raycastDistance;
        // Only the ray's displacement is applied to the current position. For example, with
        // position (0,0), origin (0,1), direction up and a hit at (0,5), this gives (0,4).
        Vector3 result = (Vector3)(hitPoint - ori) + transform.position;

        if (addOriginOffsetToDestinationResult)
        {
            // Adding (origin minus position) makes the result the hit point itself. In the example
            // above, (0,4) becomes (0,5).
            result += (Vector3)ori - transform.position;
        }
        if(resultRotatedOffset != Vector2.zero)
        {
            result += GetRotatedResultOffset();
        }
        return result;
    }


    protected virtual Vector2 GetRaycastOrigin()
    {
        // When relative, origin is a local offset: it is rotated with the transform and then
        // placed at the transform's position. Otherwise it is a world point.
        return originRelativeToPosition ? (Vector2)(transform.rotation * origin) + (Vector2)transform.position : origin;
    }
    protected virtual Vector2 GetRaycastDirection()
    {
        return directionRelativeToRotation ? (Vector2)(transform.rotation * direction) : direction;
    }
    protected virtual Vector3 GetRotatedResultOffset()
    {
        return transform.rotation * (Vector3)resultRotatedOffset;
    }
    #endregion
}
