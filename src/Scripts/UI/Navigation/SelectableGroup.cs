/*
 * Groups selectables into one navigation chain for controller input. Items register through
 * AddItem and RemoveItem, which schedule a single rebuild at the end of the frame. The rebuild
 * sorts the active, interactable items by screen position and gives each one explicit links to its
 * neighbours. It links the two end items to the group's own neighbours. The group is itself
 * selectable, and when it is selected it passes selection on to its entry item after the frame
 * ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Dandara.Input;

public class SelectableGroup : Selectable, ICancelHandler
{
    public enum GroupMode {
        Horizontal,
        Vertical
    }
    public GroupMode mode;
    public bool inverted;
    public UnityEvent OnCancelEvent;
    /// <summary>
    /// A set, so adding an item already present keeps one entry, though it still schedules a
    /// rebuild.
    /// </summary>
    private HashSet<Selectable> _selectables = new HashSet<Selectable>();
    private Selectable _defaultFirstSelectable;
    
    /// <summary>
    /// Stays true from a change until the rebuild runs, so many changes in one frame cause only one
    /// rebuild. It also survives a disable, so OnEnable can start the rebuild again.
    /// </summary>
    private bool _waitingForFrame;

    public List<Selectable> debugSelectables = new List<Selectable>();

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        StartCoroutine(OnAfterSelect());
    }

    public virtual Selectable GetFirstSelectable()
    {
        return _defaultFirstSelectable;
    }

    /// <summary>
    /// After the frame ends, moves selection from the group to its entry item, so the group only
    /// serves as a way in.
    /// </summary>
    IEnumerator OnAfterSelect()
    {
        yield return new WaitForEndOfFrame();
        
        Selectable sel = GetFirstSelectable();
        if ( sel != null )
        {
        	PersistentSingleton<SelectionManager>.instance.SelectObject( sel.gameObject, true );
        }
    }

    IEnumerator ReorganizeNavigation()
    {
        yield return new WaitForEndOfFrame();
        _waitingForFrame = false;

        // Horizontal groups run left to right by x. Vertical groups run top to bottom because y is
        // sorted descending. Example: buttons at x 300, 100 and 200 end up ordered 100, 200, 300.
        IEnumerable<Selectable> orderedSelectables =
            (mode == GroupMode.Horizontal)?
            _selectables.OrderBy(selectable => selectable.transform.position.x) :
            _selectables.OrderByDescending(selectable => selectable.transform.position.y);

        Selectable[] activeSelectables = orderedSelectables.ToArray();

        // Drops hidden and non-interactable items and the group itself, so they get no links and
        // nothing links to them.
        activeSelectables = System.Array.FindAll(activeSelectables, s => s.IsActive() && s.IsInteractable() && s.gameObject != gameObject);

        debugSelectables = new List<Selectable>(activeSelectables);

        _defaultFirstSelectable = null;
        Selectable pre = null;
        Selectable pos = null;
		for ( int i = 0; i < activeSelectables.Length; i ++ )
		{
            Selectable sel = activeSelectables[i];
			if ( i == 0 )
			{
				// The entry item is the first in order, or the last when inverted. With a single
				// item it is that item either way.
				if ( !inverted || activeSelectables.Length <= 1 )
					_defaultFirstSelectable = sel;


				// The first item's previous link leaves the group the same way the group's own
				// navigation does, and the last item's next link does the same further down.
				pre = (mode == GroupMode.Horizontal)? navigation.selectOnLeft : navigation.selectOnUp;
				if ( activeSelectables.Length > 1 )
					pos = activeSelectables[i+1];
				else
					pos = (mode == GroupMode.Horizontal)? navigation.selectOnRight : navigation.selectOnDown;
			}
			else if ( i == activeSelectables.Length - 1 )
			{
				if ( inverted )
					_defaultFirstSelectable = sel;

				pre = activeSelectables[i-1];

				pos = (mode == GroupMode.Horizontal)? navigation.selectOnRight : navigation.selectOnDown;
			}
			else
			{
				pre = activeSelectables[i-1];
				pos = activeSelectables[i+1];
			}

			Navigation newNav = sel.navigation;
			newNav.mode = Navigation.Mode.Explicit;
			
			// Only the group's axis is chained. The other two directions copy the group's own
			// links, so moving across the axis leaves the group.
			newNav.selectOnUp = (mode == GroupMode.Vertical)? pre : navigation.selectOnUp;
			newNav.selectOnDown = (mode == GroupMode.Vertical)? pos : navigation.selectOnDown;
			newNav.selectOnLeft = (mode == GroupMode.Horizontal)? pre : navigation.selectOnLeft;
			newNav.selectOnRight = (mode == GroupMode.Horizontal)? pos : navigation.selectOnRight;

			sel.navigation = newNav;

            // A nested group's outer neighbours just changed, so it rebuilds to pass them on to
            // its own end items.
            if (sel is SelectableGroup)
            {
                (sel as SelectableGroup).SelectablesChanged();
            }
		}
		
		// If the group still holds selection after the rebuild, it hands selection to the new
		// entry item.
		if ( EventSystem.current.currentSelectedGameObject == gameObject )
		{
            if (_defaultFirstSelectable != null)
                StartCoroutine(OnAfterSelect());
		}
    }

    void SelectablesChanged()
    {
        if (!_waitingForFrame)
        {
            _waitingForFrame = true;
            // A coroutine can't start on an inactive object, so the flag stays set and OnEnable
            // starts the rebuild instead.
            if (gameObject.activeInHierarchy)
                StartCoroutine(ReorganizeNavigation());
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (_waitingForFrame)
        {
            StartCoroutine(ReorganizeNavigation());
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (_waitingForFrame)
        {
            // Cancels the pending rebuild and any pending hand-over but leaves the flag set, so
            // the rebuild runs again on enable.
            StopAllCoroutines();
        }
    }
    
    public void AddItem( Selectable item )
    {
        _selectables.Add(item);
        SelectablesChanged();
    }

    public void RemoveItem( Selectable item )
    {
        _selectables.Remove(item);
        SelectablesChanged();
    }

    public void OnCancel( BaseEventData eventData )
    {
        OnCancelEvent.Invoke();
    }
}
