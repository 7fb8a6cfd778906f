/*
 * Keeps reporting inside on every physics step while something overlaps the trigger.
 */
using UnityEngine;

public class CheckBoundsColliderStay : CheckBoundsCollider {
	public virtual void OnTriggerStay2D(Collider2D collision) {
		UpdateInBounds(true);
	}

	/// <summary>
	/// Collision stay goes through the enter handler, which also reports inside.
	/// </summary>
	public void OnCollisionStay2D(Collision2D collision) {
		if (useRigidbodyCollisionsToo)
			OnTriggerEnter2D(collision.collider);
	}
}
