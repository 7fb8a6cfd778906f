/*
 * Turns toDirect toward the CheckBounds target when the bounds state changes: on leaving by
 * default, or on entering when turnOnOutsideBounds is false. Turn rotates the current direction
 * toward DistanceVector by at most maximumRotation degrees. It then either tweens there with
 * DOTween or snaps at once. It fires onTurn and enables whileTurning at the start. At the finish
 * it fires onFinishTurn, disables whileTurning and passes the final direction to a Projectile.
 * With a body, the tween runs on fixed updates and drives MoveRotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;




[RequireComponent(typeof(CheckBounds))]
public class TurnOnCheckBoundsEvent : MonoBehaviour {
	public Rigidbody2D body;
	CheckBounds bounds;
	public AI_Direction direction;
	public Transform toDirect;
	public Projectile toChangeDirection;
	public float maximumRotation = 180;
	public bool turnOnOutsideBounds = true;
	public float timeToFinish = 0.1f;

	[Header("Tweens")]
	public bool doTween;
	public float duration;
	public AnimationCurve ease;

	[Header("Events")]
	public FastTrigger onTurn;
	public FastTrigger onFinishTurn;
	public Enabler whileTurning;

	void Reset() {
		toDirect = transform;
	}

	void Awake() {
		// When no body is assigned, the first Rigidbody2D on this object or its parents is used.
		if (body == null)
			body = GetComponentInParent<Rigidbody2D>();
		bounds = GetComponent<CheckBounds>();
	}

	void OnEnable() {
		bounds.OnInsideBounds += OnInsideBounds;
		bounds.OnOutsideBounds += OnOutsideBounds;
	}

	private void OnDisable() {
		bounds.OnInsideBounds -= OnInsideBounds;
		bounds.OnOutsideBounds -= OnOutsideBounds;
	}

	void OnOutsideBounds() {
		if (turnOnOutsideBounds) Turn();
	}

	void OnInsideBounds() {
		if (!turnOnOutsideBounds) Turn();
	}

	public void Turn() {
		tweenBeginning = (Vector3)direction.GetDirection(toDirect).normalized;
		// The destination keeps unit length because the max magnitude change is 0. For example,
		// with current direction (0,1), target direction (1,0) and maximumRotation 45, the
		// destination is about (0.707,0.707).
		tweenDestination = Vector3.RotateTowards(tweenBeginning, bounds.DistanceVector().normalized, maximumRotation * Mathf.Deg2Rad, 0);

		if (WillTween()) {
			// Complete jumps the running tween to its end and runs its OnComplete. The beginning
			// and destination were already replaced above, so the previous turn finishes using the
			// new values.
			if (rotationTween != null && rotationTween.IsPlaying()) {
				rotationTween.Complete();
			}

			FeedbackBeginTurn();
			// The tween animates _tweenProgress from its current value up to 1, so it must start
			// again from 0.
			_tweenProgress = 0f;
			if (body != null) {
				
				tweenBeginningBody = body.rotation;
				// Signed angle from up: the cross product's z sign picks the side. For example,
				// (-1,0) gives angle 90 with sign +1, which is +90.
				tweenDestinationBody = Vector3.Angle(Vector3.up, tweenDestination) * Mathf.Sign(Vector3.Cross(Vector3.up, tweenDestination).z);

				Vector3 rot = transform.up;
				// Flattens the transform to a pure z rotation taken from its up vector.
				transform.rotation = Quaternion.Euler(0, 0, Vector3.Angle(Vector3.up, rot) * Mathf.Sign(Vector3.Cross(Vector3.up, rot).z));
				tweenBeginningBody = transform.rotation.eulerAngles.z;


				
				// Fixed updates keep MoveRotation in step with physics.
				rotationTween = DOTween.To(GetTweenProgress, SetTweenProgressBody, 1, duration).SetUpdate(UpdateType.Fixed);
			} else {
				rotationTween = DOTween.To(GetTweenProgress, SetTweenProgress, 1, duration);
			}

			rotationTween.SetEase(ease);
			rotationTween.OnComplete(FeedbackFinishTurn);
		} else {
			FeedbackBeginTurn();
			direction.SetDirection(toDirect, tweenDestination);

			// Without a tween, the finish feedback still waits for the duration in seconds, or
			// fires at once when the duration is 0 or less.
			if (duration > 0)
				StartCoroutine(FeedbackFinishTurnDelay(duration));
			else FeedbackFinishTurn();
		}
	}

	float AngleOf(Vector2 direction) {
		// For example, (1,0) gives 90 and (0,1) gives 180.
		return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 90;
	}

	#region Tween
	bool WillTween() {
		return doTween;
	}

	Tween rotationTween;
	float _tweenProgress;
	Vector3 tweenBeginning;
	Vector3 tweenDestination;
	float tweenBeginningBody;
	float tweenDestinationBody;

	float GetTweenProgress() {
		return _tweenProgress;
	}

	void SetTweenProgress(float x) {
		_tweenProgress = x;
		// The lerp between unit vectors is shorter mid-way, for example (0.5,0.5) halfway from up
		// to right. Ease values above 1 overshoot past the destination.
		direction.SetDirection(toDirect, Vector3.LerpUnclamped(tweenBeginning, tweenDestination, _tweenProgress));
	}

	void SetTweenProgressBody(float x) {
		_tweenProgress = x;
		var oldRot = transform.rotation;
		// Drops any x or y rotation, keeping only z.
		transform.rotation = Quaternion.Euler(0, 0, oldRot.eulerAngles.z);
		Vector3 dir = Vector3.LerpUnclamped(tweenBeginning, tweenDestination, _tweenProgress);
		float newRot = Vector3.Angle(Vector3.up, dir) * Mathf.Sign(Vector3.Cross(Vector3.up, dir).z);
		body.MoveRotation(newRot);
	}
	#endregion

	void FeedbackBeginTurn() {
		onTurn.Trigger();
		whileTurning.SetActive(true);
	}

	void FeedbackFinishTurn() {
		onFinishTurn.Trigger();
		whileTurning.SetActive(false);

		if (toChangeDirection != null)
			toChangeDirection.Direction = tweenDestination;
	}

	System.Collections.IEnumerator FeedbackFinishTurnDelay(float delay) {
		yield return new WaitForSeconds(delay);
		FeedbackFinishTurn();
	}

	
}
