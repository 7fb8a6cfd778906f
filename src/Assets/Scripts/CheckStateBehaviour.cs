/*
 * Dispatches a StateMachineBehaviour's enter and exit callbacks to listeners registered by state
 * name, so one instance placed on several states calls only the listeners whose name matches the
 * state entered or left.
 */
using System.Collections.Generic;
using UnityEngine;

// Put on the animator's states (or its whole state machine): calls back the listeners of a state, by name, when it is entered and left.
public class CheckStateBehaviour : StateMachineBehaviour
{
    private Dictionary<string, AnimatorStateEventHandler> _listeners;

    public void AddEventListener(string stateName, AnimatorStateEventHandler listener)
    {
        if (_listeners == null)
            _listeners = new Dictionary<string, AnimatorStateEventHandler>();

        AnimatorStateEventHandler current;
        _listeners.TryGetValue(stateName, out current);
        // TryGetValue leaves current null for a new name, and null plus a delegate is that
        // delegate, so first and later listeners combine alike.
        _listeners[stateName] = current + listener;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        CallListeners(stateInfo, AnimatorStateEvent.OnEnter);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        CallListeners(stateInfo, AnimatorStateEvent.OnExit);
    }

    private void CallListeners(AnimatorStateInfo stateInfo, AnimatorStateEvent e)
    {
        if (_listeners == null)
            return;

        // Iterates a copy, so a listener that registers another listener during the call does not
        // change the dictionary being enumerated.
        foreach (var pair in new List<KeyValuePair<string, AnimatorStateEventHandler>>(_listeners))
        {
            if (stateInfo.IsName(pair.Key) && pair.Value != null)
                pair.Value(e);
        }
    }
}
