/*
 * On each physics step, casts a 2D ray from GetCenter along the direction for raycastDistance
 * against layerToTestWith. It reports inside only when the hit collider has a rigidbody.
 */
using UnityEngine;

public class CheckBoundsRaycast : CheckBounds {
	public LayerMask layerToTestWith;
	public bool useLocalRotation = true;
	public Vector2 direction = Vector2.up;
	public Vector2 positionOffset = Vector2.zero;
	public float raycastDistance = 10;

	protected Vector2 GetDirection() {
		if (!useLocalRotation)
			return direction;

		// For example, a 90-degree rotation about z turns (0,1) into (-1,0).
		return transform.rotation * direction;
	}

	public override Vector2 GetCenter() {
		// With useLocalRotation, the offset is rotated along with the transform, like the
		// direction.
		return (Vector2)transform.position + (useLocalRotation ? (Vector2)(transform.rotation * (Vector3)positionOffset) : positionOffset);
	}

	protected void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(GetCenter(), GetCenter() + GetDirection().normalized * raycastDistance);
	}

	protected void FixedUpdate() {
		// The line stays visible for 0.25 seconds.
		Debug.DrawLine(GetCenter(), GetCenter() + GetDirection().normalized * raycastDistance, Color.yellow, .25f, false);

		var hitted = Physics2D.Raycast(GetCenter(), GetDirection(), raycastDistance, layerToTestWith.value);
		// A hit on a collider with no attached Rigidbody2D counts as outside.
		if (hitted.rigidbody != null) {
			UpdateInBounds(true);
		}
		else
			UpdateInBounds(false);
	}
}
