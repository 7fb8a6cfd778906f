/*
 * Fires the inherited event on every physics step for each collider staying inside.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class OnTriggerStayEvent : GeneralUnityEvent
{
    public void OnTriggerStay2D(Collider2D collision)
    {
        InvokeEvent();
    }
}
