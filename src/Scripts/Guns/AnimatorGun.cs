/*
 * Defers shots until an animation reaches a state event. Shoot records each request on a stack and
 * sets the animator trigger, and the listener attached in OnEnable later fires every recorded shot
 * through the base gun when the animator calls back. With an empty trigger name, shots are fired
 * at once instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorGun : Gun
{
    public Animator animator;
    public string shootingTrigger = "Attack";
    public string interruptTrigger = string.Empty;

    public int stateEventID = -1;
    public string stateEventName = string.Empty;

    int shootingTriggerHash;
    int nothingHash;

    protected CallEventOutside[] stateEvents;
    AnimatorEventsGetter getter = null;

    AnimatorStateEventHandler shootingFunc = null;

    public SoundEffect sfx_onStartShooting;
    Stack<ToShootLater> toShootLater = null;

    IEnumerable<ToShootLater> GetShootables()
    {
        if (toShootLater != null)
        {
            while (toShootLater.Count > 0)
            {
                yield return toShootLater.Pop();
            }
        }
    }

    public override void Awake()
    {
        base.Awake();
        shootingTriggerHash = Animator.StringToHash(shootingTrigger);
        // Hash of the empty string; Shoot compares the trigger hash against it to tell whether a
        // trigger name was set at all.
        nothingHash = Animator.StringToHash(string.Empty);
        getter = new AnimatorEventsGetter();

        // Stored in a field so that OnEnable and OnDisable add and remove the same delegate
        // instance.
        shootingFunc = (AnimatorStateEvent x) =>
        {
            foreach (ToShootLater toDo in GetShootables())
            {
                // Calling base.Shoot skips this override, so the shot is fired instead of being
                // queued again.
                base.Shoot(toDo.shootablePrefab, toDo.directionOffset, toDo.addSpeed);
            }
        };
    }

    void OnEnable()
    {
        // Unity runs Awake before OnEnable, so getter already exists here; the listener is
        // attached only when the animator's state events could be read.
        if (getter.GrabStateEvents(animator))
        {
            FindEvent().AddEventListener(shootingFunc);            
        }
    }

    void OnDisable()
    {
        FindEvent().RemoveEventListener(shootingFunc);
    }

    CallEventOutside FindEvent()
    {
        // Lookup order is: the only event if there is exactly one, then by ID when one is set,
        // otherwise by name.
        if (getter.Length == 1)
        {
            return getter.GetFirstEventState();
        }
        else if (stateEventID != -1)
        {
            return getter.FindEventState(stateEventID);
        }

        return getter.FindEventState(stateEventName);
    }
	
	public override Shootable Shoot(Shootable projectilePrefab, float direction = 0, float addSpeed = 0)
    {
        if (sfx_onStartShooting != null)
            sfx_onStartShooting.PlaySound(transform);

        if (toShootLater == null)
            toShootLater = new Stack<ToShootLater>(1);

        ToShootLater doShootLater;
        doShootLater.shootablePrefab = projectilePrefab;
        doShootLater.directionOffset = direction;
        doShootLater.addSpeed = addSpeed;
        toShootLater.Push(doShootLater);

        if (shootingTriggerHash != nothingHash)
        {
            animator.SetTrigger(shootingTriggerHash);
            // The projectile does not exist yet, so the caller gets null; it is created when the
            // state event drains the stack.
            return null;
        }
        else
        {
            // Takes back the entry just pushed so a later state event does not fire it a second
            // time.
            toShootLater.Pop();
            return base.Shoot(projectilePrefab, direction, addSpeed);
        }
    }

    struct ToShootLater
    {
        public Shootable shootablePrefab;
        public float directionOffset;
        public float addSpeed;
    }
}
