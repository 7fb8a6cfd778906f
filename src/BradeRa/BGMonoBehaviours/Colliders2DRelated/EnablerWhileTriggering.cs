/*
 * Turns a target object and a list of switchables on while something touches this object's 2D
 * collider or trigger, and off once it leaves. Awake forces everything off at once through
 * SetEnabledImmediate. Collisions, and triggers when checkForRigidbodyInTrigger is set, record
 * touching bodies in a set, and the targets turn off only when that set empties. Other triggers
 * either keep a running overlap count or turn the targets off on any exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnablerWhileTriggering : MonoBehaviour
{

    public Enabler enabledWhileTriggering;

    public Switchable[] switchablesWhileTriggering;

    public bool checkForRigidbodyInTrigger;
    public bool countForTriggers;
    /// <summary>
    /// Bodies touching right now, created on first add; being a set, a body whose several colliders
    /// all enter is stored once, so the first of them to exit empties it.
    /// </summary>
    private HashSet<Rigidbody2D> colliding;

    /// <summary>
    /// Overlap count, kept only in plain trigger mode with countForTriggers; two enters then one
    /// exit leave 1, so the targets stay on.
    /// </summary>
    public int triggers;



    public void SetEnabled(bool value)
    {
        enabledWhileTriggering.SetActive(value);

        foreach (Switchable item in switchablesWhileTriggering)
        {
            if (value)
            {
                item.TurnOn();
            }
            else
            {
                item.TurnOff();
            }
        }
    }

    /// <summary>
    /// Same targets as SetEnabled, but each switchable goes through SetState rather than TurnOn or
    /// TurnOff.
    /// </summary>
    public void SetEnabledImmediate(bool value)
    {
        enabledWhileTriggering.SetActive(value);

        foreach (Switchable item in switchablesWhileTriggering)
        {
            item.SetState(value);
        }
    }

    void AddHashSet(Rigidbody2D rb)
    {
        if(rb != null)
        {
            if (colliding == null)
            {
                colliding = new HashSet<Rigidbody2D>();
            }

            colliding.Add(rb);

            // Runs on every add, even for a body already in the set.
            SetEnabled(true);
        }
    }

    void RemoveHashSet(Rigidbody2D rb)
    {
        if (rb == null)
        {
            return;
        }

        if (colliding.Contains(rb))
        {
            colliding.Remove(rb);

            if (colliding.Count <= 0)
            {
                SetEnabled(false);
            }
        }
    }

    // Use this for initialization
    void Awake()
    {
        SetEnabledImmediate(false);
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (checkForRigidbodyInTrigger)
        {
            // Looks upward so a collider on a child object maps to the body that owns it.
            Rigidbody2D rb = collision.GetComponentInParent<Rigidbody2D>();
            AddHashSet(rb);
        }
        else
        {
            if (countForTriggers)
            {
                triggers++;
            }
            SetEnabled(true);
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (checkForRigidbodyInTrigger)
        {
            Rigidbody2D rb = collision.GetComponentInParent<Rigidbody2D>();
            RemoveHashSet(rb);
        }
        else 
        {
            if (countForTriggers)
            {
                triggers--;

                if (triggers <= 0)
                {
                    SetEnabled(false);
                }
            }
            else
            {
                SetEnabled(false);
            }
        }
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        AddHashSet(collision.rigidbody);
    }

    public void OnCollisionExit2D(Collision2D collision)
    {
        RemoveHashSet(collision.rigidbody);
    }
}
