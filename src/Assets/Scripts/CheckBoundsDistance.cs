/*
 * Reports inside when DistanceToCenter is below checkDistance. Subclasses choose when MakeTheCheck
 * runs. The center is the transform position plus an unrotated offset.
 */
using UnityEngine;

public abstract class CheckBoundsDistance : CheckBounds {
	public float checkDistance;
	public Vector2 transformOffset = new Vector2();
	[Header("Debug")]
	public Color circleColor = Color.yellow;

	protected override void OnDrawGizmosSelected() {
		base.OnDrawGizmosSelected();

		Gizmos.color = circleColor;
		Gizmos.DrawWireSphere(GetCenter(), checkDistance);
	}

	protected void MakeTheCheck() {
		// The comparison is strict: with checkDistance 3, a distance of exactly 3 counts as
		// outside.
		if (DistanceToCenter() < checkDistance)
			UpdateInBounds(true);
		else
			UpdateInBounds(false);
	}

	public override Vector2 GetCenter() {
		return (Vector2)transform.position + transformOffset;
	}
}
