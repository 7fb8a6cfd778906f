/*
 * Keeps a set of enabled Rewired map categories for player 0 and a current joystick layout, and
 * reapplies them by turning off every map and enabling the wanted ones again. Public setters and
 * the controller-connected event call Init first, so the state works even if another object calls
 * in before Start, and they reapply only when something changed.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;

public class RewiredCategoryAndLayoutManager : PersistentSingleton<RewiredCategoryAndLayoutManager> {
    [ActionIdProperty(typeof(RewiredConsts.Category))]
    public int[] alwaysEnabledCategories;

    private HashSet<int> _currentCategories;
    private int _currentJoystickLayout;
    private Player _player;
    private bool _init = false;

    public void Start() {
        ReInput.ControllerConnectedEvent += OnControllerConnected;
        Init();
    }

    private void OnDestroy() {
        ReInput.ControllerConnectedEvent -= OnControllerConnected;
    }

    /// <summary>
    /// Reapplying after a connection gives the new controller the same enabled maps as the others.
    /// </summary>
    private void OnControllerConnected(ControllerStatusChangedEventArgs args) {
        Init();
        Debug.Log("Connecting controller! Is on Player: " + _player.controllers.ContainsController(ControllerType.Joystick, args.controllerId));
        StateUpdated();
    }

    /// <summary>
    /// Runs once; later calls return at once, so the set and layout are never reset.
    /// </summary>
    private void Init() {
        if(_init) {
            return;
        }
        _init = true;
        _player = ReInput.players.GetPlayer(0);
        _currentCategories = new HashSet<int>();
        _currentJoystickLayout = 0;
        EnableAlwaysOnCategories();

    }

    public void SetMapsEnabled(bool state, int categoryID) {
        Init();
        if(!state && _currentCategories.Contains(categoryID)) {
            _currentCategories.Remove(categoryID);
            StateUpdated();
        } else if(state && !_currentCategories.Contains(categoryID)) {
            _currentCategories.Add(categoryID);
            StateUpdated();
        }
    }

    /// <summary>
    /// Turns off every map, always-enabled categories included, and leaves them off until the next
    /// StateUpdated call.
    /// </summary>
    public void DisableAllMaps() {
        Init();
        _currentCategories.Clear();
        _player.controllers.maps.SetAllMapsEnabled(false);
    }

    [Button]
    public void SetLayoutSwitched() {
        Init();
        // The switched layout uses layout ID 6 and the default uses 0; only joystick maps receive
        // this value.
        if(_currentJoystickLayout != 6) {
            _currentJoystickLayout = 6;
            StateUpdated();
        }
    }

    [Button]
    public void SetLayoutDefault() {
        Init();
        if(_currentJoystickLayout != 0) {
            _currentJoystickLayout = 0;
            StateUpdated();
        }
    }

    /// <summary>
    /// Each current category is enabled for joystick maps with the current layout and for custom,
    /// keyboard and mouse maps without one, then the always-enabled categories are added on top.
    /// </summary>
    private void StateUpdated() {
        Init();
        _player.controllers.maps.SetAllMapsEnabled(false);
        foreach(var id in _currentCategories) {
            _player.controllers.maps.SetMapsEnabled(true, ControllerType.Joystick, id, _currentJoystickLayout);
            _player.controllers.maps.SetMapsEnabled(true, ControllerType.Custom, id);
            _player.controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, id);
            _player.controllers.maps.SetMapsEnabled(true, ControllerType.Mouse, id);
        }
        EnableAlwaysOnCategories();
    }

    private void EnableAlwaysOnCategories() {
        foreach(var id in alwaysEnabledCategories) {
            _player.controllers.maps.SetMapsEnabled(true, ControllerType.Joystick, id, _currentJoystickLayout);
            _player.controllers.maps.SetMapsEnabled(true, ControllerType.Custom, id);
            _player.controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, id);
            _player.controllers.maps.SetMapsEnabled(true, ControllerType.Mouse, id);
        }
    }
}
