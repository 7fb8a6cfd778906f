/*
 * Runs an endless conveyor: each transform in toMove travels linearly from where it is to the
 * destination at translationSpeed, then jumps to the origin pose and starts again. Each lap is a
 * new sequence stored in tweens under the mover's index, so StopMovement kills whichever lap is
 * running. The playing flag keeps StartMovement from launching a second set of laps.
 */
using UnityEngine;

using UnityEngine.Events;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// It does what it is labeled: n objects spawned from origin to destination, when reach off one response to origin and moves again
/// </summary>
public partial class MovementRotationInfinite : MonoBehaviour, IMovementRotation, ISwitchable
{

    public Transform origin, destination;
    public float translationSpeed = 2f;
    public List<Transform> toMove;
    public bool automaticallyGetChildrenToMove = true, localMovement;
    public bool dontGetOriginOrDestination = true;

    private Tween[] tweens;
    private bool playing;
    public bool doOnEnable = true;

    private delegate Tween MovingFunction(Vector3 pos, float time, bool snap);

    #region systemMessages

    private void Reset()
    {
        origin = transform;
    }

    private void Awake()
    {
        if (automaticallyGetChildrenToMove)
        {
            GetChildren(ref toMove);
        }
        // One slot per mover, overwritten each time that mover starts a lap.
        tweens = new Tween[toMove.Count];
    }

    private void OnDrawGizmos()
    {
        Color gizColor = Color.yellow;
        gizColor.a = 0.5f;
        Gizmos.color = gizColor;
        if (origin != null && destination != null)
        {
            Gizmos.DrawLine(origin.position, destination.position);
        }
    }

    private void OnEnable()
    {
        if (doOnEnable)
            StartMovement();
    }
    private void OnDisable()
    {
        if (doOnEnable)
            StopMovement();
    }

    #endregion

    public void DoTheMovement()
    {
        StartMovement();
    }
    public void ReturnToOriginalPosition()
    {
        StopMovement();
    }

    private void GetChildren(ref List<Transform> childrenList)
    {
        Transform[] children = base.GetComponentsInChildren<Transform>();
        // Only direct children are added below; capacity reserved from all descendants minus this
        // transform covers them.
        childrenList.Capacity = childrenList.Count + children.Length - 1;
        for (int i = 0, t = transform.childCount; i < t; i++)
        {
            Transform child = transform.GetChild(i);
            if (dontGetOriginOrDestination && (child == origin || child == destination))
                continue;
            if (child != transform)
                childrenList.Add(child);
        }
    }

    [Button]
    public void DistributeEqually()
    {
        List<Transform> list = new List<Transform>(5);
        GetChildren(ref list);
        Vector3 originPos = origin.position;
        Vector3 dist = destination.position - originPos;
        for (int i = 0, count = list.Count; i < count; i++)
        {
            // Spaces items at i/count along the line, so the last stops short of the destination.
            // Example: 4 children sit at 0, 0.25, 0.5 and 0.75 of the way.
            list[i].position = originPos + dist * (((float)i) / count);
        }
    }
    [Button]
    public void StartMovement()
    {
        if (playing) { return; }
        for (int i = 0, count = toMove.Count; i < count; i++)
        {
            MovementFunction(i, false);
        }
        playing = true;
    }

    private TweenCallback MakeMovementFunction(int i, bool snapToOrigin)
    {
        return new TweenCallback(() => MovementFunction(i, snapToOrigin));
    }

    private void MovementFunction(int i, bool snapToOrigin)
    {
        Transform targ = toMove[i];
        if (snapToOrigin)
        {
            targ.position = origin.position;
            targ.rotation = origin.rotation;
        }
        Vector3 distVec = (destination.position - targ.position);
        // Duration is distance over speed, keeping speed constant: 10 units at translationSpeed 2
        // takes 5 seconds. The first lap starts from the current position, later laps from the
        // origin.
        float time = distVec.magnitude / this.translationSpeed;
        Sequence tween = DOTween.Sequence();
        tween.Insert(0, MoveFunc(targ)(destination.position, time, false).SetEase(Ease.Linear));
        tween.Insert(0, targ.DORotate(destination.rotation.eulerAngles, time).SetEase(Ease.Linear));
        // Completion restarts the same index with snapping, chaining laps until killed.
        tween.OnComplete(() => MovementFunction(i, true));
        tweens[i] = tween;
    }

    [Button]
    public void StopMovement()
    {
        if (tweens != null)
        {
            foreach (Tween t in tweens)
            {
                t.Kill(false);
            }
        }
        playing = false;
    }

    public void TurnOn()
    {
        StartMovement();
    }

    public void TurnOff()
    {
        StopMovement();
    }

    public void Switch()
    {
        if (playing)
            TurnOff();
        else
            TurnOn();
    }

    /// <summary>
    /// Both immediate methods behave like their tweened counterparts.
    /// </summary>
    public void TurnOnImmediate()
    {
        TurnOn();
    }

    public void TurnOffImmediate()
    {
        TurnOff();
    }
}
