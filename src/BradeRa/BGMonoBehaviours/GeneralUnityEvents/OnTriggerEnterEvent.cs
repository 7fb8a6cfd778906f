/*
 * Fires the inherited event each time any 2D collider enters this trigger.
 */
using UnityEngine;

public class OnTriggerEnterEvent : GeneralUnityEvent
{
    public void OnTriggerEnter2D(Collider2D collision)
    {
        InvokeEvent();
    }
}
