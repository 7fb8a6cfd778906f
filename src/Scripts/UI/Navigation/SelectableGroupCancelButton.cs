/*
 * Turns a click on the required Button into a cancel on a SelectableGroup. It sends OnCancel to
 * every component on the group's object, just like the cancel input does.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[RequireComponent(typeof(Button))]
public class SelectableGroupCancelButton : MonoBehaviour
{
    [InspectorHelpAttribute("This won't add this Button as a group item. It just send cancel to the gorup in case the button was pressed. It gets the parent group if none is selected",InspectorHelpAttribute.MessageType.Info)]
    public SelectableGroup group;

    private Selectable _selectable;
    
    public void Awake()
    {
        // Searching from the parent skips this object itself. A group already set in the inspector
        // is kept.
        if (transform.parent != null && group == null)
        {
            group = transform.parent.GetComponentInParent<SelectableGroup>();
        }
        Button b = GetComponent<Button>();
        b.onClick.AddListener(OnButtonClicked);
    }
    
    void OnButtonClicked(){
        group.gameObject.SendMessage("OnCancel", new BaseEventData(EventSystem.current));
    }
}
