/*
 * Keeps a Selectable registered in a SelectableGroup while this component is enabled and, when a
 * parent Switchable exists, while that Switchable is on. Cancel input on the item is passed on to
 * the group's object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[RequireComponent(typeof(Selectable))]
public class SelectableGroupItem : MonoBehaviour, ICancelHandler
{
    public SelectableGroup group;

    private Switchable _s;
    private bool _added;
    private Selectable _selectable;

    public bool checkForParentSwitchable = true;
    
    public void Awake()
    {
        // The search starts at the parent, so a group on this same object is not picked up, and a
        // group set in the inspector is kept.
        if (transform.parent != null && group == null)
        {
            group = transform.parent.GetComponentInParent<SelectableGroup>();
        }
        _selectable = GetComponent<Selectable>();
        
        if (checkForParentSwitchable)
        {
            _s = GetComponentInParent<Switchable>();
            if (_s != null)
            {
                // The Switchable's off and on events reuse OnDisable and OnEnable, so switching
                // behaves like disabling and enabling the item.
                _s.eventOff.AddListener(OnDisable);
                _s.eventOn.AddListener(OnEnable);
            }
        }
    }

    public virtual void OnCancel( BaseEventData eventData )
    {
        // Sends OnCancel to the group's object with new event data.
        group.gameObject.SendMessage("OnCancel", new BaseEventData(EventSystem.current));
    }

    void OnEnable()
    {
        // _added stops a second AddItem, and the enabled check ignores the Switchable's on event
        // while this component is disabled.
        if ( _added || !enabled)
            return;

        if (_s == null || _s.IsOn(false))
        {
            AddToGroup();
        }

    }

    void OnDisable()
    {
        if ( !_added )
            return;

        RemoveFromGroup();
    }

    public void OnDestroy()
    {
        if (_s != null)
        {
            _s.eventOff.RemoveListener(OnDisable);
            _s.eventOn.RemoveListener(OnEnable);
        }
        RemoveFromGroup();
    }

    void AddToGroup()
    {
        group.AddItem(_selectable);
        _added = true;
    }

    void RemoveFromGroup()
    {
        group.RemoveItem(_selectable);
        _added = false;
    }

}
