/*
 * Launches a physics body by placing it 0.5 units ahead of the shoot point and applying an impulse
 * along the gun's rotated aim. It raises its own OnShoot, and collisions raise a debounced
 * OnCollision.
 */
using UnityEngine;
using UnityEngine.Events;

public class ShootableRigidbody : Shootable {

	public float initialImpulseOnShoot = 10f;
	public override event DelProjectileEvent OnShoot;
	public int framesNeededWithoutCollisionForAnother = 1;
	protected Rigidbody2D body;

	public UnityEvent OnCollision;
	int frameLastCollision;

	void Awake () {
		body = GetComponent<Rigidbody2D>();
	}

	public void OnCollisionEnter2D (Collision2D collision) {
		// Every contact updates the frame, so continuous contact stays silent. With the default of
		// 1, a hit at frame 101 after one at 100 is ignored, while a hit at 102 fires.
		if (Time.frameCount - frameLastCollision > framesNeededWithoutCollisionForAnother)
			OnCollision.Invoke ();
		frameLastCollision = Time.frameCount;
	}

	public void Impulse (Vector2 force) {
		body.AddForce (force, ForceMode2D.Impulse);
	}

	public override void Shoot (Gun gun, float directionOffset = 0f, float addSpeed = 0f) {
		transform.position = gun.shootFrom.position + (Vector3)gun.AimDirection * 0.5f;
		Impulse (gun.RotatedDirection (directionOffset) * (initialImpulseOnShoot + addSpeed));

		if (OnShoot != null)
			OnShoot ();
	}
}
