/*
 * A DoEvent that also raises a UnityEvent whenever the component is disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class DoUndoEvent : DoEvent
{
    public UnityEvent onDisable;

    public void OnDisable()
    {
        onDisable.Invoke();
    }
}
