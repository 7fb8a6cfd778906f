/*
 * On each physics step, reports inside when the DistanceVector is shorter than distanceInside and
 * within angleInside degrees of the fromDirectionToCompare direction, and outside otherwise. The
 * gizmo draws that cone, green while in bounds and red otherwise.
 */
using UnityEngine;

public class CheckBoundsPointingToTarget : CheckBounds {
	public AI_Direction fromDirectionToCompare;
	public float angleInside = 45;
	public float distanceInside = float.PositiveInfinity;

	public void OnDrawGizmos() {
		Gizmos.color = InBounds ? Color.green : Color.red;
		Gizmos.DrawWireSphere(transform.position, distanceInside);
		Vector3 dir = fromDirectionToCompare.GetDirection(transform);
		var rt = Quaternion.Euler(0, 0, angleInside);
		var lf = Quaternion.Euler(0, 0, -angleInside);
		var a = rt * dir;
		var b = lf * dir;

		float seenDist = 0;
		// An infinite range cannot be drawn as a line, so the cone edges are drawn 8 units long
		// instead.
		if (distanceInside < float.PositiveInfinity)
			seenDist = distanceInside;
		else
			seenDist = 8;

		Gizmos.DrawLine(transform.position, transform.position + a * seenDist);
		// A short dash from 0.5 to 1.5 units beyond each edge marks where the drawn edge ends.
		Gizmos.DrawLine(transform.position + a * (seenDist + .5f), transform.position + a * (seenDist + 1.5f));
		Gizmos.DrawLine(transform.position, transform.position + b * seenDist);
		Gizmos.DrawLine(transform.position + b * (seenDist + .5f), transform.position + b * (seenDist + 1.5f));
	}

	protected override void OnDrawGizmosSelected() {
		base.OnDrawGizmosSelected();
	}

	internal void FixedUpdate() {
		var dir = DistanceVector();
		// With the default infinite distanceInside, every finite distance passes this test.
		if (dir.magnitude < distanceInside) {
			// Vector2.Angle is unsigned (0 to 180), so the cone spans angleInside on each side. A
			// value of 45 gives a 90-degree cone, and exactly 45 counts as outside.
			if (Mathf.Abs(Vector2.Angle(dir, fromDirectionToCompare.GetDirection(transform))) < angleInside)
				UpdateInBounds(true);
			else
				UpdateInBounds(false);
		}
		else {
			UpdateInBounds(false);
		}
	}
}
