/*
 * Turns a force applied at a world point into discrete, tween-driven reactions. ApplyForce calls
 * CalculateForce to measure the force's turning component around the center of mass. Depending on
 * that component it starts a Move tween, starts a Bump coroutine, or does nothing. Subclasses
 * supply the actual tweens through the abstract TweenInBump, TweenOutBump, TweenMove and
 * BackToRestBumpPosition. bumpRoutine, bumpTween and moveTween hold the running state, so later
 * forces can be ignored, extend a bump or restart it. Feedback goes out both through C# events and
 * through the serialized UnityEvents and Enablers.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.Events;

public abstract class DiscreteReactivePlatform : MonoBehaviour, IReactivePlatform {

    /// <summary>
    /// Looked up in parents on Awake; here it only gates the force-to-inside check, which is
    /// skipped when no Rigidbody2D is found.
    /// </summary>
    Rigidbody2D body;
    public Vector2 centerOfMassOffset;
    
    public float forceToShow;
    public float forceToBump = 3f;
    public float forceToMove = 70f;

    public float timeBumpingIn = 0.1f;
    public bool killBumpWhenMove;
    public bool bumpOnlyWhenTweenEnded = true;
    Tween bumpTween;
    Coroutine bumpRoutine;
    /// <summary>
    /// Remaining hold time of the current bump; every accepted Bump call resets it to
    /// timeBumpingIn, so repeated pushes keep the platform held in.
    /// </summary>
    float bumpTimeCount;

    public bool moveOnlyWhenTweenEnded = true;
    Tween moveTween;

    public event DelDiscreteReactivePlatformEvent OnForceToInside;
    public event DelDiscreteReactivePlatformEvent OnBump;
    public event DelDiscreteReactivePlatformEvent OnMove;
    [Space(10)]
    public DiscreteRotationPlatformsEvents events;
    [System.Serializable]
    public class DiscreteRotationPlatformsEvents
    {
        public UnityEvent onBump;
        public UnityEvent onMove;
        public UnityEvent onForceToInside;
        public Enabler whileTweeningBump;
        public Enabler whileTweeningRotate;
    }

    #region Logic
    protected virtual void Awake()
    {
        body = GetComponentInParent<Rigidbody2D>();
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(GetCenterOfMass(), 0.25f);
    }

    public void ApplyForce(Vector2 force, Vector2 forceOrigin)
    {
        ForceInfo forceInfo = CalculateForce(force, forceOrigin);

        // Only the magnitude is compared, so either turning direction counts: with defaults a
        // value of 80 moves, 5 bumps, and 2 does nothing.
        float absForceRotation = Mathf.Abs(forceInfo.forceRotation);
        if (absForceRotation > forceToMove)
        {
            Move(forceInfo);
        }
        else if (absForceRotation > forceToBump)
        {
            Bump(forceInfo);
        }

        if (body != null)
        {
            Debug.LogFormat("Force direction is {0}-{1}={2}", GetCenterOfMass(), forceOrigin, GetCenterOfMass() - forceOrigin);

            // Runs regardless of the move/bump outcome; a positive projection means the force
            // points from the origin toward the center, and it must exceed forceToShow to fire.
            Vector2 dirToPushInside = (GetCenterOfMass()- forceOrigin).normalized;
            float projection = Vector2.Dot(force, dirToPushInside);

            Debug.LogFormat("Force inside? {0} dot {1} = {2} > {3}? {4}", dirToPushInside, force, projection,
                            forceToShow, projection > forceToShow);

            if (projection > forceToShow)
            {
                ForceToInsideFeedback();
            }
        }
    }


    protected virtual ForceInfo CalculateForce(Vector2 force, Vector2 forceOrigin)
    {
        // forceRotation is the force's component along the lever arm turned 90 degrees; e.g.
        // center (0,0), origin (1,0), force (0,5) gives toClockwise (0,1) and forceRotation 5,
        // tagged Clockwise.
        Vector2 centerToForce = forceOrigin - GetCenterOfMass();
        Vector2 toClockwise = Quaternion.AngleAxis(90f, Vector3.forward) * centerToForce;
        float forceRotation = Vector2.Dot(force, toClockwise) / toClockwise.magnitude;
        
        DirectionRotation rotationOfForce = DirectionRotation.None;
        if (forceRotation > 0f) {
            rotationOfForce = DirectionRotation.Clockwise;
        } else if (forceRotation < 0f) {
            rotationOfForce = DirectionRotation.Counter_Clockwise;
        }

        DirectionTranslation directionOfForce = DirectionTranslation.None;
        // The larger axis wins; equal magnitudes, including a zero force, leave translation as
        // None.
        if (Mathf.Abs(force.y) > Mathf.Abs(force.x))
        {
            if (force.y > 0) {
                directionOfForce = DirectionTranslation.Up;
            } else {
                directionOfForce = DirectionTranslation.Down;
            }
        }
        else if (Mathf.Abs(force.x) > Mathf.Abs(force.y))
        {
            if (force.x > 0) {
                directionOfForce = DirectionTranslation.Right;
            } else {
                directionOfForce = DirectionTranslation.Left;
            }
        }
        return new ForceInfo() {
            rotation = rotationOfForce,
            translation = directionOfForce,
            forceRotation = forceRotation,
            forceTranslationSquared = force.sqrMagnitude,
        };
    }

    protected virtual Vector2 GetCenterOfMass() {
        return (Vector2)transform.position + centerOfMassOffset;   
    }

    void OnDisable()
    {
        StopAllCoroutines();
        KillBump();
    }
    #endregion

    #region Bumping

    protected void Bump(ForceInfo forceInfo)
    {
        if (bumpOnlyWhenTweenEnded && IsMoving()) return;
        
        // Set even when no restart happens, which is what extends a bump already in progress.
        bumpTimeCount = timeBumpingIn;
        if (ShouldRestartBump(forceInfo))
        {
            KillBump();
            bumpRoutine = StartCoroutine(BumpingRoutine(forceInfo));
            // StartCoroutine runs BumpingRoutine up to its first yield; if TweenInBump returned
            // null the routine already exited, but the returned handle would still be stored, so
            // it is cleared here to allow the next bump.
            if (bumpTween == null) bumpRoutine = null;
        }
    }

    protected abstract void BackToRestBumpPosition();
    protected abstract Tween TweenInBump(ForceInfo info, TweenCallback onBumpEnd = null);
    protected abstract Tween TweenOutBump(ForceInfo info);

    /// <summary>
    /// By default a new bump is only started when none is running; overrides may allow restarting.
    /// </summary>
    protected virtual bool ShouldRestartBump(ForceInfo info) {
        return bumpRoutine == null;
    }

    IEnumerator BumpingRoutine(ForceInfo forceInfo)
    {
        // BumpFeedback is passed as the callback, so bump feedback fires when the subclass's tween
        // invokes it.
        bumpTween = TweenInBump(forceInfo, BumpFeedback);
        if (bumpTween == null)
        {
            bumpRoutine = null;
            yield break;
        }

        // Waits frame by frame until the hold time, possibly extended by later Bump calls, runs
        // out.
        while (bumpTimeCount > 0)
        {
            yield return new WaitForEndOfFrame();
            bumpTimeCount -= Time.deltaTime;
        }

        if (bumpTween != null && bumpTween.IsPlaying()) bumpTween.Kill();

        // The out tween's duration is waited in scaled time before feedback stops and the routine
        // slot is freed.
        bumpTween = TweenOutBump(forceInfo);
        if (bumpTween != null)
        {
            yield return new WaitForSeconds(bumpTween.Duration());
        }

        StopBumpFeedback();

        bumpRoutine = null;
    }

    /// <summary>
    /// Stops the routine, kills whichever bump tween is current, and snaps back to rest; also used
    /// on disable and before a new bump.
    /// </summary>
    protected void KillBump()
    {
        if (bumpRoutine != null) StopCoroutine(bumpRoutine);
        bumpRoutine = null;

        if (bumpTween != null) bumpTween.Kill();
        bumpTween = null;

        StopBumpFeedback();

        BackToRestBumpPosition();
    }

    #endregion

    #region Moving
	protected void Move (ForceInfo forceInfo)
	{
        // Feedback fires before the guard, so a move-strength force raises OnMove even when the
        // running tween is not replaced.
        MoveFeedback();

        if (moveOnlyWhenTweenEnded && IsMoving()) return;

        if (killBumpWhenMove) KillBump();

        // TweenMove must return a tween, since OnComplete is attached without a null check;
        // completion switches whileTweeningRotate back off.
        moveTween = TweenMove(forceInfo);
        moveTween.OnComplete(StopMoveFeedback);
	}
	
	protected abstract Tween TweenMove (ForceInfo info);
    protected bool IsMoving() {
        return moveTween != null && moveTween.IsPlaying();
    }

    #endregion

    #region Feedback
    void ForceToInsideFeedback()
    {
        if (OnForceToInside != null) OnForceToInside();
        if (events != null && events.onForceToInside != null) events.onForceToInside.Invoke();
    }

    void BumpFeedback()
    {
        if (OnBump != null) OnBump();
        events.onBump.Invoke();
        events.whileTweeningBump.SetEnabled(true);
    }

    void StopBumpFeedback()
    {
        events.whileTweeningBump.SetEnabled(false);
    }

    void MoveFeedback()
    {
        if (OnMove != null) OnMove();
        events.onMove.Invoke();
        events.whileTweeningRotate.SetEnabled(true);
    }
    void StopMoveFeedback()
    {
        events.whileTweeningRotate.SetEnabled(false);
    }

    #endregion

    #region Platform interface
    /// <summary>
    /// Explicit interface property forwarding to the component's own enabled flag.
    /// </summary>
    bool IReactivePlatform.enabled
    {
        get
        {
            return this.enabled;
        }
        set
        {
            this.enabled = value;
        }
    }
    #endregion

    #region Delegates
    public delegate void DelDiscreteReactivePlatformEvent();
    public delegate void DelFeedback();
    public struct ForceInfo
    {
        public DirectionRotation rotation;
        public DirectionTranslation translation;
        public float forceRotation;
        public float forceTranslationSquared;
    }

    public enum DirectionRotation
    {
        Clockwise,
        Counter_Clockwise,
        None
    }

    public enum DirectionTranslation
    {
        Right,
        Left,
        Up,
        Down,
        None
    }
    #endregion
}
