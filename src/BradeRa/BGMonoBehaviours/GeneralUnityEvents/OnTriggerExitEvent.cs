/*
 * Fires the inherited event each time any 2D collider leaves this object's required trigger
 * collider.
 */
using UnityEngine;


[RequireComponent(typeof(Collider2D))]
public class OnTriggerExitEvent : GeneralUnityEvent
{
    public void OnTriggerExit2D(Collider2D collision)
    {
        InvokeEvent();
    }
}
