/*
 * While enabled, listens to the required CheckBounds' inside and outside events and asks a
 * FlipTool to face the target. Each event calls Flip with two timings, and only the one matching
 * flipping.whenToFlip acts, so FlipWhenChanges fires on both transitions.
 */
using UnityEngine;

[RequireComponent(typeof(CheckBounds))]
public class CheckBoundsFeedback : MonoBehaviour {
	CheckBounds control;

	[System.Serializable]
	public class FlipData {
		public WhenToFlip whenToFlip;
		public Transform toCompare;
		public FlipTool toFlip;

		public enum WhenToFlip {
			Dont_Flip,
			FlipWhenDetect,
			FlipWhenUndetect,
			FlipWhenChanges
		}

		public void FlipToDirection(Transform origin, Vector3 direction) {
			// toCompare, when set, replaces the given origin as the reference point.
			toFlip.CheckFlipAim(toCompare != null ? toCompare : origin, direction);
		}
	}

	public FlipData flipping;

	private void Awake() {
		control = GetComponent<CheckBounds>();
	}

	private void OnEnable() {
		// control is assigned in Awake, which runs before OnEnable, so it is available here.
		control.OnInsideBounds += OnInsideBounds;
		control.OnOutsideBounds += OnOutsideBounds;
	}

	private void OnDisable() {
		control.OnInsideBounds -= OnInsideBounds;
		control.OnOutsideBounds -= OnOutsideBounds;
	}

	void Flip(FlipData.WhenToFlip time) {
		if (flipping.whenToFlip == time && control.Target != null) {
			// The direction runs from the origin to the target. For example, origin (0,0,0) and
			// target (3,-1,0) give (3,-1,0).
			Transform origin = flipping.toCompare != null ? flipping.toCompare : transform;
			flipping.FlipToDirection(origin, control.Target.position - origin.position);
		}
	}

	private void OnInsideBounds() {
		Flip(FlipData.WhenToFlip.FlipWhenDetect);
		Flip(FlipData.WhenToFlip.FlipWhenChanges);
	}

	private void OnOutsideBounds() {
		Flip(FlipData.WhenToFlip.FlipWhenUndetect);
		Flip(FlipData.WhenToFlip.FlipWhenChanges);
	}	
}
