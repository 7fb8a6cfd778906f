/*
 * Tracks whether a target counts as inside this object's bounds, but leaves the actual detection
 * to subclasses, which report through UpdateInBounds, Detect or UnDetect. By default the target is
 * the player taken from GameManager. UpdateInBounds runs each request through a lock, an optional
 * line-of-sight raycast and minimum dwell times, and defers blocked changes through a single
 * coroutine. ChangeBounds then stamps the time, toggles whenDetecting and raises the
 * inside/outside events. A static event passes every change to all instances, so one with
 * checkBoundsTogetherDistance above zero also turns inside when a nearby one detects the same
 * target.
 */
using UnityEngine;

public abstract class CheckBounds : MonoBehaviour {
	[SerializeField]
	private Transform _target;
	public bool targetPlayer = true;
	HealthContainer _healthTarget;
	public Transform Target {
		get { return _target; }
		// Setting a non-null target also caches the HealthContainer on it or its children, which
		// position and distance lookups then prefer over the bare transform.
		protected set
		{
			_target = value;
			if (_target != null)
				_healthTarget = value.GetComponentInChildren<HealthContainer>();
		}
	}

	public HealthContainer TargetHealth {
		get { return _healthTarget; }
	}
	#region bounds
	[Space]
	public float checkBoundsTogetherDistance;

	public bool lockInside;
	/// <summary>
	/// Set by ChangeBounds once inside when lockInside is on; nothing here clears it, so every
	/// later UpdateInBounds request is ignored.
	/// </summary>
	bool locked;

	public float minimumTimeInside, minimumTimeOutside;
	public bool needsDirectRaycastAsWell;
	Coroutine delayRoutine;
	/// <summary>
	/// Time.time of the last real flip; it starts at zero, so early in play the minimum times count
	/// from time zero.
	/// </summary>
	float lastTimeChanged;
	public RaycastData raycastInfo;

	[System.Serializable]
	public struct RaycastData {
		public float distance;
		public LayerMask blockingLayers;
	}

	public enum BoundsWhenEnable {
		DontChange,
		DispatchBoundsOutside,
		IsOutsideBounds,
		IsInsideBounds
	}
	public BoundsWhenEnable whenDisabled;

	[SerializeField]
	[ReadOnly]
	bool _isInBounds = false;

	[Space]
	public Enabler whenDetecting;

	/// <summary>
	/// Static, so it links every instance that subscribes in OnEnable.
	/// </summary>
	private static event DelCheckBoundsEvent OnChangeAnyone;

	public delegate void DelBoundsEvent();
	public delegate void DelCheckBoundsEvent(Transform target, CheckBounds boundsChangedOrigin, bool change);

	public event DelBoundsEvent OnInsideBounds;
	public event DelBoundsEvent OnOutsideBounds;
	#endregion

	#region methods
	protected virtual void OnDrawGizmosSelected() {
		if (checkBoundsTogetherDistance > 0) {
			Color dif = Color.yellow;
			dif.a = .25f;
			Gizmos.color = dif;
			Gizmos.DrawWireSphere(GetCenter(), checkBoundsTogetherDistance);
		}
	}

	protected virtual void Awake() {
		if (targetPlayer && PersistentSingleton<GameManager>.instance != null)
			Target = PersistentSingleton<GameManager>.instance.GetPlayer().
				transform;
	}

	public virtual void Start() {
		whenDetecting.SetActive(false);
	}

	protected virtual void OnEnable() {
		if (NeedsToCheckIfSomebodyElseChanged()) {
			OnChangeAnyone += OnSomebodyElseAroundChanged;
		}
	}

	protected virtual void OnDisable() {
		if (NeedsToCheckIfSomebodyElseChanged()) {
			OnChangeAnyone -= OnSomebodyElseAroundChanged;
		}

		// DispatchBoundsOutside goes through UpdateInBounds, so the lock and dwell times still
		// apply; the last two options set the flag silently, with no events.
		switch (whenDisabled) {
			case BoundsWhenEnable.DontChange:
				break;
			case BoundsWhenEnable.DispatchBoundsOutside:
				UpdateInBounds(false);
				break;
			case BoundsWhenEnable.IsOutsideBounds:
				_isInBounds = false;
				break;
			case BoundsWhenEnable.IsInsideBounds:
				_isInBounds = true;
				break;
		}
	}

	protected virtual bool NeedsToCheckIfSomebodyElseChanged() {
		return checkBoundsTogetherDistance > 0;
	}

	protected virtual void OnSomebodyElseAroundChanged(Transform targetSearch, CheckBounds boundsChangedOrigin, bool changedTo) {
		if (boundsChangedOrigin == this)
			return;

		// Only an instance not yet inside reacts, only to a switch to inside, for the same target,
		// within the radius. Its ChangeBounds skips the raycast and timing checks and broadcasts
		// again, so detection can chain through neighbours.
		if (!_isInBounds && checkBoundsTogetherDistance > 0 && targetSearch == _target) {
			if (changedTo) {
				if (DistanceVector(boundsChangedOrigin.transform).magnitude < checkBoundsTogetherDistance)
					ChangeBounds(changedTo);
			}
		}
	}

	public virtual Vector3 GetTargetPosition() {
		if (_healthTarget != null)
			return _healthTarget.GetTargetPosition();
		else if (_target != null)
			return _target.position;
		else return transform.position;
	}

	public virtual Vector2 GetCenter() {
		return transform.position;
	}

	public virtual float DistanceToCenter() {
		if (_target == null) return float.PositiveInfinity;
		return DistanceVector().magnitude;
	}

	public virtual Vector2 DistanceVector() {
		if (_healthTarget != null)
			return DistanceVector(_healthTarget);
		else if (_target != null)
			return DistanceVector(_target);
		
		return Vector2.zero;
	}

	public virtual Vector2 DistanceVector(Transform from) {
		return (Vector2)from.position - GetCenter();
	}

	public virtual Vector2 DistanceVector(HealthContainer from) {
		return from.GetTargetPosition() - GetCenter();
	}

	public bool InBounds { get { return _isInBounds; } }

	protected bool RaycastPointsToTarget() {
		// The target's layer is added to the mask so the ray can stop on it; the result is true
		// when the first hit is on that layer.
		var hitted = Physics2D.Raycast(GetCenter(), DistanceVector(), raycastInfo.distance, (int)raycastInfo.blockingLayers | ( 1 << _target.gameObject.layer) );
		if (hitted.collider == null) return false;
		else if (hitted.collider.gameObject.layer == _target.gameObject.layer) return true;
		else return false;
	}

	protected void UpdateInBounds(bool toWhat) {
		// A request matching the current state cancels any pending delayed change, so a pending
		// coroutine always heads toward the opposite state.
		if (toWhat == _isInBounds || locked) {
			if (toWhat == _isInBounds && delayRoutine != null)
				ClearDelayRoutine();
			return;
		}

		if (toWhat && needsDirectRaycastAsWell) {
			if (!RaycastPointsToTarget())
				return;
		}

		float timeSinceLast = TimeSinceLastChange();
		// Example: minimumTimeOutside 2, last flip at 10, detection at 10.5 gives timeSinceLast
		// 0.5, so the switch to inside is delayed by 1.5 seconds.
		if (toWhat && minimumTimeOutside > timeSinceLast) {
			if(delayRoutine == null)
				delayRoutine = StartCoroutine(DelayToChangeRoutine(true, minimumTimeOutside - timeSinceLast));
			return;
		}
		else if (!toWhat && minimumTimeInside > timeSinceLast) {
			if(delayRoutine == null)
				delayRoutine = StartCoroutine(DelayToChangeRoutine(false, minimumTimeInside - timeSinceLast));
			return;
		}

		ChangeBounds(toWhat);
	}

	private void ClearDelayRoutine() {
		StopCoroutine(delayRoutine);
		delayRoutine = null;
	}

	float TimeSinceLastChange() {
		return Time.time - lastTimeChanged;
	}

	void ChangeBounds(bool inBounds) {
		if (_isInBounds != inBounds) {
			lastTimeChanged = Time.time;
		}

		_isInBounds = inBounds;
		if (delayRoutine != null)
			ClearDelayRoutine();
		if (_isInBounds && lockInside)
			locked = true;

		if (whenDetecting != null)
			whenDetecting.SetActive(inBounds);
		if(inBounds && OnInsideBounds != null)
			OnInsideBounds();
		if(!inBounds && OnOutsideBounds != null)
			OnOutsideBounds();
		if (OnChangeAnyone != null)
			OnChangeAnyone(_target, this, inBounds);
	}

	System.Collections.IEnumerator DelayToChangeRoutine(bool change, float delay) {
		yield return new WaitForSeconds(delay);
		ChangeBounds(change);
		delayRoutine = null;
	}

	[Button]
	protected virtual void Detect() {
		UpdateInBounds(true);
	}

	[Button]
	protected virtual void UnDetect() {
		UpdateInBounds(false);
	}
	#endregion
}
