/*
 * Reports the target as inside bounds in Start, and again on each later re-enable, so the target
 * counts as in bounds while the component is active.
 */
using UnityEngine;

public class CheckBoundsAlways : CheckBounds {
	bool started;

	protected override void OnEnable() {
		base.OnEnable();
		if (started && Target != null)
			UpdateInBounds(true);
	}

	public override void Start() {
		base.Start();
		if (Target != null)
			UpdateInBounds(true);
		// OnEnable runs before Start on the first activation, so the flag stops OnEnable from
		// reporting before Start has run.
		started = true;
	}

	private void Reset() {
		whenDisabled = BoundsWhenEnable.IsOutsideBounds;
	}
}
