using UnityEngine;

public class LockHomingProjectile : Projectile {

	public IHealthContainer target;
	public float curveAmount = 90f;
	public float maxCurveDistance = 90f;

	float curveDistanceDid;

	protected override void Awake() {
		base.Awake ();

		curveDistanceDid = maxCurveDistance;
	}

	public override void FixedUpdate () {
		if (!WasShot)
			return;

		// then try to turn towards the target
		if (target != null && !target.Equals (null)) {
			TurnTo (target);
		}

		MoveAndDieFixedUpdate ();
	}

	public void TurnTo (IHealthContainer target) {
		if ((maxCurveDistance > 0f) && (curveDistanceDid <= 0f)) {
			return;
		}

		Vector3 vectorToTarget = (Vector3)target.GetTargetPosition () - transform.position;

		Vector3 cross = Vector3.Cross (vectorToTarget, _direction);

		// turn a step clockwise or counter clockwise, depending on which side the target is
		Vector2 newDirection = new Vector2 ();

		if (cross.z < 0f) {
			newDirection = ((Vector2)_direction).Rotate (curveAmount * Time.fixedDeltaTime);
		} else if (cross.z > 0f) {
			newDirection = ((Vector2)_direction).Rotate (-curveAmount * Time.fixedDeltaTime);
		} else {// z == 0
			return;
		}

		curveDistanceDid -= Vector3.Angle(_direction, newDirection);

		_direction = newDirection;

		transform.up = _direction;
	}

	public override void Shoot (Gun gun, float directionOffset, float addSpeed = 0f) {
		base.Shoot (gun, directionOffset, addSpeed);

		// if the gun has lock target, lock it
		if (gun.LockTarget != null) {
			target = gun.LockTarget;
		}
	}
}
