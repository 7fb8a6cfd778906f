/*
 * Sends the EventSystem's submit event on to an inspector-assigned UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UISubmitEvent : MonoBehaviour, ISubmitHandler
{
    public UnityEvent onSubmitEvent;

    public void OnSubmit(BaseEventData eventData)
    {
        onSubmitEvent.Invoke();
    }
}
