/*
 * Runs one AI jump that may cling to a ceiling. Enabling it disables the Platformer, plays an
 * optional pre-jump, then tweens the Rigidbody2D straight up by maxHeight. Touching a ground-layer
 * collider while rising box-casts upward, snaps the body to the ceiling and waits. Reaching the
 * top without contact waits in the air instead. Either way TweenDown then raycasts to the ground
 * below, moves and rotates the body onto it, and calls FinishJump part way through the descent.
 * FinishJump grounds the Platformer and deactivates the action. currentTween and goingUp are
 * shared between the tween code and the contact handlers to decide when a contact counts.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(Rigidbody2D))]
public class AI_SingleJumpIntoCeiling : AI_SingleMove
{
    /// <summary>
    /// Describes the upward box cast that finds the ceiling, and where the body sits relative to
    /// the hit point once it clings.
    /// </summary>
    [System.Serializable]
    public class BoxcastData
    {
        public float raycastOriginOffset;
        public Vector2 boxCastSize;
        public float boxCastAngleOffset;
        public float boxCastMaxDistance = 10f;
        [Space]
        public Vector2 whereToClingOffset;
    }
    private Rigidbody2D rb;
    private Platformer platformer;

    [Space(10)]
    public Enabler whenEffectivelyJump;
    public Enabler whenOnTopHeight;

    /// <summary>
    /// When set, only trigger contacts can stop the rise; solid collisions are ignored.
    /// </summary>
    public bool useTriggersToStopJumpOnly;

    [Header("Tween data")]
    public LayerMask ground;
    public float timeInPreJump = 1f;
    public float speedGoingUp = 1f;
    public float speedGoingDown = 1f;
    public float speedGoingDownAfterHit = 1f;
    public float maxHeight;
    public float forceToApplyOnGround;
    public float timeSpentInCeiling = 2f;
    public float timeSpentInVel0 = 1f;
    /// <summary>
    /// Fraction of the descent duration after which FinishJump runs. For example, 0.8 with a
    /// 2-second descent calls it at 1.6 seconds.
    /// </summary>
    public float timeToCallJumpEnd = 0.8f;
    public Ease easeGoingUp = Ease.OutSine;
    public Ease easeGoingDownNormal = Ease.InSine;
    public Ease easeGoingDownHitCeiling = Ease.Linear;
    [Space]
    public BoxcastData whenHitBoxcastData;
   
    [Header("Feedback")]
    public Animator animator;
    public string preJumpParameter = "PreJump";
    public string velocityParameter = "VelocityY";
    public string stompingCeilingParameter = "Stomping";
    private int preJumpID;
    private int velocityID;
    private int stompingCeilingID;
    public SoundEffect sfx_onJump;
    public SoundEffect sfx_onStompCeiling;

    /// <summary>
    /// True from TweenUp until TweenDown starts, which includes the wait while clinging to the
    /// ceiling.
    /// </summary>
    private bool goingUp;
    private Tween currentTween;
    /// <summary>
    /// Position at the previous tween update, used to turn each step into the velocity animator
    /// parameter.
    /// </summary>
    private Vector3 _oldPosition;

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;

        // In edit mode Awake has not run, so the body is looked up here instead.
        if (rb == null) rb = GetComponentInParent<Rigidbody2D>();

        Vector2 origin = rb.position + (Vector2)(transform.up * whenHitBoxcastData.raycastOriginOffset);

        Gizmos.DrawWireCube(origin, whenHitBoxcastData.boxCastSize);
        Gizmos.DrawLine(rb.position, rb.position + (Vector2)(transform.rotation * whenHitBoxcastData.whereToClingOffset));        
    }

    protected override void Awake()
    {
        base.Awake();
        platformer = GetComponent<Platformer>();
        rb = GetComponent<Rigidbody2D>();

        preJumpID = Animator.StringToHash(preJumpParameter);
        velocityID = Animator.StringToHash(velocityParameter);
        stompingCeilingID = Animator.StringToHash(stompingCeilingParameter);
    }
    /// <summary>
    /// The tween moves the body directly, so the Platformer stays disabled for the whole action;
    /// OnDisable turns it back on.
    /// </summary>
    void OnEnable()
    {
        if (platformer) platformer.enabled = false;

        MakeTween();
    }
    private void MakeTween()
    {
        StartCoroutine(TweenUpRoutine());
    }
    IEnumerator TweenUpRoutine()
    {
        if (timeInPreJump > 0)
        {
            FeedbackPreJump(true);
            yield return new WaitForSeconds(timeInPreJump);
            // Before the tween exists, sets the velocity parameter to speedGoingUp times 100, the
            // same scale FeedbackVelocity uses.
            FeedbackVelocity(transform.up * speedGoingUp);
            FeedbackPreJump(false);
        }

        // currentTween is assigned only after the pre-jump wait, so contacts during the pre-jump
        // are ignored.
        currentTween = TweenUp().OnComplete(() =>
        {
            StartCoroutine(TweenDownAfterSomeTime(timeSpentInVel0, false));
        });
    }
    private void StopTween()
    {
        if (currentTween != null && currentTween.IsPlaying() )
            currentTween.Kill(false);
    }

    private Tween TweenUp()
    {
        whenEffectivelyJump.SetActive(true);
        if (sfx_onJump != null) sfx_onJump.PlaySound(transform);

        if (platformer != null)
        {
            if (forceToApplyOnGround > 0)
                platformer.ApplyForceToGround(-transform.up * forceToApplyOnGround, transform.position);

            platformer.RemoveFromGround();
        }

        Vector3 position = transform.position + transform.up * maxHeight;
        goingUp = true;

        SetInitialPosition();

        // Duration is distance over speed. For example, maxHeight 4 and speedGoingUp 2 give a
        // 2-second rise.
        return DOTween.To(GetPosition, SetPosition, position, maxHeight / speedGoingUp).SetEase(easeGoingUp);
    }

    private Tween TweenDown(bool hitCeiling)
    {
        // The landing spot is the first ground hit within 100 units straight below the body.
        RaycastHit2D result = Physics2D.Raycast(transform.position, -transform.up, 100f, ground.value);

        Vector3 targetPosition = result.point;
        // Converts the ground normal to a z rotation that stands the body along it. A flat floor
        // with normal (0,1) gives atan2 of 90 degrees, so -90 + 90 = 0. A wall with normal (1,0)
        // gives -90.
        Vector3 direction = Vector3.forward * (-90 + 57.29578f * Mathf.Atan2(result.normal.y, result.normal.x));


        Sequence seq = DOTween.Sequence();
        float speed = hitCeiling ? speedGoingDownAfterHit : speedGoingDown;

        SetInitialPosition();

        // The descent always lasts maxHeight divided by the chosen speed, however far the ground
        // actually is.
        seq.Append(DOTween.To(GetPosition, SetPosition, targetPosition, maxHeight / speed).SetEase(hitCeiling ? easeGoingDownHitCeiling : easeGoingDownNormal));
        // Inserted at time 0, so the rotation runs alongside the move over the same duration.
        seq.Insert(0, transform.DORotate(direction, maxHeight / speed).SetEase(Ease.InOutExpo));

        if (platformer != null)
            platformer.RemoveFromGround();

        seq.InsertCallback(maxHeight / speed * timeToCallJumpEnd, FinishJump);

        goingUp = false;

        return seq;
    }

    IEnumerator FinishJumpInTime(float time)
    {
        yield return new WaitForSeconds(time);
        FinishJump();
    }

    void OnDisable()
    {
        if (platformer) platformer.enabled = true;
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {
        // A null tween means the pre-jump or a ceiling or top wait is in progress, so the contact
        // is ignored.
        if (currentTween == null) return;

        // Layer mask test. For example, a collider on layer 8 gives 1 << 8 = 256, and that bit
        // must be set in ground.
        if (goingUp && (ground.value & 1 << collider.gameObject.layer) != 0)
        {
            var hit = CastToGround();
            
            if (hit.collider != null)
            {
                Debug.DrawLine(hit.point - Vector2.one, hit.point + Vector2.one, Color.cyan, 5);
                Debug.DrawLine(hit.point - new Vector2(1, -1), hit.point + new Vector2(1, -1), Color.cyan, 5);
                
                // MovePosition acts on the next physics step, while setting transform.position
                // moves the body at once, so the snap is immediate.
                rb.MovePosition(hit.point + (Vector2)(transform.rotation * whenHitBoxcastData.whereToClingOffset));
                transform.position = hit.point + (Vector2)(transform.rotation * whenHitBoxcastData.whereToClingOffset);
            }
            else
            {
              // With no ceiling found by the box cast, the rise keeps playing and a later contact
              // can try again.
              return;
            }

            StopTween();

            Platform platform = collider.GetComponentInParent<Platform>();
            if (platformer != null && platform != null)
                platformer.ForceAddToGround(platform);

            // Clearing the tween makes further contacts be ignored until TweenDown assigns a new
            // one.
            currentTween = null;

            StartCoroutine(TweenDownAfterSomeTime(timeSpentInCeiling, true));
        }
    }

    RaycastHit2D CastToGround()
    {
        // Casts from a point offset along the body's up axis, with the box turned by the body's
        // rotation plus the configured angle, and only against the ground mask.
        Debug.DrawRay(rb.position + (Vector2)transform.up * whenHitBoxcastData.raycastOriginOffset, transform.up * whenHitBoxcastData.boxCastMaxDistance, Color.red, 5f);
        return Physics2D.BoxCast(rb.position + (Vector2)transform.up * whenHitBoxcastData.raycastOriginOffset,
                                whenHitBoxcastData.boxCastSize,
                                rb.rotation + whenHitBoxcastData.boxCastAngleOffset,
                                transform.up,
                                whenHitBoxcastData.boxCastMaxDistance,
                                ground.value);
    }

    /// <summary>
    /// Solid collisions use the same ceiling logic as triggers unless useTriggersToStopJumpOnly is
    /// set.
    /// </summary>
    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (useTriggersToStopJumpOnly) return;

        OnTriggerEnter2D(collision.collider);
    }
    /// <summary>
    /// A ceiling wait plays the stomping feedback, and a top-of-jump wait toggles whenOnTopHeight
    /// instead. The velocity parameter is zeroed for the duration of the wait.
    /// </summary>
    IEnumerator TweenDownAfterSomeTime(float time, bool ceiling)
    {
        if (ceiling)
            FeedbackHitCeiling(true);
        else
            whenOnTopHeight.SetActive(true);

        FeedbackVelocity(Vector3.zero);

        yield return new WaitForSeconds(time);

        if (ceiling)
            FeedbackHitCeiling(false);
        else
            whenOnTopHeight.SetActive(false);

            

        currentTween = TweenDown(ceiling);
    }
    void FinishJump()
    {
        whenEffectivelyJump.SetActive(false);

        // This runs from inside the descent sequence, so killing it stops the remaining part of
        // the move and rotation where they are.
        StopTween();

        if (platformer != null)
        {
            platformer._isGrounded = true;

            if (forceToApplyOnGround > 0f)
                platformer.ApplyForceToGround(-transform.up * forceToApplyOnGround, transform.position);
        }

        // Ends the action through the inherited Deactivate once the body is grounded.
        Deactivate();
    }

    Vector3 GetPosition()
    {
        return (Vector3)rb.position;
    }
    /// <summary>
    /// Called before each tween so that its first velocity step is measured from where that tween
    /// starts.
    /// </summary>
    void SetInitialPosition()
    {
        _oldPosition = rb.position;
    }
    void SetPosition(Vector3 value)
    {
        rb.MovePosition(value);
        // The value is the positional change between tween updates, not a per-second velocity.
        FeedbackVelocity(value - _oldPosition);
        _oldPosition = value;
    }

    void FeedbackPreJump(bool isPreJumping)
    {
        animator.SetBool(preJumpID, isPreJumping);
    }

    void FeedbackHitCeiling(bool itHittingCeiling)
    {
        animator.SetBool(stompingCeilingID, itHittingCeiling);
        if(itHittingCeiling && sfx_onStompCeiling != null) sfx_onStompCeiling.PlaySound(transform);
    }

    void FeedbackVelocity(Vector3 velocity)
    {
        var up = Vector3.Project(velocity, this.transform.up);
        // Projecting onto up and taking the dot product gives the signed movement along up, scaled
        // by 100. For example, a 0.02 step upward gives 2, and the same step downward gives -2.
        var targetVelocity = (Vector3.Dot(up, this.transform.up) * 100);
        animator.SetFloat(velocityID, targetVelocity);
    }
}
