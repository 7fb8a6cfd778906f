/*
 * Feeds two on-screen input areas into a Rewired custom controller found by tag. On each input
 * source update the left and right drag vectors become axes 0 to 3, and each area's held, release
 * and tap values become buttons 4 to 9.
 */
using Dandara.Input;
using Rewired;
using UnityEngine;

public class LeftRightScreenInputController : MonoBehaviour {
    public int playerID;
    public string customControllerTag;
    [Space()]
    public ScreenInputArea leftArea;
    public ScreenInputArea rightArea;
    private Player _player;
    private CustomController _controller;
    private bool _forceOnEnableActivate;

    private void Start() {
        _player = ReInput.players.GetPlayer(playerID);
        _controller = ReInput.controllers.GetFirstCustomControllerWithTag(customControllerTag);
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable stops updates while the object is inactive;
    /// the flag makes the first update after each enable report button 9 as pressed.
    /// </summary>
    private void OnEnable() {
        ReInput.InputSourceUpdateEvent += OnInputSourceUpdate;
        _forceOnEnableActivate = true;
    }

    private void OnDisable() {
        ReInput.InputSourceUpdateEvent -= OnInputSourceUpdate;
    }

    private void OnInputSourceUpdate() {
        _controller.SetAxisValueById(0, leftArea.DragValue.x);
        _controller.SetAxisValueById(1, leftArea.DragValue.y);
        _controller.SetAxisValueById(2, rightArea.DragValue.x);
        _controller.SetAxisValueById(3, rightArea.DragValue.y);
        _controller.SetButtonValueById(4, leftArea.ButtonValue);
        _controller.SetButtonValueById(5, leftArea.ReleaseValue);
        _controller.SetButtonValueById(6, leftArea.TapValue);
        _controller.SetButtonValueById(7, rightArea.ButtonValue);
        _controller.SetButtonValueById(8, rightArea.ReleaseValue);
        _controller.SetButtonValueById(9, rightArea.TapValue || _forceOnEnableActivate);
        _forceOnEnableActivate = false;
        // Buttons 10 and 11 report a tap on one side while the other side is held.
        _controller.SetButtonValueById(10, leftArea.TapValue && rightArea.ButtonValue);
        _controller.SetButtonValueById(11, rightArea.TapValue && leftArea.ButtonValue);
    }
}
