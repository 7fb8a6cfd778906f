/*
 * Raises a UnityEvent whenever the chosen Rewired action produces the chosen event type for the
 * chosen player, listening only while enabled; Awake fetches the player before the first OnEnable
 * registers the delegate.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Events;

public class RewiredActionListener : MonoBehaviour {
    public int playerID;
    [ActionIdProperty(typeof(RewiredConsts.Action))]
    public int actionID;
    public InputActionEventType eventType = InputActionEventType.ButtonJustPressed;
    public UpdateLoopType updateLoop;
    public UnityEvent onAction;
    private Player _player;

    public void Awake() {
        _player = ReInput.players.GetPlayer(playerID);
    }

    private void OnEnable() {
        _player.AddInputEventDelegate(OnAction, updateLoop, eventType, actionID);
    }

    private void OnDisable() {
        _player.RemoveInputEventDelegate(OnAction);
    }

    public void OnAction(InputActionEventData data) {
        onAction.Invoke();
    }
}
