/*
 * Button that also invokes onSelection each time it becomes selected, after normal selection
 * handling.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;


public class SelectionButton : Button
{
	public UnityEvent onSelection;

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        onSelection.Invoke();
    }
}
