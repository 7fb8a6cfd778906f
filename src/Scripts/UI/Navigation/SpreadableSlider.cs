/*
 * Slider that passes each visual state change on to every ISpreaded component on itself and its
 * children, so several graphics follow one slider's state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class SpreadableSlider : Slider
{
    private List<ISpreaded> spreads;

    protected override void Awake()
    {
        base.Awake();
        // Collected only once, so children added later are not updated.
        spreads = new List<ISpreaded>(GetComponentsInChildren<ISpreaded>());
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        base.DoStateTransition(state, instant);

        if (spreads != null)
        {
            foreach (ISpreaded spr in spreads)
            {
                spr.ChangeState(ConvertFromSelectionState(state));
            }
        }
    }
    
    protected SpreadSelectionState ConvertFromSelectionState(SelectionState state)
    {
        // An enum cast keeps the numeric value, so both enums must list their states in the same
        // order.
        return (SpreadSelectionState)state;
    }
}
