/*
 * Runs the distance check once per physics step.
 */
using UnityEngine;

public class CheckBoundsDistanceFixedUpdate : CheckBoundsDistance {
	void FixedUpdate() {
		MakeTheCheck();
	}
}
