/*
 * Turns a transform on every physics step at a set angular speed. The speed can be picked at
 * random once in Start, and the axis is this object's forward vector or a custom one.
 */
using System;
using UnityEngine;

public class ConstantRotation : MonoBehaviour {
	public Transform transformToRotate;
	public Vector3 customAxis;
	public bool useForwardVector = true;
	public bool invertDirection;
	public float anglePerSecond = 45.0f;
	public bool randomize;
	public float minAnglePerSecond;
	public float maxAnglePerSecond;

	void Reset() {
		transformToRotate = transform;
	}

	protected void Start() {
		if(randomize) {
			anglePerSecond = UnityEngine.Random.Range(minAnglePerSecond, maxAnglePerSecond);
		}

		if(transformToRotate == null) {
			transformToRotate = transform;
		}
	}

	protected void FixedUpdate() {
		// Example: 45 degrees per second with a 0.02 s step turns 0.9 degrees per step, or -0.9
		// when inverted.
		transformToRotate.Rotate(GetAxis(), GetAngleDelta(Time.fixedDeltaTime));
	}

	Vector3 GetAxis() {
		if(useForwardVector) {
			return transform.forward;
		} else {
			return customAxis;
		}
	}

	float GetAngleDelta(float deltaTime) {
		float angle = anglePerSecond * deltaTime;
		if(invertDirection) {
			angle = -angle;
		}
		return angle;
	}

	public void SetInverted(bool doesIt) {
		this.invertDirection = doesIt;
	}
}
