/*
 * Applies a fixed world force, a force turned by this object's rotation, and a torque to a chosen
 * Rigidbody2D every physics step, skipping any that is zero.
 */
using UnityEngine;

public class ConstantForce2DExternalRigidbody : MonoBehaviour
{
	public Rigidbody2D rb;
	public Vector2 force;
	public Vector2 relativeForce;
	public float torque;

	void Reset()
	{
		// Defaults rb to the nearest Rigidbody2D on this object or a parent.
		rb = GetComponentInParent<Rigidbody2D>();
	}

	// Applies force each physics update.
	public void FixedUpdate()
	{
		if (force.sqrMagnitude > 0)
			rb.AddForce(force, ForceMode2D.Force);

		if (relativeForce.sqrMagnitude > 0) {
			rb.AddForce(transform.rotation * relativeForce, ForceMode2D.Force);
		}

		if (torque != 0)
			rb.AddTorque(torque);
	}
}
