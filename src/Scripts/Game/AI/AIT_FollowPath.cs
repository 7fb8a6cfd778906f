/*
 * Moves a Rigidbody2D through the children of getPathFromChildren, one node after another, in an
 * endless coroutine. At each node it fires stop feedback, waits, rotates, fires pre-move feedback
 * and then tweens the body to the next node with DOTween. GetPath builds the node order from
 * pathStyle, and currentNode tracks the index being walked. The coroutine and the active tweens
 * are shared state, cleared when the component is disabled.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
public class AIT_FollowPath : AI_Agent
{
    [System.Serializable()]
    public class Feedback
    {
        public Animator animator;
        public string stopTrigger, preTrigger, moveTrigger;
        public SoundEffect sfx_onStop, sfx_onPreMove, sfx_onMove, sfx_onTeleport;
        public VFX vfx_onTeleport;
        public UnityEngine.Events.UnityEvent onEveryStop;
        public UnityEngine.Events.UnityEvent onTheEndOfPath;
        public void Stopped(Transform where)
        {
            if (animator != null)
                animator.SetTrigger(stopTrigger);
            if (onEveryStop != null)
                onEveryStop.Invoke();
            if (sfx_onStop != null)
                sfx_onStop.PlaySound(where);
        }

        public void PreAttack(Transform where)
        {
            if (animator != null)
                animator.SetTrigger(preTrigger);
            if (sfx_onPreMove != null)
                sfx_onPreMove.PlaySound(where);
        }

        public void Move(Transform where)
        {
            if (animator != null)
                animator.SetTrigger(moveTrigger);
            if (sfx_onMove != null)
                sfx_onMove.PlaySound(where);
        }

        public void Teleport(Transform where)
        {
            if (vfx_onTeleport != null)
                vfx_onTeleport.Play();
            if (sfx_onMove != null)
                sfx_onMove.PlaySound(where);
        }
    }
    /// <summary>
    /// Sets how GetPath orders nodes and what happens when the end is reached: walk back, return to
    /// the first node, or jump straight to node 0.
    /// </summary>
    public enum PathStyle
    {
        Ping_Pong,
        Circular,
        Teleport,
    }

    public enum TimeStyle
    {
        Duration,
        Speed,
    }

    public enum RotationStyle
    {
        DirectionOfMovement,
        DirectionOfNode,
        NoRotation
    }

    public enum RotationDurationStyle
    {
        NeverWait,
        WaitToRotate,
        AlwaysWait
    }
    [Header("The path")]
    public Rigidbody2D rb;
    public Transform getPathFromChildren;
    public PathStyle pathStyle = PathStyle.Circular;
    public int currentNode = 0;
    [Header("The movement")]
    public Ease rotationTweenEase = Ease.InCubic;
    public float timeAfterEachStop;
    public float timeBeforeTweenFeedback = 0f;
    public float tweenDuration = 1;
    public float tweenSpeed = 1;
    public Ease tweenEase = Ease.InOutSine;
    public RotationStyle rotationStyle = RotationStyle.DirectionOfMovement;
    public RotationDurationStyle rotationDurationStyle = RotationDurationStyle.NeverWait;
    public float rotationTweenDuration;
    public bool capRotationTweenTimeByTranslationTime = false;

    public TimeStyle tweenDurationStyle = TimeStyle.Duration;
    [Space]
    public Feedback feedback = new Feedback();
    Sequence sequence;
    Coroutine routine;
    Tween tweenNow;
    Tween rotationTweenNow;
    Vector3 initialPosition;

    /// <summary>
    /// Editor reset also finds the body to move among this object's parents.
    /// </summary>
    protected override void Reset()
    {
        base.Reset();
        rb = GetComponentInParent<Rigidbody2D>();
    }

    /// <summary>
    /// Draws the first node in red and the rest in translucent yellow, with a line joining each
    /// node to the one before it.
    /// </summary>
    private void OnDrawGizmos()
    {
        Transform before = null;
        var color = Color.yellow;
        color.a = 0.5f;
        Gizmos.color = Color.red;
        foreach (var next in GetPath())
        {
            if (before != null)
                Gizmos.DrawLine(before.position, next.position);
            Gizmos.DrawSphere(next.position, 0.25f);
            Gizmos.color = color;
            before = next;
        }
    }

    /// <summary>
    /// Disables itself when there is no path root, and starts the routine only if the root has
    /// children.
    /// </summary>
    protected override void OnEnable()
    {
        if (getPathFromChildren == null)
        {
            enabled = false;
            return;
        }

        base.OnEnable();
        if (getPathFromChildren.childCount > 0)
            StartRoutine();

    }


    /// <summary>
    /// Stopping all coroutines also ends any pending rotation or wait, and clearing routine lets
    /// OnEnable start a fresh one.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        if (tweenNow != null && tweenNow.IsPlaying())
            tweenNow.Kill();
        StopAllCoroutines();
        routine = null;
    }

    /// <summary>
    /// Shifts the node index that the routine, or its next start, will match.
    /// </summary>
    public void AddSpawnPoint(int amount)
    {
        currentNode += amount;
    }

    #region Teleport
    bool WillTeleport()
    {
        return pathStyle == PathStyle.Teleport;
    }

    /// <summary>
    /// Rotation is worked out before the position jump, so DirectionOfMovement faces from the old
    /// spot toward the node.
    /// </summary>
    Transform Teleport(int where, bool feedback)
    {
        Transform node = GetSpecificNode(where);
        rb.rotation = GetRotationAngleTarget(rb.transform, node);
        rb.transform.position = node.position;
        if (feedback)
            TeleportFeedback();
        return node;
    }
    #endregion
    #region Routine
    void StartRoutine()
    {
        routine = StartCoroutine(TweenRoutine());
    }

    /// <summary>
    /// Snaps to node currentNode, then walks forward from the node after it. With Teleport and
    /// children A,B,C the path is A,B,C: start at 0, visit B and C, end with currentNode 3, wrap to
    /// 0, teleport to A, then start again at B.
    /// </summary>
    IEnumerator TweenRoutine()
    {
        Transform before = GetSpecificNode(currentNode);
        rb.transform.position = before.position;
        while (true)
        {
            currentNode++;
            int currentPathNode = 0;
            int pathLength = 0;
            // Nodes are skipped until their position in the path equals currentNode, and both
            // counters advance after each visited node.
            foreach (var item in GetPath())
            {
                pathLength++;
                if (currentPathNode != currentNode)
                {
                    currentPathNode++;
                    continue;
                }
                float duration = GetTweenDuration(before, item);
                yield return DoWaitRoutine(item, duration);
                WalkFeedback();
                yield return DoTweenToRoutine(item, duration);
                before = item;
                currentPathNode++;
                currentNode++;
            }

            feedback.onTheEndOfPath.Invoke();

            currentPathNode -= pathLength;
            // Wraps the index back by the path length, so the next pass starts just after the node
            // where this one ended.
            currentNode -= pathLength;

            // With an empty path the loop would never yield, so one frame is waited.
            if (pathLength == 0)
                yield return new WaitForEndOfFrame();

            if (WillTeleport())
                before = Teleport(0, true);
        }
    }

    /// <summary>
    /// Speed mode turns distance into time: 6 units at tweenSpeed 2 take 3 s.
    /// </summary>
    float GetTweenDuration(Transform from, Transform to)
    {
        switch (tweenDurationStyle)
        {
            case TimeStyle.Duration:
                return tweenDuration;
            case TimeStyle.Speed:
                if (to == null || from == null)
                    return 0; //in case of deleted one node
                return (to.position - from.position).magnitude / tweenSpeed;

            default:
                return tweenDuration;
        }
    }

    /// <summary>
    /// Returns a z angle in degrees. Subtracting 90 makes the body's up axis point along the chosen
    /// direction: direction (1,0) gives atan2 0, so -90.
    /// </summary>
    float GetRotationAngleTarget(Transform from, Transform to)
    {
        switch (rotationStyle)
        {
            case RotationStyle.NoRotation:
                Vector2 nextUp = from.rotation * Vector2.up;
                return Mathf.Atan2(nextUp.y, nextUp.x) * Mathf.Rad2Deg - 90;
            case RotationStyle.DirectionOfMovement:
                Vector2 dirMove = (to.position - rb.transform.position).normalized;
                return Mathf.Atan2(dirMove.y, dirMove.x) * Mathf.Rad2Deg - 90;
            case RotationStyle.DirectionOfNode:
                Vector2 nextDir = to.rotation * Vector2.up;
                return Mathf.Atan2(nextDir.y, nextDir.x) * Mathf.Rad2Deg - 90;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Completes any running rotation tween first. With a duration of zero or less it sets the
    /// rotation at once.
    /// </summary>
    IEnumerator RotateFeedback(Transform to, float rotationDuration)
    {
        if (rotationTweenNow != null && rotationTweenNow.IsPlaying())
            rotationTweenNow.Complete();
        if (rotationStyle != RotationStyle.NoRotation)
        {
            float angleTarget = GetRotationAngleTarget(rb.transform, to);
            if (rotationDuration > 0)
            {
                // Differences of 1 degree or less count as no rotation, which matters for
                // WaitToRotate.
                bool theresRotation = Mathf.Abs(angleTarget - rb.rotation) > 1f;
                if (theresRotation)
                {
                    // Tweens by the shortest signed angle from the current z, and the completion
                    // callback sets the exact target.
                    rotationTweenNow = rb.DORotate(Mathf.DeltaAngle(rb.transform.eulerAngles.z, angleTarget), rotationDuration).SetEase(rotationTweenEase).SetRelative();
                    rotationTweenNow.OnComplete(() =>
                    {
                        rb.MoveRotation(angleTarget);
                    });
                }

                switch (rotationDurationStyle)
                {
                    case RotationDurationStyle.AlwaysWait:
                        yield return new WaitForSeconds(rotationDuration);
                        break;
                    case RotationDurationStyle.WaitToRotate:
                        if (theresRotation)
                            yield return new WaitForSeconds(rotationDuration);
                        break;
                }
            }
            else
            {
                rb.MoveRotation(angleTarget);
            }
        }


    }

    /// <summary>
    /// Order per node: stop feedback, stop wait, rotation, pre-move feedback, pre-move wait.
    /// </summary>
    IEnumerator DoWaitRoutine(Transform to, float translationTweenDuration)
    {
        StoppedFeedback();
        if (timeAfterEachStop > 0)
            yield return new WaitForSeconds(timeAfterEachStop);
        // The cap stops rotation from outlasting the move: 1 s of rotation against a 0.4 s move
        // becomes 0.4 s.
        float rotationDuration = capRotationTweenTimeByTranslationTime ? Mathf.Min(rotationTweenDuration, translationTweenDuration) : rotationTweenDuration;
        yield return RotateFeedback(to, rotationDuration);
        WillWalkFeedback();
        if (timeBeforeTweenFeedback > 0)
            yield return new WaitForSeconds(timeBeforeTweenFeedback);
    }

    #region tween calls
    /// <summary>
    /// A previous tween still playing is jumped to its end before the new one starts.
    /// </summary>
    IEnumerator DoTweenToRoutine(Transform t, float duration)
    {
        if (tweenNow != null && tweenNow.IsPlaying())
            tweenNow.Complete();
        tweenNow = rb.DOMove(t.position, duration).SetEase(tweenEase);
        // Waits the duration itself rather than the tween's completion.
        yield return new WaitForSeconds(duration);
    }
    #endregion
    #endregion
    #region path mechanism
    /// <summary>
    /// Negative indices are wrapped by adding the path length until they are not negative, so -1 in
    /// a 4-node path gives 3. An index at or past the end is not wrapped and returns the body's own
    /// transform.
    /// </summary>
    Transform GetSpecificNode(int nodeIndex = 0)
    {
        while (nodeIndex < 0)
        {
            foreach (var item in GetPath())
            {
                nodeIndex++;
            }
        }

        foreach (var item in GetPath())
        {
            nodeIndex--;
            if (nodeIndex < 0)
                return item;
        }
        return rb.transform;
    }

    /// <summary>
    /// With no path root, the path is just the body's transform.
    /// </summary>
    private IEnumerable<Transform> GetPath()
    {

        if (getPathFromChildren == null)
        {
            yield return rb.transform;
            yield break;
        }

        switch (pathStyle)
        {
            // Goes forward, then back without repeating the last node: three children give
            // A,B,C,B,A.
            case PathStyle.Ping_Pong:
                if (getPathFromChildren != null)
                {
                    for (int i = 0; i < getPathFromChildren.childCount; i++)
                    {
                        yield return getPathFromChildren.GetChild(i).transform;
                    }
                    for (int i = getPathFromChildren.childCount - 2; i >= 0; i--)
                    {
                        yield return getPathFromChildren.GetChild(i).transform;
                    }
                }
                break;
            // Appends the first child again, so the walk closes the loop: A,B,C,A.
            case PathStyle.Circular:
                if (getPathFromChildren != null)
                {
                    for (int i = 0; i < getPathFromChildren.childCount; i++)
                    {
                        yield return getPathFromChildren.GetChild(i).transform;
                    }

                    yield return getPathFromChildren.GetChild(0).transform;
                }
                break;
            // Ends on the last child, and TweenRoutine handles the return to the start by
            // teleporting.
            case PathStyle.Teleport:
                for (int i = 0; i < getPathFromChildren.childCount; i++)
                {
                    yield return getPathFromChildren.GetChild(i).transform;
                }
                break;
            default:
                yield return rb.transform;
                break;
        }
    }
    #endregion
    #region feedback
    void StoppedFeedback()
    {
        feedback.Stopped(rb.transform);
    }

    void WillWalkFeedback()
    {
        feedback.PreAttack(rb.transform);
    }

    void WalkFeedback()
    {
        feedback.Move(rb.transform);
    }

    void TeleportFeedback()
    {
        feedback.Teleport(rb.transform);
    }
    #endregion
}
