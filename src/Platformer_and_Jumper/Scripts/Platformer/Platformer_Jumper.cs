/*
 * Drives a 2D character that aims at platforms and jumps onto them. Each aim update casts a fan of
 * rays, turns the first valid hit into a Platform, re-checks it with a direct ray, and then asks
 * the platform for a landing point. Accepted points are copied into reused helper transforms
 * rather than stored directly. JumpAttempt then tweens the body there with DOTween and pushes
 * reactive platforms at takeoff and landing. Fluctuate instead hands the body to Rigidbody2D
 * physics until CheckGround reports ground again.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;


[RequireComponent(typeof(Rigidbody2D))]
public class Jumper : Platformer
{
    #region Auxiliary Structures

    /// <summary>
    /// Ordered list of angle offsets in degrees to try around the aim direction. Enumerating it
    /// yields each angle, and when testSymmetricAngles is set it also yields the mirrored angle
    /// right after, except for 0. For example {0, 10} gives 0, 10, -10.
    /// </summary>
    [System.Serializable]
	public struct RaycastConeData : IEnumerable<float>
	{
        [Tooltip("The angles where the jumper should search for jumptargets. They should be in order of searching, ideally with 0 first.")]
        public float[] angles;
        public bool testSymmetricAngles;

        public IEnumerator<float> GetEnumerator() {
            // A null array, or one with fewer than two entries, yields the single angle 0,
            // whatever the one entry holds.
            if (angles == null || angles.Length <= 1) {
                yield return 0;
                yield break;
            }
            foreach (float angle in angles) {
                yield return angle;
                if (testSymmetricAngles && angle != 0) {
					yield return -angle;
                }
            }
        }

        /// <summary>
        /// Non-generic twin of the enumerator above, boxing the same sequence.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            if (angles == null || angles.Length <= 1) {
                yield return 0f;
                yield break;
            }
            foreach (float angle in angles) {
                yield return angle;
                if (testSymmetricAngles && angle != 0) {
					yield return -angle;
                }
            }
        }

	}
    #endregion

    #region Proprieties

    [Header("Search raycast setup")]
    public Transform raycastOrigin;
    public RaycastConeData whenNoTarget;
    public RaycastConeData whenHasTarget;
    public bool doesRotate;

    /// <summary>
    /// The platform and raycast target kept from the last accepted aim. AimForPlatforms falls back
    /// to them when a new search finds nothing.
    /// </summary>
    private Platform _targetPlatform;
    private Transform _raycastTarget;
    private Transform _jumpTarget;
    /// <summary>
    /// Two reused helper transforms. _freeTarget holds copies of raycast targets and
    /// _freeJumpTarget holds copies of jump targets. FindJumpTarget swaps between them so both
    /// copies can exist at once.
    /// </summary>
    private Transform _freeTarget;
    private Transform _freeJumpTarget;

    /// <summary>
    /// Hit point of the first ray in the last aim search, or zero if that ray hit nothing.
    /// </summary>
    private Vector2 _raycastBlock;
    private bool _isAiming;
    private bool _isJumpTargeted;
    private Vector2 _aimDir;
    private float _aimForce;
    private Vector2 _lastValidAimDirection;
    private Vector3 _translationDirection;
    protected Sequence _jumpSequence;

    private Rigidbody2D _rigidbody;

	private bool _isBoosted;


    [Header("Movement setup")]
	public Ease jumpEase = Ease.Linear;
    public float jumpSpeed = 10;
	public float maxJumpDistance = 12;
	public float maxJumpDistanceBoosted = 17;
	public float whenToStartRotation = 0.2f;
	public float whenToFinishRotation = 0.8f;

	[Header("For jumping in reactive platforms")]
	public float mass = 5;

	[Header("Fluctuate on ungrounded")]
	public float angularSpeed = 5;
	public float translationSpeed = 5;

    /// <summary>
    /// Default hit with no collider, returned to mean "no valid platform".
    /// </summary>
    public static RaycastHit2D EMPTY_RAYCAST;

    #endregion




    #region Events

	public event DelOnStateUpdatedTransformInfo OnChangeJumpTarget;
	public event DelOnStateUpdated OnStartBoost;
	public event DelOnStateUpdated OnEndBoost;
	public event DelOnStateUpdated OnUnsetJumpTarget;
    #endregion





    #region Controls

    /// <summary>
    /// Copies parent, position, rotation and scale of the given transform into one lazily created
    /// GameObject. Every call overwrites that same object, so the returned reference stays the same
    /// between calls.
    /// </summary>
    Transform GetFreeTarget(Transform targetTransform)
	{
		if(targetTransform == null)
			return null;
		if(_freeTarget == null)
		{
			GameObject go = new GameObject("Free Target for " + this.gameObject.name);
			_freeTarget = go.transform;
		}
		_freeTarget.parent = targetTransform.parent;
		_freeTarget.position = targetTransform.position;
		_freeTarget.rotation = targetTransform.rotation;
		_freeTarget.localScale = targetTransform.localScale;
		return _freeTarget;
	}

	public void StartBoost()
	{
		// Events fire only on a real change of boost state, so repeated calls are silent.
		if(!_isBoosted && OnStartBoost != null)
			OnStartBoost();
		_isBoosted = true;
	}

	public void StopBoost()
	{
		if(_isBoosted && OnEndBoost != null)
			OnEndBoost();
		_isBoosted = false;
	}

	public Vector2 AimDirection { get { return _aimDir; } }
    public Vector2 LastValidAimDirection { get { return _lastValidAimDirection; } }
	public Vector2 LastJumpDirection { get; private set; }

    public Vector2 ValidRaycastBlock { get { return _raycastBlock; } }
    public float AimForce { get { return _aimForce; } }
    public Transform RaycastTarget { get { return _raycastTarget; } }
	/// <summary>
	/// Needs a raycast target to be set; with none, reading this dereferences null.
	/// </summary>
	public Vector2 RaycastTargetDirection { get { return _raycastTarget.position - raycastOrigin.position; } }
	public Vector3 RaycastOriginPosition { get { return raycastOrigin.position;; } }

	#endregion
		
	#region Functions


	protected override void Awake()
	{
		base.Awake();
		_rigidbody = GetComponent<Rigidbody2D>();
	}

	/// <summary>
	/// Picks the cone set by whether a target is already held, so a wider or narrower search can
	/// apply while locked on. If the new hit cannot be confirmed, the previous target is re-checked
	/// before giving up. A target is kept only when its platform also supplies a jump target.
	/// </summary>
	private void AimForPlatforms()
    {
        RaycastHit2D hit;
        if (_raycastTarget == null)
        {
            hit = RaycastToAimMultiple(whenNoTarget);
        }
        else
        {
            hit = RaycastToAimMultiple(whenHasTarget);
        }
        Platform newPlatform = FindPlatform(hit);
        Transform newRaycastTarget = FindRaycastTarget(newPlatform, hit);
        Transform tempRaycastTarget = ConfirmRaycastTarget(newPlatform, newRaycastTarget, out hit);
        if (tempRaycastTarget == null && _raycastTarget != null)
        {
            newPlatform = _targetPlatform;
            newRaycastTarget = _raycastTarget;
            tempRaycastTarget = ConfirmRaycastTarget(newPlatform, newRaycastTarget, out hit);
        }
        if (tempRaycastTarget != null)
        {
            Transform jumpTarget = FindJumpTarget(newPlatform, hit);
            if (jumpTarget != null)
            {
                SetRaycastTarget(newPlatform, newRaycastTarget);
                SetJumpTarget(jumpTarget);
            }
            else
            {
                ResetRaycastTarget();
                ResetJumpTarget();
            }
        }
        else
        {
            ResetRaycastTarget();
            ResetJumpTarget();
        }
    }

    [ContextMenu("Fluctuate")]
	public void Fluctuate(bool setSpeed = false, float speedSet = 10)
	{
		// A fluctuation that interrupts a jump kills the tween and drifts along -up. Otherwise the
		// body drifts along +up.
		if (IsMoving ()) {
			StopMoving ();
			_translationDirection = -transform.up;
		} else {
			_translationDirection = transform.up;
		}

		if (IsGrounded ()) {
			RemoveFromGround ();
		}
		StopAim ();

		// Physics must be non-kinematic for the velocities below to take effect.
		if (_rigidbody.isKinematic) {
			_rigidbody.isKinematic = false;
		}

		float translationSpeed = setSpeed ? speedSet : this.translationSpeed;
		_rigidbody.velocity = _translationDirection * translationSpeed;
		_rigidbody.angularVelocity = angularSpeed;
	}

	public void StopRigidbody()
	{
		_rigidbody.velocity = Vector2.zero;
		_rigidbody.angularVelocity = 0;
	}

	/// <summary>
	/// Landing on ground ends any fluctuation by returning the body to kinematic control.
	/// </summary>
	protected override bool CheckGround(RaycastHit2D hit)
	{
		if (base.CheckGround(hit)) {
			StopFluctuating ();
			return true;
		}
		return false;
	}

	public void StopFluctuating()
	{
		// Only acts when physics is active, so calling this while kinematic leaves velocity
		// untouched.
		if (!_rigidbody.isKinematic) {
			_rigidbody.isKinematic = true;
			_rigidbody.velocity = Vector2.zero;
			_rigidbody.angularVelocity = 0;
		}
	}

    public void SetConeData(RaycastConeData whenNoTarget, RaycastConeData whenHasTarget)
    {
        this.whenNoTarget = whenNoTarget;
        this.whenHasTarget = whenHasTarget;
    }

    public Transform JumpTarget
    {
        get { return _jumpTarget; }
    }

    public bool IsJumpTargeted()
    {
        return _isJumpTargeted;
    }

    /// <summary>
    /// Ignores null and the current target. The change event fires before _jumpTarget is assigned.
    /// The state dispatch happens only on the untargeted-to-targeted transition.
    /// </summary>
    public void SetJumpTarget(Transform jumpTarget)
    {
        if (jumpTarget == _jumpTarget || jumpTarget == null)
            return;
        if (OnChangeJumpTarget != null)
            OnChangeJumpTarget(jumpTarget);
        _jumpTarget = jumpTarget;
        if (!_isJumpTargeted)
        {
            _isJumpTargeted = true;
            DispatchStateUpdated();
        }
    }

    void ResetJumpTarget()
    {
        // Fires the unset event on every call, even when no target was set. The state dispatch
        // happens only on a real transition.
        if (OnUnsetJumpTarget != null)
            OnUnsetJumpTarget();
        _jumpTarget = null;
        if (_isJumpTargeted)
        {
            _isJumpTargeted = false;
            DispatchStateUpdated();
        }
    }

    public void SetRaycastTarget(Platform platform, Transform raycastTarget)
    {
        // Needs both a platform and a transform. It does nothing when both match what is already
        // held.
        if ((platform == _targetPlatform && _raycastTarget == raycastTarget) || raycastTarget == null || platform == null)
            return;
        _targetPlatform = platform;
        _raycastTarget = raycastTarget;
    }

    public void ResetRaycastTarget()
    {
        if (_raycastTarget == null)
            return;
        _targetPlatform = null;
        _raycastTarget = null;
    }

    /// <summary>
    /// Casts straight at the candidate and demands that the same platform is hit, re-aiming at each
    /// newly reported target. References are compared, so a target returned by FindRaycastTarget is
    /// the shared free target; passing that same object in ends the loop after the first check. The
    /// final hit is returned through the out parameter for FindJumpTarget.
    /// </summary>
    Transform ConfirmRaycastTarget(Platform platform, Transform raycastTarget, out RaycastHit2D hit)
    {
        if (raycastTarget == null || platform == null)
        {
            hit = EMPTY_RAYCAST;
            return null;
        }
        hit = RaycastToTarget(raycastTarget);
        Platform hitPlatform = FindPlatform(hit);
        if (platform != hitPlatform)
        {
            return null;
        }
        Transform newRaycastTarget = FindRaycastTarget(hitPlatform, hit);
        if (newRaycastTarget == null)
        {
            return null;
        }
        while (raycastTarget != newRaycastTarget)
        {
            raycastTarget = newRaycastTarget;
            hit = RaycastToTarget(newRaycastTarget);
            hitPlatform = FindPlatform(hit);
            if (platform != hitPlatform)
            {
                return null;
            }
            newRaycastTarget = FindRaycastTarget(hitPlatform, hit);
            if (newRaycastTarget == null)
            {
                return null;
            }
        }
        return newRaycastTarget;
    }

    Platform FindPlatform(RaycastHit2D hit)
    {
        if (hit.collider == null)
            return null;
        // A hit at zero distance is rejected, as is any hit that an attached PlatformCollider
        // refuses.
        if (hit.distance <= 0)
            return null;
        PlatformCollider externalColliderComponent = hit.collider.GetComponent<PlatformCollider>();
        if (externalColliderComponent != null && !externalColliderComponent.ValidateHit(hit))
            return null;
        return hit.collider.GetComponentInParent<Platform>();
    }

    Transform FindRaycastTarget(Platform platform, RaycastHit2D hit)
    {
        if (platform == null)
            return null;
        return GetFreeTarget(platform.GetRaycastTarget(hit));
    }

    /// <summary>
    /// Temporarily puts _freeJumpTarget in the _freeTarget slot so GetFreeTarget fills the jump
    /// helper. It then restores the slot, leaving the raycast helper's copy intact.
    /// </summary>
    protected virtual Transform FindJumpTarget(Platform platform, RaycastHit2D hit)
    {
        if (platform == null)
            return null;
        Transform raycastFreeTarget = _freeTarget;
        _freeTarget = _freeJumpTarget;
        Transform jumpTarget = GetFreeTarget(platform.GetJumpTarget(hit));
        _freeJumpTarget = _freeTarget;
        _freeTarget = raycastFreeTarget;
        return jumpTarget;
    }

    public float GetMaximumDistance()
    {
        return _isBoosted ? maxJumpDistanceBoosted : maxJumpDistance;
    }

    RaycastHit2D RaycastToTarget(Transform target)
    {
        float maxDist = GetMaximumDistance();
        Vector3 direction = (target.position - raycastOrigin.position);
        // The ray starts one unit along the normalized direction and runs maxDist - 1. The reach
        // from raycastOrigin is therefore maxDist, for example 12 units unboosted.
        RaycastHit2D hit = RaycastPlatforms(raycastOrigin.position + direction.normalized, direction, maxDist - 1);
        if (HitHasPlatformLayer(hit))
        {
            return hit;
        }
        return EMPTY_RAYCAST;
    }

    RaycastHit2D RaycastToAim()
    {
        return RaycastTo(_aimDir, true);
    }

    /// <summary>
    /// Each cone angle is scaled by aim force, so an angle of 20 at force 0.5 casts at 10 degrees.
    /// Only the first ray records _raycastBlock, and the first usable hit wins.
    /// </summary>
    RaycastHit2D RaycastToAimMultiple(RaycastConeData coneData)
    {
        RaycastHit2D hit;
        Vector2 dir;
        bool block = true;
        foreach (float f in coneData)
        {
            float a = f * _aimForce;
            dir = Quaternion.AngleAxis(a, Vector3.forward) * _aimDir;
            hit = RaycastTo(dir, block);
            block = false;
            if (hit.collider != null && hit.distance > 0)
            {
                return hit;
            }
        }
        return EMPTY_RAYCAST;
    }

    /// <summary>
    /// Spreads amountSide rays evenly over ±(cone size × aim force). For example, size 30, force
    /// 0.5 and 3 rays give sizeCone 15 and a step of 15, so rays are cast at -15, 0 and 15 degrees.
    /// The optional center ray is tried first and records _raycastBlock.
    /// </summary>
    RaycastHit2D RaycastToAimMultiple(float autoAimSearchConeSize, int amountSide, bool startWithCenterOne)
    {
        if (amountSide <= 1)
            return RaycastTo(_aimDir, true);

        RaycastHit2D hit;
        if (startWithCenterOne)
        {
            hit = RaycastTo(_aimDir, true);
            if (hit.collider != null && hit.distance > 0)
            {
                return hit;
            }
        }

        float sizeCone = Mathf.Lerp(0, autoAimSearchConeSize, _aimForce);
        float passAngle = sizeCone * 2 / (amountSide - 1);
        Quaternion rotation = Quaternion.AngleAxis(passAngle, Vector3.forward);
        Vector2 dir = Quaternion.AngleAxis(-sizeCone, Vector3.forward) * _aimDir;
        for (int i = 0; i < amountSide; ++i)
        {
            hit = RaycastTo(dir);
            if (hit.collider != null && hit.distance > 0)
            {
                return hit;
            }
            dir = rotation * dir;
        }
        return EMPTY_RAYCAST;
    }

    RaycastHit2D RaycastTo(Vector2 dir, bool block = false)
    {
        float maxDist = GetMaximumDistance();

        // The origin is offset by dir itself and the length is maxDist - 1, so full reach matches
        // maxDist only for a unit-length dir.
        RaycastHit2D hit = RaycastPlatforms(raycastOrigin.position + (Vector3)dir, dir, maxDist - 1);
        if (block)
        {
            // The block point is recorded before the layer check, so it can come from a
            // non-platform collider.
            if (hit.collider != null)
            {
                _raycastBlock = hit.point;
            }
            else
            {
                _raycastBlock = Vector2.zero;
            }
        }
        if (HitHasPlatformLayer(hit))
        {
            return hit;
        }
        return EMPTY_RAYCAST;
    }

	public bool IsAiming()
	{
		return _isAiming;
	}

	public void StartAim(Vector2 direction, float force)
	{
		// Aiming cannot start while already aiming or during a jump.
		if (IsAiming () || IsMoving ())
			return;
		_isAiming = true;
		DispatchStateUpdated ();
		UpdateAim (direction, force);
	}

	public void StopAim()
	{
		if (!IsAiming ())
			return;
		// Clears aim state and both targets, so the next StartAim searches from scratch with the
		// whenNoTarget cone.
		_isAiming = false;
		_aimDir = Vector2.zero;
		_aimForce = 0;
		DispatchStateUpdated ();
		ResetJumpTarget ();
		ResetRaycastTarget ();
	}

	public void UpdateAim(Vector2 direction, float force)
	{
		_aimDir = direction;
		_aimForce = force;
		AimForPlatforms ();
	}

	/// <summary>
	/// Fails if not aiming, or if no jump target is held, in which case aiming is also stopped. The
	/// final input reruns the search before jumping and is remembered as the last valid direction.
	/// </summary>
	public bool JumpAttempt(Vector2 direction, float force)
	{
		if (!IsAiming ())
			return false;
		if (_jumpTarget == null) {
			StopAim ();
			return false;
		}
		UpdateAim (direction, force);
		_lastValidAimDirection = AimDirection;
		JumpTo (_jumpTarget, _targetPlatform);
		StopAim ();
		return true;
	}

	protected virtual void JumpTo(Transform jumpTarget, Platform platform)
	{
		if (_jumpTarget == null)
			return;

		// Direction from the jumper to the landing point, reused to push reactive platforms both
		// ways.
		LastJumpDirection = (((Component)jumpTarget).transform.position - transform.position).normalized;

		StopFluctuating();

		// The platform being left is pushed opposite to the jump, at the body's center of mass,
		// with strength scaled by mass.
		if (currentReactivePlatform != null && !currentReactivePlatform.Equals(null)) {
			currentReactivePlatform.ApplyForce(-LastJumpDirection*mass, _rigidbody.position + _rigidbody.centerOfMass);
		}
        
        RemoveFromGround ();
		SetMovingState (true);
		// jumpTarget's local pose is passed below, so it is read relative to jumpTarget.parent,
		// the same transform handed to ChangeGround.
		ChangeGround (platform, jumpTarget.parent);

		TweenJumpTo (jumpTarget.localPosition, jumpTarget.localRotation.eulerAngles, jumpTarget.position - transform.position);
	}


	protected virtual void TweenJumpTo( Vector3 toLocalPosition, Vector3 toLocalRotation, Vector3 distance)
	{
		// Duration is local distance over jumpSpeed, so 6 units at speed 10 takes 0.6 s.
		float movementDuration = Vector2.Distance (transform.localPosition, toLocalPosition) / jumpSpeed;

		// Points the body's up axis along the jump before moving.
		transform.rotation = Quaternion.FromToRotation(Vector3.up, distance);

		_jumpSequence = DOTween.Sequence();
		_jumpSequence.Insert(0, transform.DOLocalMove (toLocalPosition, 
			movementDuration).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear).OnComplete(() => {transform.localRotation = Quaternion.Euler(toLocalRotation); OnCompleteJump();}));

		// Adds a 180° spin between the two fractions of the flight. With 0.6 s, 0.2 and 0.8, it
		// starts at 0.12 s and lasts 0.36 s.
		if (doesRotate) {
			Vector3 rotationTarget = new Vector3 (0, 0, 180);
			_jumpSequence.Insert (movementDuration * whenToStartRotation, transform.DOLocalRotate (
				rotationTarget, movementDuration * (whenToFinishRotation - whenToStartRotation), RotateMode.LocalAxisAdd).SetEase (Ease.Linear)); 
		}
		// The move tween itself is linear. jumpEase shapes the whole sequence, including the spin.
		_jumpSequence.SetEase( jumpEase);
	}

    public override void StopMoving()
    {
	    // Killing the sequence stops an in-flight jump so physics or a new jump can take over.
	    if (_jumpSequence != null)
	    {
		    _jumpSequence.Kill();
		    _jumpSequence = null;
	    }
	    SetMovingState(false);
    }

    /// <summary>
    /// Runs from the move tween's completion. The ground it now holds is pushed along the jump
    /// direction, then moving state is cleared.
    /// </summary>
    void OnCompleteJump()
	{
		if (currentReactivePlatform != null && !currentReactivePlatform.Equals(null)) {
			currentReactivePlatform.ApplyForce(LastJumpDirection*mass, _rigidbody.position + _rigidbody.centerOfMass);
		}
		StopMoving();
    }
	#endregion
}
