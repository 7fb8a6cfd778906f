/*
 * Moves a Rigidbody2D in tweened arcs between destination points taken from the children of
 * getDestinationsFromChildren. HopOn, HopTo and HopRandom each pick one destination and pass it to
 * Hop. The pick is filtered by IsValidTransform: not the current destination, within
 * maxHoppingDistance, and passing the optional raycast test. Hop builds a DOTween sequence from a
 * translation tween that drives HopMovementSet and an optional rotation tween. The flight state
 * (_currentDestination, origin, normal, offset, progress) lives in fields that HopTranslate sets
 * and each tween step reads, so only one hop's data exists at a time. Feedback methods raise C#
 * events and UnityEvents on command, start, finish and failure, and part of the finish feedback
 * waits for a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;

public class Hopper : MonoBehaviour {
    public Rigidbody2D body;
    public Transform getDestinationsFromChildren;
    /// <summary>
    /// Holds the children in hierarchy order; only HopRandom's wraparound scan depends on that
    /// order.
    /// </summary>
    private List<Transform> destinations;

    /// <summary>
    /// Used for every hop started through the public methods; HopMovementSet also reads
    /// hopCurveHighness from here directly.
    /// </summary>
    public HopData parameters;

    private Tween hopTween;

    /// <summary>
    /// When set, distance and angle scores are negated, so the least-value search picks the
    /// farthest or most deviating destination instead.
    /// </summary>
    public bool invertDistanceValues;

    public RaycastData raycastData;

    public delegate void DelHopEvent(Vector3 hopTargetPos);
    public event DelHopEvent OnCommandedHop;

    public delegate void DelHopperEvent();
    public event DelHopEvent OnStartHop;
    public event DelHopperEvent OnFinishHop;
    public event DelHopperEvent OnFailHop;

    private delegate float DelCompareValueWithPoint(Vector3 toCompare, Transform myPosition);

    public Events events;

    public bool onlyHopWhenNotHopping = true;
    /// <summary>
    /// When true, a candidate that scores higher than the current destination against the same
    /// point or direction is rejected, so repeated hops can only get closer or better aligned.
    /// </summary>
    public bool neverIncreaseDistanceOrAngle = true;
    /// <summary>
    /// Candidates farther than this from the hopper are invalid; Infinity turns the limit off and
    /// hides the red gizmo.
    /// </summary>
    public float maxHoppingDistance = Mathf.Infinity;

    /// <summary>
    /// Set when a translation is built; it is left out of candidate lists and is the score baseline
    /// in IsValidValue.
    /// </summary>
    [SerializeField] Transform _currentDestination;

    private void Reset()
    {
        if(body == null)
            body = GetComponentInParent<Rigidbody2D>();
    }

    private void Awake()
    {
        if (body == null)
            body = GetComponentInParent<Rigidbody2D>();

        // Without a Rigidbody2D the component disables itself, and every public hop method then
        // returns early through isActiveAndEnabled.
        if (body == null)
            this.enabled = false;

        if (destinations == null)
            GetDestinations();

        if (events != null && events.whileHopping != null)
            events.whileHopping.SetActive(false);
    }

    private void OnDrawGizmos()
    {
        // Rebuilt on each draw so the editor shows added or moved children without entering play
        // mode.
        GetDestinations();


        if(destinations != null)
        foreach(Transform dest in destinations)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(dest.position, 0.5f);
            Gizmos.DrawLine(dest.position, dest.position + dest.up * 0.75f);
            Gizmos.color = Color.cyan;
            Gizmos.DrawSphere(dest.position + dest.up * 0.75f, 0.25f);
        }

    }

    void OnDrawGizmosSelected()
    {
        if (maxHoppingDistance != Mathf.Infinity)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, maxHoppingDistance);
        }
    }

    public Vector3 Center
    {
        get { return body.position + body.centerOfMass; }
    }

    private void GetDestinations()
    {
        // Only direct children are added; grandchildren are ignored.
        destinations = new List<Transform>(getDestinationsFromChildren.childCount);
        for(int i = 0; i < getDestinationsFromChildren.childCount; i++)
            destinations.Add(getDestinationsFromChildren.GetChild(i));
    }

    public void HopOn(Transform likelyDestination)
    {
        HopOn(likelyDestination.position);
    }

    public void HopOn(Vector3 likelyDestination)
    {
        if (isActiveAndEnabled == false)
            return;

        // The search can return null when no candidate passes, and Hop reports that as a failed
        // hop.
        Hop(FindDestinationCloserTo(likelyDestination), parameters);
    }

    public void HopTo(Vector3 direction)
    {
        if (isActiveAndEnabled == false)
            return;

        // Scores each destination by the angle between direction and the line from this hopper to
        // it, so the smallest deviation wins.
        Hop(FindDestinationDirectedTo(direction), parameters);
    }

    public void HopRandom(bool valid)
    {
        if (isActiveAndEnabled == false)
            return;

        int count = 0;
        Transform to = null;
        // Starts at a random index and walks forward with wraparound, so each destination is tried
        // once: with 4 destinations starting at 2 it tries 2, 3, 0, 1. With valid false the first
        // index is taken at once. With an empty list the loop never runs and to stays null, which
        // gives a failed hop.
        int index = Random.Range(0, destinations.Count);

        for(; count < destinations.Count; count++) {

            if (!valid || IsValidTransform(destinations[index])) {
                to = destinations[index];
                break;
            }

            index = (index + 1) % destinations.Count;

        }

        Hop(to, parameters);
    }

    [Button]
    public void HopRandom()
    {
        HopRandom(true);
    }



    Transform FindDestinationCloserTo(Vector3 pos)
    {
        return FindDestinationLeastValue(pos, new DelCompareValueWithPoint(DistanceFromPositionToHere));
    }

    Transform FindDestinationDirectedTo(Vector3 direction)
    {
        return FindDestinationLeastValue(direction, new DelCompareValueWithPoint(AngleFromPositionToHere));
    }

    private Transform FindDestinationLeastValue(Vector3 what, DelCompareValueWithPoint calculateValue)
    {
        // -1 means no candidate yet, and float.MaxValue lets the first valid score win, including
        // negative inverted scores.
        int chosenIndex = -1;
        float chosenValue = float.MaxValue;

        for (int i = 0; i < destinations.Count; i++)
        {
            if (IsValidTransform(destinations[i]) == false)
                continue;

            float value = calculateValue(what, destinations[i]);

            if (IsValidValue(value, what, calculateValue) == false)
                continue;

            // Strict less-than keeps the earliest index on ties.
            if (value < chosenValue)
            {
                chosenIndex = i;
                chosenValue = value;
            }
        }

        if (chosenIndex < 0)
            return null;

        return destinations[chosenIndex];
    }

    private float DistanceFromPositionToHere(Vector3 position, Transform positionFrom)
    {
        // Example: destinations 2 and 5 units away score 2 and 5 and the nearer one wins; inverted
        // they score -2 and -5 and the farther one wins.
        return Vector3.Distance(position, positionFrom.position) * (invertDistanceValues ? -1 : 1);
    }

    private float AngleFromPositionToHere(Vector3 direction, Transform positionFrom)
    {
        Vector3 directionToHere = positionFrom.position - transform.position;
        // Vector3.Angle is unsigned (0 to 180), so deviations to the left and to the right score
        // the same.
        return Vector3.Angle(direction, directionToHere) * (invertDistanceValues ? -1 : 1);
    }

    private bool IsValidTransform(Transform destination)
    {
        if (_currentDestination == destination)
            return false;

        if (Vector3.Distance(destination.position, transform.position) > maxHoppingDistance)
            return false;

        // With blocking layers set, a destination counts only when RaycastHasABlock reports a hit
        // toward it.
        if (raycastData.DoesRaycast() && !RaycastHasABlock(destination))
            return false;

        return true;
    }

    private bool IsValidValue(float value, Vector3 compareToWhat, DelCompareValueWithPoint calculateValue)
    {
        if (neverIncreaseDistanceOrAngle && _currentDestination != null)
        {
            // The current destination is rescored against the same point or direction, so the
            // comparison is like for like; an equal score is still allowed.
            if (value > calculateValue(compareToWhat, _currentDestination))
                return false;
        }
        return true;
    }

    private bool RaycastHasABlock(Transform destination)
    {
        // A hit at distance 0, which is also what a miss reports, counts as no block.
        return Physics2D.Raycast(transform.position, destination.position - transform.position, maxHoppingDistance, raycastData.blockingLayers.value).distance > 0;
    }


    public enum HopSpeedStyle { Duration, Speed }
    public enum HopRotationStyle { RotateToDestination, RotateToHopDirection, RotateToAverageOfNormals, DontRotate }

    [System.Serializable]
    public class HopData
    {
        /// <summary>
        /// Peak height of the sine arc at mid-hop, applied along the average of the start and
        /// destination up vectors.
        /// </summary>
        public float hopCurveHighness;
        /// <summary>
        /// Delay before the translation starts. OnCommandedHop fires before it, while OnStartHop
        /// and whenStartHop fire after it.
        /// </summary>
        public float hopperPreTime;
        public HopSpeedStyle hopSpeedStyle = HopSpeedStyle.Speed;
        public float hopSpeed = 20;
        public float hopDuration = 1;
        public float hopRotationDuration = 1;
        public Ease hopTranslationEase = Ease.Linear;
        public Ease hopRotationEase = Ease.Linear;
        /// <summary>
        /// Time into the sequence at which rotation begins; it also shortens the rotation so it
        /// ends no later than the translation.
        /// </summary>
        public float whenStartRotation;
        /// <summary>
        /// Distance along the hopper's up vector added to the flight's end point; 0 turns it off.
        /// </summary>
        public float hopHighnessJumpOffset;
        public HopRotationStyle rotationStyle;

        /// <summary>
        /// Snapping at the end also removes the offset added by hopHighnessJumpOffset, since the
        /// flight ends at the destination plus that offset.
        /// </summary>
        public bool snapToDestinationWhenFinish = true;
    }

    [System.Serializable]
    public class RaycastData
    {
        public LayerMask blockingLayers;

        public bool DoesRaycast()
        {
            // An empty layer mask turns the line-of-sight test off.
            return blockingLayers.value != 0;
        }
    }

    void Hop(Transform to, HopData data)
    {
        // This checks enabled, not isActiveAndEnabled, and returns with no fail feedback.
        if (this.enabled == false)
            return;

        // A null destination, or a hop already playing while onlyHopWhenNotHopping is set, ends in
        // fail feedback instead.
        if (to == null || CanHop(to, data) == false)
        {
            FeedbackFailHop();
            return;
        }

        float tweenDuration = GetTweenDuration(to, data);

        Sequence bigHop = DOTween.Sequence();

        // HopTranslate also records _currentDestination, so the target counts as current even
        // before the delay has passed.
        Tween translateHop = HopTranslate(to, data, tweenDuration);

        translateHop.SetDelay(data.hopperPreTime);

        // OnCommandedHop fires right away, while the start feedback waits for the tween's OnStart
        // after hopperPreTime.
        FeedbackWillHop(to.position);



        translateHop.OnStart(() => FeedbackBeginHop(to.position));

        bigHop.Append(translateHop);

        if (translateHop != null)
        {
            // Example: a 0.5 s translation with whenStartRotation 0.2 and hopRotationDuration 1
            // gives a 0.3 s rotation inserted at 0.2 s, ending together with the translation.
            Tween rotateHop = HopRotate(to, data, Mathf.Min(data.hopRotationDuration, tweenDuration - data.whenStartRotation));

            if (rotateHop != null)
                bigHop.Insert(data.whenStartRotation, rotateHop);

            bigHop.OnComplete(() =>
            {
                // Setting the transform as well as calling MovePosition and MoveRotation places
                // the body at once rather than at the next physics step.
                if (data.snapToDestinationWhenFinish)
                {
                    body.MovePosition(to.position);
                    body.transform.position = to.position;
                    body.MoveRotation(to.rotation.eulerAngles.z);
                    body.transform.rotation = to.rotation;
                }

                

                FeedbackEndHop();
                // OnFinishHop fires in the completion callback, while whenFinishHop and turning
                // off whileHopping wait for the deferred call.
                CallNextFrame(FeedbackEndHopNextFrame);
            });
        }
        else
        {
            FeedbackFailHop();
        }

        // Stored so IsHopping can tell whether a sequence is still playing.
        hopTween = bigHop;
    }

    private bool IsHopping()
    {
        return hopTween != null && hopTween.IsPlaying();
    }

    private bool CanHop(Transform to, HopData data)
    {
        if (onlyHopWhenNotHopping && IsHopping())
            return false;

        return true;
    }

    private Vector3 _currentOffset;
    private float progressTranslationTween;
    private Vector3 originTween;
    private Transform destTween;
    private Vector3 normalTween;

    Tween HopTranslate(Transform to, HopData data, float duration)
    {
        _currentDestination = to;

        // Progress resets so the tween getter starts at 0, and the origin is captured once, so the
        // arc starts where the hopper stood when the hop was built.
        progressTranslationTween = 0;
        originTween = transform.position;

        // Opposite up vectors average to zero, which gives a straight-line hop with no arc.
        normalTween = (transform.up + to.up) * 0.5f;
        _currentOffset = MakeOffsetVector(to, transform, data);

        // Tweens a plain float from 0 to 1; HopMovementSet turns each value into a body position.
        Tween goToSpot = DOTween.To(() => progressTranslationTween, HopMovementSet, 1, duration).SetEase(data.hopTranslationEase);

        return goToSpot;
    }

    Vector3 MakeOffsetVector(Transform to, Transform from, HopData data)
    {
        if (data.hopHighnessJumpOffset == 0)
            return Vector3.zero;

        Vector3 normal = from.up;

        Vector3 offset = normal * data.hopHighnessJumpOffset;

        Vector3 distance = to.position - from.position;

        // Example: up (0,1), offset 1 and target (0,-3) away give distance+offset (0,-2), which is
        // 180 degrees from up. The method returns the negated projection (0,3), so the flight ends
        // level with the start instead of below the target.
        if (Vector3.Angle(normal, distance + offset) > 90)
        {
            Vector3 noNormalHelp = -Vector3.Project(distance, offset);
            return noNormalHelp;
        }

        return offset;

    }

    void HopMovementSet(float x)
    {
        // The destination is read on each step, so a moving destination is followed. At x 0.5 the
        // body is halfway between the origin and the offset destination, lifted by the full
        // hopCurveHighness since sin(π/2) is 1. At x 0 and 1 the lift is 0.
        Vector3 linearMovement = (_currentDestination.position + _currentOffset) * x + (1 - x) * originTween;
        Vector3 curveMovement = normalTween * parameters.hopCurveHighness *  Mathf.Sin(x * Mathf.PI);

        body.MovePosition(linearMovement + curveMovement);
        // Kept in step so the tween getter returns the current progress.
        progressTranslationTween = x;
    }

    Tween HopRotate(Transform to, HopData data, float duration)
    {
        float rotationGoal = 0;

        switch (data.rotationStyle)
        {
            case HopRotationStyle.RotateToDestination:
                rotationGoal = to.rotation.eulerAngles.z;
                break;

            case HopRotationStyle.RotateToHopDirection:
                rotationGoal = GetRotationOf(to.position - transform.position);
                break;
            case HopRotationStyle.RotateToAverageOfNormals:
                Vector3 avg = (to.up + transform.up) * 0.5f;

                // Nearly opposite up vectors average to a near-zero vector with no usable
                // direction, so no rotation is made.
                if (avg.sqrMagnitude < 0.1f)
                    return null;

                rotationGoal = GetRotationOf(avg);

                break;

            case HopRotationStyle.DontRotate:
                return null;
            default:
                return null;
        }
        // A zero or negative duration, for example when whenStartRotation is past the
        // translation's end, sets the rotation at once and returns no tween.
        if (duration > 0)
        {
            Tween rotateTo = body.DORotate(rotationGoal, duration).SetEase(data.hopRotationEase);

            return rotateTo;
        }
        else
        {
            body.rotation = rotationGoal;
            return null;
        }

    }

    float GetRotationOf(Vector3 direction)
    {
        // Subtracting 90 turns the direction into the z rotation that points local up along it:
        // (0,1) gives 0 and (1,0) gives -90.
        return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
    }

    float HopDistance(Transform to)
    {
        return Vector3.Distance(to.position, transform.position);
    }

    float GetTweenDuration(Transform to, HopData data)
    {
        switch (data.hopSpeedStyle)
        {
            case HopSpeedStyle.Duration:
                return data.hopDuration;

            case HopSpeedStyle.Speed:
                // Example: 10 units at hopSpeed 20 takes 0.5 s.
                return (HopDistance(to) / data.hopSpeed);

        }

        // Reached only for a value outside both enum cases.
        return data.hopDuration;
    }

    void CallNextFrame(System.Action what)
    {
        StartCoroutine(CallNextFrameRoutine(what));
    }

    IEnumerator CallNextFrameRoutine(System.Action what)
    {
        // Waits for the next fixed update and then the end of that frame, so the deferred feedback
        // runs after a physics step that follows the snap.
        yield return new WaitForFixedUpdate();
        yield return new WaitForEndOfFrame();
        what();
    }
    #region Feedback
    [System.Serializable]
    public class Events 
    {
        public UnityEvent whenStartHop;
        public UnityEvent whenStartButCantHop;
        public UnityEvent whenFinishHop;
        public Enabler whileHopping;
    }

    void FeedbackWillHop(Vector3 targetPos)
    {
        if (OnCommandedHop != null)
            OnCommandedHop(targetPos);
    }

    void FeedbackBeginHop(Vector3 targetPos)
    {
        if (events.whenStartHop != null)
            events.whenStartHop.Invoke();

        if (events.whileHopping != null)
            events.whileHopping.SetEnabled(true);

        if (OnStartHop != null)
            OnStartHop(targetPos);
    }

    void FeedbackEndHop()
    {
        if (OnFinishHop != null)
            OnFinishHop();
    }

    void FeedbackEndHopNextFrame()
    {
        if (events.whenFinishHop != null)
            events.whenFinishHop.Invoke();

        if (events.whileHopping != null)
            events.whileHopping.SetEnabled(false);
    }

    void FeedbackFailHop()
    {
        if (events.whenStartButCantHop != null)
            events.whenStartButCantHop.Invoke();

        // whileHopping is turned off on failure too, so a refused command also disables it.
        if (events.whileHopping != null)
            events.whileHopping.SetEnabled(false);


        if (OnFailHop != null)
            OnFailHop();
    }



    #endregion
}
