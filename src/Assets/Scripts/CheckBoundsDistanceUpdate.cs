/*
 * Runs the distance check once per rendered frame.
 */
using UnityEngine;

public class CheckBoundsDistanceUpdate : CheckBoundsDistance {
	void Update() {
		MakeTheCheck();
	}
}
