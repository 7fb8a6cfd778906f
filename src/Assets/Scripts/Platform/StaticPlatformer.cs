/*
 * A platformer that never moves. At the end of its first frame it raycasts down along its own up
 * axis and moves to the hit point, optionally turning up to the surface normal. It then takes the
 * hit's parent Platform as ground and reports a non-moving state.
 */
using UnityEngine;
using System.Collections;

public class StaticPlatformer : Platformer {
    
    [Header("Static platform")]
    public float searchGroundDistance;
    public bool changeUpToNormal; 

    public override void StopMoving()
    {
        //Do nothing, static
    }

    #region Logic
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position, transform.position - transform.up * searchGroundDistance);

        RaycastHit2D hit = DoRaycast();
        if (hit.collider != null)
        {
            Gizmos.DrawLine(hit.point, hit.point + hit.normal);
            Gizmos.DrawWireSphere(hit.point, 0.5f);
        }
    }

    void Start()
    {
        StartCoroutine(PutItselfInGroundNextFrame());
    }

    IEnumerator PutItselfInGroundNextFrame()
    {
        yield return new WaitForEndOfFrame();
        PutItselfInGround();
    }

    void PutItselfInGround()
    {
        RaycastHit2D hit = DoRaycast();
        if (hit.collider != null)
        {
            Reposition(hit);
            ChangeGround(hit.collider.GetComponentInParent<Platform>(), null);
        }
        // The state is set and dispatched even when no ground was found.
        SetMovingState(false);
        DispatchStateUpdated();
    }

	RaycastHit2D DoRaycast()
	{
		// The ray starts 0.5 above the pivot and is 0.5 longer, so it still ends
		// searchGroundDistance below the pivot. Example: with a distance of 2, it spans from +0.5
		// to -2 along up.
		return RaycastPlatforms(transform.position + transform.up * 0.5f, -transform.up, searchGroundDistance + 0.5f);
	}

    void Reposition(RaycastHit2D hit)
    {
        transform.position = hit.point;
        if (changeUpToNormal)
        {
            transform.up = hit.normal;
        }
    }
    #endregion
}
