/*
 * Moves and rotates a target transform between the pose it had when first read and a destination
 * pose, using DOTween sequences, and moves optional follower transforms alongside it.
 * DoTheMovement and ReturnToOriginalPosition build a sequence whose position and rotation tweens
 * all start at time zero, then fire start events; DOTween's OnKill and OnComplete callbacks fire
 * the end events. The original pose is captured lazily on first need, so the first access fixes
 * the return target. The didMovement flag records which way was last requested and drives the
 * toggle and on/off methods. When the computed duration is under timeToSnap, the pose is set at
 * once instead of tweened.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class MovementRotation : MonoBehaviour, IMovementRotation, ISwitchable
{
    #region Variables

    public Transform toMove;
    public Transform[] toDoTheSameMovement;
    public bool localMovement;
    public bool disablePosition;

    public bool localRotation;
    public bool disableRotation;

	[Space(1f)]
	public float timeToMove = 1f;

    [Header("No transform then use Vector3s")]
    public Transform destination;
    public bool addWithBeginning;
    public Vector3 destinationPos;
    public Vector3 destinationRot;

    public bool useDistanceToCalculateTime;
    public float timeToSnap;
    /// <summary>
    /// Written at each tween start but not read in this class.
    /// </summary>
    private float timeStampWhenLastMove;

	public Ease easingFunction = Ease.OutQuart;
	public float easingAmplitude = 1.70158f;
	public float easingPeriod;

    public bool doItAtStart;
    public bool doItAtEnable;

    /// <summary>
    /// Set by SetOriginalState; until then the properties below capture the current pose on first
    /// read.
    /// </summary>
    protected bool settedOriginal;
    private Vector3 _originalPosition, _originalRotation;

    /// <summary>
    /// Reading this property can change toMove and capture state, so the first read fixes the
    /// return pose.
    /// </summary>
    protected Vector3 originalPosition { get { if (!settedOriginal) { SetOriginalState(); } return _originalPosition; } }
    protected Vector3 originalRotation { get { if (!settedOriginal) { SetOriginalState(); } return _originalRotation; } }
    
    /// <summary>
    /// The sequence currently running, if any; starting either direction kills it first so that
    /// only one runs at a time.
    /// </summary>
    protected Sequence movement;

    public UnityEvent afterMovement, afterReturn;

    [System.Serializable]
    public class MovementRotationEvents
    {
        /// <summary>
        /// Action executed before the movement starts, but before the duration to move.
        /// Use OnBeginMovement event to before it.
        /// </summary>
        public UnityEvent beforeAnyMovement;
        /// <summary>
        /// Action executed after the movement is complete, and before the after move delay starts.
        /// Use this to put things that must be done after the movement and before the after delay.
        /// Use OnEndMovement event for after the after delay.
        /// </summary>
        public UnityEvent afterAnyMovement;
        /// <summary>
        /// Action executed after the movement completely ends, even the after delay.
        /// </summary>
        public UnityEvent afterAnyCompleteMovement;
        public Enabler stuffOnWhileMovement;
        public Enabler stuffOnWhilePositiveMoviment;
    }
    /// <summary>
    /// Easier to work with, but for reference: every stuff builded same functionality is called as same as this.
    /// </summary>
    public delegate void DelMovementRotationDirectionalEvent(bool isReturningMovement);
    public delegate void DelMovementRotationEvent();
    public MovementRotationEvents otherEvents;

    [Header("Feedbacks")]
    public Feedbacks feedbacks;
    [System.Serializable]
    public struct Feedbacks
    {
        public SoundEffect sfx_onStartMovement, sfx_onEndMovement;
    }

    /// <summary>
    /// Holds the last requested direction, set as soon as a move starts rather than when it ends.
    /// </summary>
    protected bool didMovement;

    #endregion
    #region Unity
    /// <summary>
    /// In the case of needing original state out of the scope of this class - Useful on transform children stuffs
    /// </summary>
    protected virtual void SetOriginalState()
    {
        // Falls back to this object's own transform so that later calls always have a target.
        if(toMove == null) { toMove = transform; }
        _originalPosition = position;
        _originalRotation = rotationEuler;
        settedOriginal = true;
    }
    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor, so new components
    /// target their own transform.
    /// </summary>
    protected virtual void Reset()
    {
        toMove = transform;
    }
    protected virtual void Awake()
    {
        if (!settedOriginal)
        {
            SetOriginalState();
        }
        // Calls SetEnabled(false) on the Enabler at startup; OnBeginMovement and OnFinishMovement
        // later switch it through SetActive.
        if (otherEvents!= null && otherEvents.stuffOnWhileMovement != null)
            otherEvents.stuffOnWhileMovement.SetEnabled(false);

    }

    /// <summary>
    /// These signatures mirror DOTween's DOMove/DOLocalMove and DORotate/DOLocalRotate extensions,
    /// so GetMoveFunction and GetRotationFunction can return either method group.
    /// </summary>
    private delegate DG.Tweening.Tweener TweenMoveFunction(Vector3 dest, float duration, bool snapping = false);
    private delegate DG.Tweening.Tweener TweenRotateFunction(Vector3 dest, float duration, DG.Tweening.RotateMode mode = DG.Tweening.RotateMode.Fast);

    #region position and rotation get setters
    /// <summary>
    /// Position goes through localMovement, while rotation below goes through the separate
    /// localRotation flag.
    /// </summary>
    protected virtual Vector3 position { get { return GetPosition(toMove); } set { SetPosition(toMove, value); } }

    protected virtual void SetPosition(Transform mover, Vector3 value)
    {
        if (localMovement)
            mover.localPosition = value;
        else
            mover.position = value;
    }
    protected virtual Vector3 GetPosition(Transform mover)
    {
        return (localMovement ? mover.localPosition : mover.position);
    }

    protected virtual void SetRotation(Transform rotater, bool local, Quaternion rotation)
    {
        if (local)
            rotater.localRotation = rotation;
        else
            rotater.rotation = rotation;
    }
    protected virtual void SetRotation(Transform rotater, bool local, Vector3 rotationEuler)
    {
        SetRotation(rotater, local, Quaternion.Euler(rotationEuler));
    }
    protected virtual Quaternion GetRotation(Transform rotater, bool local)
    { return local ? rotater.localRotation : rotater.rotation; }

    /// <summary>
    /// The Euler setter converts to a quaternion, so captured Euler angles can round-trip into
    /// SetRotation.
    /// </summary>
    protected virtual Quaternion rotation { get { return GetRotation(toMove, localRotation); } set { SetRotation(toMove, localRotation, value); } }
    protected virtual Vector3 rotationEuler
    {
        get { return rotation.eulerAngles; }
        set { rotation = Quaternion.Euler(value); }
    }

    #endregion

    private void Start()
    {
        if (doItAtStart)
        {
            DoTheMovement();
        }
    }
    /// <summary>
    /// Unity calls OnEnable before Start on first activation, so with both flags set the movement
    /// starts twice and the second call kills the first sequence.
    /// </summary>
    private void OnEnable()
    {
        if (doItAtEnable)
        {
            DoTheMovement();
        }
    }
    #endregion

    public bool HasDoneMovement()
    {
        return didMovement;
    }

    public event DelMovementRotationDirectionalEvent OnStartMovementEvent, OnEndMovementEvent;

    /// <summary>
    /// Scales the full duration by the share of distance still left. Example: timeToMove 2,
    /// original-to-destination distance 10, and toMove 4 away from the target gives 2 * 4 / 10 =
    /// 0.8.
    /// </summary>
    private float GetTimeToMove(bool goingForward)
    {
        if (useDistanceToCalculateTime)
        {
            Vector3 destinaton = GetDestinationPosition();
            Vector3 initPos = goingForward ? destinaton : originalPosition;
            float distanceToPass = (destinaton - originalPosition).magnitude;
            // Measures from toMove's world position, whatever localMovement says.
            return timeToMove * ((toMove.position - initPos).magnitude / distanceToPass);
        }
        else 
            return timeToMove;
    }

    #region get functions

    private TweenMoveFunction GetMoveFunction(Transform mover)
    {
        if (localMovement)
            return mover.DOLocalMove;
        else
            return mover.DOMove;
    }
    private TweenRotateFunction GetRotationFunction(Transform mover)
    {
        return GetRotationFunction(mover, localRotation);
    }
    private TweenRotateFunction GetRotationFunction(Transform mover, bool local)
    {
        if (local)
            return mover.DOLocalRotate;
        else
            return mover.DORotate;
    }

    /// <summary>
    /// The returned callback is attached to OnKill. It runs when DOTween kills the sequence, which
    /// happens when it is interrupted by a new move and, with auto-kill on, after it finishes.
    /// </summary>
    public TweenCallback GetAfterFunction(UnityEvent evnt, SoundEffect effect, bool isReturn)
    {
        return new TweenCallback(() =>
        {
            if (evnt != null)
                evnt.Invoke();
            if (effect != null)
                effect.PlaySound(toMove);
            OnFinishMovement(isReturn);
        });
    }
    /// <summary>
    /// Attached to OnComplete, so it runs only when the sequence reaches its end, not when it is
    /// killed early.
    /// </summary>
    public TweenCallback GetCompleteFunction(bool isReturn)
    {
        return new TweenCallback(() => { OnCompleteMovement(isReturn); });

    }
    #endregion

    public void ToggleMovement()
    {
        if (didMovement)
            ReturnToOriginalPosition();
        else
            DoTheMovement();
    }
    /// <summary>
    /// A destination transform wins and gives its world position. Otherwise addWithBeginning treats
    /// destinationPos as an offset, for example original (1,0,0) plus (0,2,0) gives (1,2,0).
    /// </summary>
    protected virtual Vector3 GetDestinationPosition()
    {
        return (destination != null) ? destination.position : (addWithBeginning ? destinationPos + originalPosition : destinationPos);
    }
    protected virtual Quaternion GetDestinationRotation()
    {
        Quaternion desRot = Quaternion.Euler(destinationRot);
        // With addWithBeginning, the destinationRot quaternion is multiplied on the left of the
        // original rotation.
        return (destination != null) ? destination.rotation : (addWithBeginning ? desRot * Quaternion.Euler(originalRotation) : desRot);
    }

    [ContextMenu("Return")]
    public void ReturnToOriginalPosition()
    {
        if (!settedOriginal)
        {
            SetOriginalState();
        }
        // Set before any tween or snap, so a toggle during the return already moves forward again.
        didMovement = false;
        if (movement != null && movement.IsPlaying())
        {
            // Killing without completing still fires the old sequence's OnKill callback, so its
            // after-event and end sound run before this one begins.
            movement.Kill(false);
        }

        float timeToMove = GetTimeToMove(false);

        if (timeToMove < timeToSnap)
        {
            // On a snap, OnFinishMovement runs before the pose is set; OnBeginMovement,
            // afterReturn and the end sound are not fired.
            OnFinishMovement(true);
            TurnOffImmediate();
            return;
        }

        movement = DOTween.Sequence();
        TweenMoveFunction moveFunc = GetMoveFunction(toMove);
        TweenRotateFunction rotaFunc = GetRotationFunction(toMove, localRotation);

        // Insert at time 0 runs the position and rotation tweens in parallel rather than one after
        // another.
        if (!disablePosition)
            movement.Insert(0, moveFunc(originalPosition, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));
        if (!disableRotation)
            movement.Insert(0, rotaFunc(originalRotation, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));

        if (toDoTheSameMovement != null && toDoTheSameMovement.Length > 0)
        {
            Vector3 byPosition = toMove.position;
            foreach (var item in toDoTheSameMovement)
            {
                TweenMoveFunction tfunc = GetMoveFunction(item);
                TweenRotateFunction rfunc = GetRotationFunction(item);
                if (!disablePosition)
                    movement.Insert(0, tfunc(GetPosition(item) + originalPosition - position, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));
                if (!disableRotation)
                    movement.Insert(0, rfunc(originalRotation, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));
            }
        }

        movement.OnKill(
            GetAfterFunction(
            afterReturn,
            feedbacks.sfx_onEndMovement, true
        ));
        movement.OnComplete(GetCompleteFunction(true));
        movement.Play();
        OnBeginMovement(true);
    }
    [ContextMenu("Move")]
    public void DoTheMovement()
    {
        if (!settedOriginal)
        {
            SetOriginalState();
        }
        didMovement = true;
        if (movement != null && movement.IsPlaying())
        {
            movement.Kill(false);
        }
        // Computed before the sequence starts, so tweens head to the pose as it is now, even if
        // the destination transform moves later.
        Vector3 toMovePosition = GetDestinationPosition();
        Vector3 toRotPosition = GetDestinationRotation().eulerAngles;

        float timeToMove = GetTimeToMove(true);

        if (timeToMove < timeToSnap)
        {
            OnFinishMovement(false);
            // Snapping still marks the movement as done and fires OnFinishMovement and
            // OnEndMovementEvent with false.
            TurnOnImmediate();
            return;
        }

        movement = DOTween.Sequence();
        TweenMoveFunction moveFunc = GetMoveFunction(toMove);
        TweenRotateFunction rotaFunc = GetRotationFunction(toMove, localRotation);

        if (!disablePosition)
            movement.Insert(0, moveFunc(toMovePosition, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));
        if (!disableRotation)
            movement.Insert(0, rotaFunc(toRotPosition, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));
        if (toDoTheSameMovement != null && toDoTheSameMovement.Length > 0)
        {
            foreach (var item in toDoTheSameMovement)
            {
                TweenMoveFunction tfunc = GetMoveFunction(item);
                TweenRotateFunction rfunc = GetRotationFunction(item);
                if (!disablePosition)
                    movement.Insert(0, tfunc(GetPosition(item) + toMovePosition - position, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));
                if (!disableRotation)
                    movement.Insert(0, rfunc(toRotPosition, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));
            }
        }

        movement.OnKill(
            GetAfterFunction(
            afterMovement,
            feedbacks.sfx_onEndMovement, false
        ));
        movement.OnComplete(GetCompleteFunction(false));
        movement.Play();

        OnBeginMovement(false);
    }

    /// <summary>
    /// Runs after the sequence is set to play: it plays the start sound at toMove, invokes
    /// beforeAnyMovement, turns on the while-moving Enabler, raises OnStartMovementEvent and
    /// records the time.
    /// </summary>
    protected void OnBeginMovement(bool isReturn)
    {
        if (feedbacks.sfx_onStartMovement != null)
        {
            feedbacks.sfx_onStartMovement.PlaySound(toMove);
        }
        if (otherEvents != null && otherEvents.beforeAnyMovement != null)
            otherEvents.beforeAnyMovement.Invoke();
        if (otherEvents != null && otherEvents.stuffOnWhileMovement != null)
            otherEvents.stuffOnWhileMovement.SetActive(true);

        if (OnStartMovementEvent != null)
            OnStartMovementEvent(isReturn);
        timeStampWhenLastMove = Time.time;

    }
    /// <summary>
    /// Shared by the OnKill callback and the snap path; it invokes afterAnyMovement, turns off the
    /// while-moving Enabler and raises OnEndMovementEvent.
    /// </summary>
    protected void OnFinishMovement(bool isReturn)
    {
        if (otherEvents != null && otherEvents.afterAnyMovement != null)
            otherEvents.afterAnyMovement.Invoke();
        if (otherEvents != null && otherEvents.stuffOnWhileMovement != null)
            otherEvents.stuffOnWhileMovement.SetActive(false);


        if (OnEndMovementEvent != null)
            OnEndMovementEvent(isReturn);
    }

    protected void OnCompleteMovement(bool isReturn)
    {
        if (otherEvents != null && otherEvents.afterAnyCompleteMovement != null)
            otherEvents.afterAnyCompleteMovement.Invoke();
    }


    #region mecanics of on off

    /// <summary>
    /// If is not playing and didMovement a next move will result in returning
    /// </summary>
    public virtual void TurnOn()
    {
        // Unlike Switch, this does nothing when the last request was already forward, so repeated
        // calls don't restart the movement.
        if (didMovement)
            return;
        DoTheMovement();
    }

    public virtual void TurnOff() {
        if (!didMovement)
            return;
        ReturnToOriginalPosition();
    }

    public virtual void Switch()
    {
        if (!didMovement)
            DoTheMovement();
        else
            ReturnToOriginalPosition();
    }

    /// <summary>
    /// Sets the destination pose without tweening or start events. A sequence that is still playing
    /// is killed, and its OnKill callback fires.
    /// </summary>
    public virtual void TurnOnImmediate() {
        if (!settedOriginal) { SetOriginalState(); }
        if (movement != null && movement.IsPlaying()) { movement.Kill(false); }
        didMovement = true;
        Vector3 pos = GetDestinationPosition();
        Quaternion rot = GetDestinationRotation();

        if (!disablePosition)
            position = pos;
        if (!disableRotation)
            rotation = rot;
        if (toDoTheSameMovement != null && toDoTheSameMovement.Length > 0)
        {
            foreach (var item in toDoTheSameMovement)
            {
                if (!disablePosition)
                    item.position = item.position + pos - originalPosition;
                if (!disableRotation)
                    SetRotation(item, localRotation, rot);
            }
        }
    }
    public virtual void TurnOffImmediate()
    {
        if (!settedOriginal) { SetOriginalState(); }
        if (movement != null && movement.IsPlaying()) { movement.Kill(false); } didMovement = false;
        // Captured before toMove is reset, so followers can be shifted by the same world-space
        // distance toMove jumps.
        Vector3 byPosition = toMove.position;

        if (!disablePosition)
            position = originalPosition;
        if (!disableRotation)
            rotationEuler = originalRotation;
        if (toDoTheSameMovement != null && toDoTheSameMovement.Length > 0)
        {
            foreach (var item in toDoTheSameMovement)
            {
                if (!disablePosition)
                    item.position = item.position + originalPosition - byPosition;
                if (!disableRotation)
                    SetRotation(item, localRotation, originalRotation);
            }
        }
    }
    #endregion

}
