/*
 * Runs a group of movements one after another from a coroutine, with waits before, between and
 * after the starts. Members come from the serialized set list, from components found in children
 * at Awake, or from both. DoTheMovement and ReturnToOriginalPosition first cancel any running
 * sequence. The didMovement flag records which of the two was called last, and Switch uses it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MovementRotationSet : MonoBehaviour, IMovementRotation, ISwitchable
{

    [Header("The set")]
    public bool autoGetFromChildren;
    public List<MovementRotation> set;

    public List<IMovementRotation> setChildren;
    [Header("When to move")]
    public bool moveOnEnable, moveOnStart, loop;
    [Header("Timing")]
    public float delayBefore, timeBetweenStarts, delayAfter;

    [Space(10)]
    public MovementRotationSetEvents events;
    [System.Serializable]
    public class MovementRotationSetEvents
    {

        public Enabler stuffOnWhileDelaying;
    }

    private bool didMovement;
    private void Awake()
    {
        if (autoGetFromChildren)
        {
            var aux = GetComponentsInChildren<IMovementRotation>();
            // GetComponentsInChildren also returns this component, so one slot fewer is reserved.
            setChildren = new List<IMovementRotation>(aux.Length - 1);
            foreach (var item in aux)
            {
                // Equals(null) also skips Unity objects that have been destroyed.
                if (item == this || item == null || item.Equals(null))
                    continue;
                setChildren.Add(item);
            }
        }
    }

    /// <summary>
    /// The set list is yielded before the child list. An entry in both lists is triggered twice.
    /// </summary>
    private IEnumerable<IMovementRotation> AllChidren()
    {
        if (set != null)
        {
            foreach (MovementRotation mov in set)
            {
                yield return mov;
            }
        }
        if (setChildren != null)
        {
            foreach (IMovementRotation child in setChildren)
            {
                yield return child;
            }
        }
    }

    private void Start()
    {
        if (moveOnStart)
        {
            DoTheMovement();
        }
    }
    private void OnEnable()
    {
        if (moveOnEnable)
        {
            DoTheMovement();
        }
    }

    public void DoTheMovement()
    {
        StopMovement();
        StartCoroutine(MovementRoutine());
        // This is set when the sequence starts, not when it finishes, so Switch reverses even a
        // sequence that is still running.
        didMovement = true;
    }
    public void ReturnToOriginalPosition()
    {
        StopMovement();
        StartCoroutine(BackRoutine());
        didMovement = false;
    }
    private IEnumerator MovementRoutine()
    {
        do
        {
            events.stuffOnWhileDelaying.SetActive(true);
            if (delayBefore > 0)
            {
                yield return new WaitForSeconds(delayBefore);
            }
            // Members are only started here, not awaited, so their movements can overlap.
            // timeBetweenStarts only spaces out their start times.
            foreach (var mov in AllChidren())
            {
                if (mov == null || mov.Equals(null))
                    continue;
                mov.DoTheMovement();
                if (timeBetweenStarts > 0)
                {
                    yield return new WaitForSeconds(timeBetweenStarts);
                }
            }
            if (delayAfter > 0)
            {
                yield return new WaitForSeconds(delayAfter);
            }
            events.stuffOnWhileDelaying.SetActive(false);
            if (loop)
            {
                // With loop on and every delay at zero, this wait of one frame keeps the loop from
                // running forever within a single frame. loop is read again on each pass, so
                // clearing it ends the loop after the current pass.
                yield return null;
            }
        }
        while (loop);
    }
    private IEnumerator BackRoutine()
    {
        events.stuffOnWhileDelaying.SetActive(true);

        // Unlike MovementRoutine, this waits even when delayBefore is zero or less.
        yield return new WaitForSeconds(delayBefore);
        foreach (var mov in AllChidren())
        {
            if (mov == null || mov.Equals(null))
                continue;
            mov.ReturnToOriginalPosition();
            if (timeBetweenStarts > 0)
            {
                yield return new WaitForSeconds(timeBetweenStarts);
            }
        }
        if (delayAfter > 0)
        {
            yield return new WaitForSeconds(delayAfter);
        }
        events.stuffOnWhileDelaying.SetActive(false);
    }

    private void StopMovement()
    {
        // A coroutine stopped early never reaches its own SetActive(false), so the enabler is
        // switched off here. Movements already started on members are not stopped.
        events.stuffOnWhileDelaying.SetActive(false);
        StopAllCoroutines();

    }

    public void TurnOn()
    {
        DoTheMovement();
    }

    public void TurnOff()
    {
        ReturnToOriginalPosition();
    }

    public void Switch()
    {
        if (didMovement)
            ReturnToOriginalPosition();
        else
            DoTheMovement();
    }

    public void TurnOnImmediate()
    {
        // Only members that also implement ISwitchable are switched. This neither cancels a
        // running sequence nor changes didMovement.
        foreach (var item in AllChidren())
        {
            ISwitchable sw = item as ISwitchable;
            if (sw != null && !sw.Equals(null))
                sw.TurnOnImmediate();
        }
    }

    public void TurnOffImmediate()
    {
        foreach (var item in AllChidren())
        {
            ISwitchable sw = item as ISwitchable;
            if (sw != null && !sw.Equals(null))
                sw.TurnOffImmediate();
        }
    }

}
