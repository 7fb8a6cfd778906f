using UnityEngine;
using UnityEngine.Events;

/*
Attention as always: add the best 'bounceOnLayers" as possible, so that we rather take the next layer that the raycast collides than one that isn't bouncable!
*/

public class ProjectileBounce : Projectile {


	public LayerMask bounceOnLayers;

	public UnityEvent OnBounce;

	void OnTriggerEnter2D (Collider2D other) {
		ReflectByCollider (other);
	}

	void OnCollisionEnter2D (Collision2D other) {
		// Bit test: the hit object's layer must be in bounceOnLayers.
		if ((1 << other.gameObject.layer & bounceOnLayers.value) > 0) {
			Vector2 normal = Vector2.zero;
			foreach (ContactPoint2D contact in other.contacts) {
				normal += contact.normal;
			}
            // Averages the contact normals. A corner hit with two contacts bounces between both
            // surfaces.
            Bounce (normal / other.contacts.Length);
		}
	}

	Vector2 GetRaycastOrigin () {
		return transform.position;
	}

	bool IsHitValid (RaycastHit2D hit) {
		return true;
	}

	// redirects this bullet's aimDirection according to the normal it collided
	void ReflectByCollider (Collider2D other) {

		/*
		ray cast necessary just to calculate point of impact -- and may be extended to hyper bullet / finer collide detection
		*/

		Vector2 previousMoveDistance = speed * Direction;

		// Starts one step back and reaches two steps, so the ray crosses the surface the trigger
		// entered and returns its normal.
		RaycastHit2D hit = Physics2D.Raycast (GetRaycastOrigin() - previousMoveDistance, Direction, speed * 2f, bounceOnLayers.value);

		if (IsHitValid(hit)) {
			Bounce (hit.normal);
		}
	}

	void Bounce (Vector2 normal) {
		Direction = Vector2.Reflect (Direction, normal);	
		OnBounce.Invoke ();
	}
}
