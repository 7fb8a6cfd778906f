/*
 * Casts a circle with the collider's radius from the collider's position plus an offset. If no
 * collider is assigned, Start looks for one on this object or its parents.
 */
using UnityEngine;

public class CircleColliderCaster : PhysicsCaster {

	public CircleCollider2D circleCollider;
	
	void Start()
	{
		if (circleCollider == null)
			circleCollider = GetComponentInParent<CircleCollider2D>();
	}
	
	public override RaycastHit2D Cast(Vector2 direction, Vector3 offset, float distance, int layerMask = -1)
	{
		return Physics2D.CircleCast(circleCollider.transform.position + offset, circleCollider.radius, 
		                            direction, distance, layerMask);
	}
}
