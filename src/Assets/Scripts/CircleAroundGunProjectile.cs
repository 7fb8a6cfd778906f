/*
 * Drives a projectile that first flies straight out from the gun's shootFrom point, then orbits
 * that point. Shoot resets the per-shot state and decides whether the gun's extra speed goes to
 * straight speed, a wider radius or a faster orbit. Each physics step, MoveFixedUpdate uses base
 * movement until the radius is reached, turns the projectile sideways with feedback, holds it for
 * waitBetweenChangeMoveModes seconds, then steps it along the circle until it has turned
 * maxPeriods full laps and dies.
 */
using UnityEngine;

public class CircleAroundGunProjectile : Projectile {

	public enum AddSpeedStyle { RegularSpeed, Radius, AngularVelocity }


	[Header ("Circle around gun behaviour")]
	public float radius;
	public float angularVelocity;
	public float maxPeriods;
	public float waitBetweenChangeMoveModes;
	public AddSpeedStyle alterAddSpeedMeaning;
	float _nowRadius;
	float _nowAngularVelocity ;

	[Header ("Circle around gun feedback")]
	public Animator anim;
	public string triggerOnStartCircle;
	public SoundEffect sfx_onStartCircle;

	float posCircle;
	float angleWalked;
	float timeCount;
	bool startedCircle;

	Gun origin;

	public override void Shoot (Gun gun, float directionOffset = 0f, float addSpeed = 0) {
		origin = gun;
		_nowRadius = radius;
		_nowAngularVelocity = angularVelocity;

		float impactfulAddSpeed = 0f;

		switch (alterAddSpeedMeaning) {
			case AddSpeedStyle.RegularSpeed:
				impactfulAddSpeed = addSpeed;
                break;

			case AddSpeedStyle.Radius:
				_nowRadius += addSpeed;
				break;

			case AddSpeedStyle.AngularVelocity:
				// Converts linear addSpeed into degrees per second on the current circle and keeps
				// the orbit's direction: radius 2 gives a perimeter of about 12.57, so addSpeed 3
				// adds about 86 degrees per second.
				_nowAngularVelocity += Mathf.Sign(angularVelocity) * addSpeed * 360f / Perimeter;
				break;

			default:
				break;
		}

		base.Shoot (gun, directionOffset, impactfulAddSpeed);

		timeCount = 0f;
		angleWalked = 0f;

		// The orbit's starting angle, in degrees, is the firing direction.
		posCircle = Mathf.Atan2 (_direction.y, _direction.x) * Mathf.Rad2Deg;

		startedCircle = false;
	}

	public void OnDrawGizmos () {
		if (!startedCircle) {
			return;
		}
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere (origin.shootFrom.position, _nowRadius);
		Gizmos.DrawSphere (origin.shootFrom.position + (Quaternion.Euler (0f, 0f, posCircle - angleWalked) * Vector2.up) * _nowRadius, 0.5f);
	}

	protected override void MoveFixedUpdate () {
		if (!startedCircle) {
			base.MoveFixedUpdate ();
			startedCircle = Vector3.Distance (origin.shootFrom.position, transform.position) >= _nowRadius;

			if (startedCircle) {
				StartCirclingFeedback ();
			}
			return;
		}

		// During this pause the projectile does not move at all.
		if (timeCount < waitBetweenChangeMoveModes) {
			timeCount += Time.fixedDeltaTime;
			return;
		}
		RotateAroundGunFixedUpdate ();
	}

	float Perimeter{
		get{
			return Mathf.PI * 2f * _nowRadius;
		}
	}

	void StartCirclingFeedback () {
		// Turns the projectile a quarter turn toward the orbit's direction: left for positive
		// angular velocity, right otherwise.
		this.transform.up = (_nowAngularVelocity > 0f) ? Quaternion.Euler (0f, 0f, 90f) * transform.up : Quaternion.Euler (0f, 0f, -90f) * transform.up;
		if ((anim != null) && (triggerOnStartCircle != string.Empty)) {
			anim.SetTrigger (triggerOnStartCircle);
		}
		sfx_onStartCircle.PlaySound (transform);
	}

	void RotateAroundGunFixedUpdate () {
		float angleMoved = _nowAngularVelocity * Time.fixedDeltaTime;
		posCircle += angleMoved;

		Vector3 pos = this.transform.position;

		pos.x = this.origin.shootFrom.position.x + _nowRadius * Mathf.Cos(posCircle * Mathf.Deg2Rad);

		pos.y = this.origin.shootFrom.position.y + _nowRadius * Mathf.Sin(posCircle * Mathf.Deg2Rad);

		Vector3 move = Vector3.zero;

		// we want the transform.up to point to movement direction
        Vector3 oldPosition;

		if (this.body != null) {
			oldPosition = this.body.position;
			this.body.MovePosition (pos);
		} else {
			oldPosition = this.transform.position;
            this.transform.position = pos;
		}

		move = pos - oldPosition;

		this.transform.up = move;

		angleWalked += Mathf.Abs(angleMoved);
		// Counts absolute degrees, so either turning direction ends the flight; maxPeriods 1.5
		// kills it after 540 degrees.
		if (angleWalked > maxPeriods * 360f) {
			Die();
		}
	}
}
