/*
 * Fires the inherited event whenever the required Renderer becomes visible to a camera.
 */
using UnityEngine;


[RequireComponent(typeof(Renderer))]
public class OnVisibleEvent : GeneralUnityEvent
{
    private void OnBecameVisible()
    {
        InvokeEvent();
    }
}
