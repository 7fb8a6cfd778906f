/*
 * Fires the inherited event whenever any 2D collision with this object begins.
 */
using UnityEngine;

public class OnCollisionEnterEvent : GeneralUnityEvent
{

    public void OnCollisionEnter2D(Collision2D collision)
    {
        InvokeEvent();
    }
}
