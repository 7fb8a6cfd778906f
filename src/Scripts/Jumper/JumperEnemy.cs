/*
 * Drives an enemy that aims along a direction, finds a platform within maxJumpDistance by
 * raycasting, and tweens itself onto a jump point on that platform. Update runs only one frame in
 * every framesToSkip + 1. On those frames it raises OnJumperPreUpdate and then, while aiming,
 * refreshes the raycast target and the jump target. Callers use StartAim, then UpdateAim, then
 * JumpAttempt (which re-checks the targets before jumping) or StopAim. Fluctuate throws the enemy
 * into a dynamic rigidbody drift, and the drift ends when CheckGround next succeeds. Targets are
 * held in two reusable helper transforms that copy a platform's target transforms.
 */
using UnityEngine;

using DG.Tweening;

[RequireComponent(typeof(Rigidbody2D))]
public class JumperEnemy : Platformer
{
    /// <summary>
    /// Raised on each processed (non-skipped) update, before the raycasts are refreshed.
    /// </summary>
    public delegate void DelOnJumperPreUpdate();
    public event DelOnJumperPreUpdate OnJumperPreUpdate;

    public UnityEngine.Vector2 AimDirection
    {
        get
        {
            return _aimDir;
        }
    }

    public UnityEngine.Transform RaycastTarget
    {
        get
        {
            return _raycastTarget;
        }
    }

    /// <summary>
    /// Reads _raycastTarget directly, so it needs a confirmed target; the field is null whenever
    /// none is held.
    /// </summary>
    public Vector2 RaycastTargetDirection
    {
        get
        {
            return _raycastTarget.position - raycastOrigin.position;
        }
    }

    public Vector2 RaycastOriginPosition
    {
        get
        {
            return raycastOrigin.position;
        }
    }

    #region PlatformInteraction

    [Header("Platform Interaction")]
    public float mass = 2;

    #endregion

    #region MovementSetup

    [Header("Movement setup")]
    public Ease jumpEase = Ease.Linear;
    public float jumpSpeed = 10f;
    public float maxJumpDistance = 12f;

    public bool lookToAim = true;
    public bool lookToGrounding = true;

    #endregion

    #region RaycastSetup

    [Header("Search raycast setup")]
    public Transform raycastOrigin;

    #endregion

    #region FluctuationOnUngrounded

    [Header("Fluctuate on ungrounded")]
    public float angularSpeed = 5f;
    public float translationSpeed = 5f;

    #endregion

    #region Optimizations

    [Header("Optmizations")]
    public int framesToSkip = 10;

    #endregion

    #region Caches

    private int _skippedFrames = 0;
    private Platform _targetPlatform = null;
    private Transform _raycastTarget = null;
    private Transform _jumpTarget = null;
    /// <summary>
    /// Single helper transform holding a copy of the platform's raycast target; created on first
    /// use and overwritten on every later copy.
    /// </summary>
    private Transform _freeTarget = null;
    /// <summary>
    /// Separate helper for the jump target, so copying a jump target does not overwrite the raycast
    /// copy.
    /// </summary>
    private Transform _freeJumpTarget = null;

    private bool _isAiming = false;
    private bool _isJumpTargeted = false;

    private UnityEngine.Vector2 _aimDir;

    protected Sequence _jumpSequence;

    private Rigidbody2D _rigidbody;

    #endregion

    #region Awake

    protected override void Awake()
    {
        base.Awake();

        // A random starting count gives separate instances different processed frames.
        _skippedFrames = Random.Range(0, framesToSkip);
        _rigidbody = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Copies parent, position, rotation and scale onto the helper, which is created lazily and
    /// reused. The result is a sibling of the platform's transform, and each call returns the same
    /// object with new values. Null input returns null and leaves the helper untouched.
    /// </summary>
    private Transform GetFreeTarget(Transform targetTransform)
    {
        if (targetTransform == null)
        {
            return null;
        }

        if (_freeTarget == null)
        {
            GameObject freeTarget = new GameObject("Free Target for " + gameObject.name);
          _freeTarget = freeTarget.transform;
        }

        _freeTarget.parent = targetTransform.parent;
        _freeTarget.position = targetTransform.position;
        _freeTarget.rotation = targetTransform.rotation;
        _freeTarget.localScale = targetTransform.localScale;

        return _freeTarget;
    }

    #endregion

    #region Update

    void Update()
    {
        // While paused the frame counter does not advance either.
        if (PersistentSingleton<GameManager>.instance != null && PersistentSingleton<GameManager>.instance.IsPaused())
        {
            return;

        }

        if (_skippedFrames < framesToSkip)
        {
            _skippedFrames++;
            return;
        }

        _skippedFrames = 0;

        if (OnJumperPreUpdate != null)
        {
            OnJumperPreUpdate.Invoke();
        }

        UpdateRaycasts();
    }

    /// <summary>
    /// Does nothing unless aiming. It casts along _aimDir, confirms the hit with a ray aimed at the
    /// target found, and falls back to re-confirming the previously stored target. It stores the
    /// raycast and jump targets only when both are found; otherwise it clears both.
    /// </summary>
    void UpdateRaycasts()
    {
        if (IsAiming())
        {
            //get target by the wanted direction
            RaycastHit2D hit = RaycastToAim();
            Platform targetPlatform = FindPlatform(hit);
            Transform raycastTarget = FindRaycastTarget(targetPlatform, hit);

            //confirmate it repeating its position in the future
            Transform confirmatedPlatform = ConfirmRaycastTarget(targetPlatform, raycastTarget, out hit);

            //if the new one isn't confirmed,
            if (confirmatedPlatform == null && _raycastTarget != null)
            {
                //try to confirmate the old one
                targetPlatform = _targetPlatform;
                raycastTarget = _raycastTarget;
                confirmatedPlatform = ConfirmRaycastTarget(targetPlatform, raycastTarget, out hit);
            }

            //if the raycast target got validated
            if (confirmatedPlatform != null)
            {

                //search jump target
                Transform jumpTarget = FindJumpTarget(targetPlatform, hit);
                if (jumpTarget != null)
                {
                    SetRaycastTarget(targetPlatform, raycastTarget);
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
    }

    [Button]
    public void Fluctuate()
    {
        // Direction depends on state. Mid-jump, the tween is stopped and the push goes along
        // -transform.up. At rest and kinematic, it goes along transform.up. Otherwise it goes
        // along world up.
        Vector3 dir = Vector3.up;
        if (IsMoving())
        {
            StopMoving();
            dir = -transform.up;
        }
        else if (_rigidbody.isKinematic)
        {
            dir = transform.up;
        }

        if (IsGrounded())
        {
            RemoveFromGround();
        }

        ResetJumpTarget();

        // The body must be dynamic for the velocities set below to move it.
        if (_rigidbody.isKinematic)
        {
            _rigidbody.isKinematic = false;
        }

        _rigidbody.velocity = dir * translationSpeed;
        // Rigidbody2D angular velocity is in degrees per second.
        _rigidbody.angularVelocity = angularSpeed;
    }

    public void StopRigidbody()
    {
        _rigidbody.velocity = new Vector2(0, 0);
        _rigidbody.angularVelocity = 0;
    }

    /// <summary>
    /// Any successful ground check ends a drift started by Fluctuate.
    /// </summary>
    protected override bool CheckGround(RaycastHit2D hit)
    {
        if (base.CheckGround(hit))
        {
            StopFluctuating();
            return true;
        }
        return false;
    }

    /// <summary>
    /// No-op when already kinematic; otherwise freezes the body in place so the ground logic
    /// controls it again.
    /// </summary>
    private void StopFluctuating()
    {
        if (!_rigidbody.isKinematic)
        {
            _rigidbody.isKinematic = true;
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.angularVelocity = 0;
        }
    }

    #endregion

    #region Jump Target

    public bool IsJumpTargeted()
    {
        return _isJumpTargeted;
    }

    public void SetJumpTarget(Transform jumpTarget)
    {
        // Null and an identical target are ignored. The state event fires only when the flag goes
        // from false to true, not when one target replaces another.
        if (jumpTarget == _jumpTarget || jumpTarget == null)
        {
            return;
        }

        _jumpTarget = jumpTarget;

        if (!_isJumpTargeted)
        {
            _isJumpTargeted = true;
            DispatchStateUpdated();
        }
    }

    public void ResetJumpTarget()
    {
        if (!IsJumpTargeted())
        {
            return;
        }

        _jumpTarget = null;

        if (_isJumpTargeted)
        {
            _isJumpTargeted = false;
            DispatchStateUpdated();
        }
    }

    #endregion

    #region Target Raycast

    /// <summary>
    /// A null platform or target leaves the previous pair in place; clearing is done only by
    /// ResetRaycastTarget.
    /// </summary>
    public void SetRaycastTarget(Platform platform, Transform raycastTarget)
    {
        //if both are equal or the target is null
        if ((platform == _targetPlatform && _raycastTarget == raycastTarget)
            || raycastTarget == null
            || platform == null)
        {
            return;
        }
        
        _targetPlatform = platform;
        _raycastTarget = raycastTarget;
    }

    public void ResetRaycastTarget()
    {
        if (_raycastTarget == null)
        {
            return;
        }

        _targetPlatform = null;
        _raycastTarget = null;
    }

    /// <summary>
    /// Casts from the origin toward the candidate target and requires the same Platform to be hit.
    /// It then asks that platform for the target at the new hit, and repeats while that target is a
    /// different object from the one just aimed at. Any lost platform or target returns null. The
    /// out hit is the last ray's hit, which FindJumpTarget then uses.
    /// </summary>
    Transform ConfirmRaycastTarget(Platform platform, Transform raycastTarget, out RaycastHit2D hit)
    {
        if (raycastTarget == null || platform == null)
        {
            hit = new RaycastHit2D();
            return null;
        }

        //get targets
        hit = RaycastToTarget(raycastTarget);

        Platform hitPlatform = FindPlatform(hit);
        //if lost the target, fail to confirmate
        if (platform != hitPlatform)
        {
            return null;
        }

        Transform hitTarget = FindRaycastTarget(hitPlatform, hit);

        //lost target
        if (hitTarget == null)
        {
            return null;
        }

        //while new target found it's different from the previous one, continue confirmation
        while (raycastTarget != hitTarget)
        {
            raycastTarget = hitTarget;
            hit = RaycastToTarget(hitTarget);
            hitPlatform = FindPlatform(hit);

            if (platform != hitPlatform)
            {
                return null;
            }

            hitTarget = FindRaycastTarget(hitPlatform, hit);

            if (hitTarget == null)
            {
                return null;
            }
        }

        return hitTarget;
    }

    #endregion

    #region Target Search
    /// <summary>
    /// Rejects an empty hit, a zero distance (a 2D ray that starts inside a collider reports 0), a
    /// hit its PlatformCollider refuses, and anything under a Door. Otherwise it returns the
    /// nearest Platform up the hierarchy.
    /// </summary>
    private Platform FindPlatform(RaycastHit2D hit)
    {
        //confirm that hit happened
        if (hit.collider == null || hit.distance <= 0)
        {
            return null;
        }

        PlatformCollider pcol = hit.collider.GetComponent<PlatformCollider>();
        if (pcol != null && !pcol.ValidateHit(hit))
        {
            return null;
        }

        if (hit.collider.GetComponentInParent<Door>() != null)
        {
            return null;
        }

        //get hit platform
        return hit.collider.GetComponentInParent<Platform>();
    }

    private Transform FindRaycastTarget(Platform platform, RaycastHit2D hit)
    {
        if (platform == null)
        {
            return null;
        }

        return GetFreeTarget(platform.GetRaycastTarget(hit));
    }

    protected virtual Transform FindJumpTarget(Platform platform, RaycastHit2D hit)
    {
        if (platform == null)
        {
            return null;
        }

        // Temporarily puts the jump helper into _freeTarget so GetFreeTarget writes into it. Both
        // helpers are then restored, and the raycast copy is left unchanged. On the first call the
        // jump helper is null, so a new object is created and kept.
        Transform raycastFreeTarget = _freeTarget;
        _freeTarget = _freeJumpTarget;
        Transform jumpTarget = GetFreeTarget(platform.GetJumpTarget(hit));
        _freeJumpTarget = _freeTarget;
        _freeTarget = raycastFreeTarget;
        return jumpTarget;
    }

    #endregion

    #region RaycastTarget

    /// <summary>
    /// The ray starts one unit from the origin toward the target and is cast maxJumpDistance - 1
    /// long. With 12 it starts 1 unit out and runs 11, reaching 12 from the origin. A hit not on a
    /// platform layer becomes an empty hit whose collider is null.
    /// </summary>
    RaycastHit2D RaycastToTarget(Transform target)
    {
        //get enemy target maximum distance
        float distance = maxJumpDistance;

        //get the normal to the target
        Vector3 deltaTarget = target.position - raycastOrigin.position;

        //search platform at the wanted target
        RaycastHit2D hit = RaycastPlatforms(raycastOrigin.position + deltaTarget.normalized, deltaTarget, distance - 1);

        //confirm if a target is found

        if (HitHasPlatformLayer(hit))
        {
            return hit;
        }
        return new RaycastHit2D();
    }

    RaycastHit2D RaycastToAim()
    {
        return RaycastTo(_aimDir);
    }

    /// <summary>
    /// dir is not normalized here, so both the start offset and the drawn ray scale with its
    /// length. Green rays in the Scene view mark a platform hit and yellow rays a miss.
    /// </summary>
    RaycastHit2D RaycastTo(Vector2 dir)
    {
        //get enemy target maximum distance
        float distance = maxJumpDistance;

        //search platform at the wanted direction
        RaycastHit2D hit = RaycastPlatforms(raycastOrigin.position + (Vector3)dir, dir, distance - 1);

        if (HitHasPlatformLayer(hit))
        {
            Debug.DrawRay(raycastOrigin.position + (Vector3)dir, dir * (distance - 1), Color.green);
            return hit;
        }
        else
        {
            Debug.DrawRay(raycastOrigin.position + (Vector3)dir, dir * (distance - 1), Color.yellow);
        }

        return new RaycastHit2D();
    }

    #endregion

    #region Aiming

    public bool IsAiming()
    {
        return _isAiming;
    }

    /// <summary>
    /// Refused while already aiming or while a jump tween is moving the enemy.
    /// </summary>
    public void StartAim(UnityEngine.Vector2 direction)
    {
        if (IsAiming() || IsMoving())
        {
            return;
        }

        _isAiming = true;
        DispatchStateUpdated();

        UpdateAim(direction);
    }

    public void StopAim()
    {
        if (!IsAiming())
        {
            return;
        }

        _isAiming = false;
        DispatchStateUpdated();
        
        // Both targets are cleared so a later StartAim begins with no stale target.
        ResetJumpTarget();
        ResetRaycastTarget();
    }

    /// <summary>
    /// Only stores the direction; the raycasts using it run on the next processed update or in
    /// JumpAttempt.
    /// </summary>
    public void UpdateAim(UnityEngine.Vector2 direction)
    {
        _aimDir = direction;

        if (lookToAim)
        {
            SetLookingDirection(_aimDir);
        }
    }

    #endregion

    #region Jump 

    /// <summary>
    /// Needs a jump target from an earlier update, then refreshes the raycasts so a target lost
    /// since then cancels the jump. Aiming is stopped on every path past the first check.
    /// </summary>
    public bool JumpAttempt()
    {
        //if not aiming, you cannot do this attempt
        if (!IsAiming())
        {
            return false;
        }

        //if has no jump target, can't jump
        if (_jumpTarget == null)
        {
            StopAim();
            return false;
        }

        UpdateRaycasts();

        if (_jumpTarget == null)
        {
            StopAim();
            return false;
        }

        JumpTo(_jumpTarget, _targetPlatform);
        StopAim();

        return true;
    }

    /// <summary>
    /// Pushes the current reactive platform opposite the aim, scaled by mass, as take-off recoil.
    /// It then leaves the ground, marks moving, and calls ChangeGround with the target's parent.
    /// The tween receives the target's local position and rotation, which are relative to that
    /// parent.
    /// </summary>
    protected virtual void JumpTo(Transform jumpTarget, Platform platform)
    {
        if (currentReactivePlatform != null && !currentReactivePlatform.Equals(null))
        {
            currentReactivePlatform.ApplyForce(-_aimDir * mass, transform.position);
        }
        StopFluctuating();
        RemoveFromGround();
        SetMovingState(true);
        ChangeGround(platform, jumpTarget.parent);
        TweenJumpTo(jumpTarget.localPosition, jumpTarget.localRotation.eulerAngles, jumpTarget.position - transform.position);
    }

    /// <summary>
    /// Duration is the planar distance between the current and target local positions divided by
    /// jumpSpeed; 6 units at 10 gives 0.6 s. During flight the body's up axis points along the
    /// world offset to the target. The target's local rotation is applied only on completion. The
    /// inner move is linear, and jumpEase shapes the whole sequence.
    /// </summary>
    protected virtual void TweenJumpTo(UnityEngine.Vector3 toLocalPosition, UnityEngine.Vector3 toLocalRotation, Vector3 distance)
    {
        float time = Vector2.Distance(transform.localPosition, toLocalPosition) / jumpSpeed;
        
        transform.rotation = Quaternion.FromToRotation(Vector3.up, distance);

        _jumpSequence = DOTween.Sequence();

        _jumpSequence.Insert(0.0f, transform.DOLocalMove(toLocalPosition, time, false).SetEase(Ease.Linear).OnComplete(() =>
        {
            transform.localRotation = Quaternion.Euler(toLocalRotation);
            OnCompleteJump();
        }
        ));

        _jumpSequence.SetEase(jumpEase);

    }

    /// <summary>
    /// Kill(false) does not complete the tween, so OnCompleteJump and the landing rotation are
    /// skipped when a jump is interrupted.
    /// </summary>
    public override void StopMoving()
    {
        if (_jumpSequence != null)
        {
            _jumpSequence.Kill(false);
            _jumpSequence = null;
        }

        SetMovingState(false);
    }

    /// <summary>
    /// Applies the landing push along the aim to the platform that is current after the jump, then
    /// ends the moving state.
    /// </summary>
    void OnCompleteJump()
    {
        //if platform have a rigidbody (since this may change up to jump time)
        if (currentReactivePlatform != null && !currentReactivePlatform.Equals(null))
        {
            //apply force on it
            currentReactivePlatform.ApplyForce(_aimDir * mass, transform.position);
        }

        if (lookToGrounding)
        {
            SetLookingDirection(_aimDir);
        }
        StopMoving();
    }

    #endregion

    #region Random Edition

    /// <summary>
    /// X scale becomes 1 when dir lies on transform.right's side or is perpendicular to it, and -1
    /// otherwise. Y and Z scale are reset to 1. Facing right with dir (-1, 0) gives a dot of -1, so
    /// X becomes -1. transform.right ignores scale, so repeated calls do not flip back and forth.
    /// </summary>
    public void SetLookingDirection(Vector3 dir)
    {
        bool flip = true;

        if (Vector3.Dot(transform.right, dir) < 0)
        {
            flip = false;
        }

        transform.localScale = new UnityEngine.Vector3(flip ? 1 : -1, 1, 1);
    }

    #endregion
}
