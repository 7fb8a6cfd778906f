/*
 * Tracks whether player input comes from touch, mouse and keyboard or a gamepad, and which family
 * of button art the UI should show. Touches and held mouse buttons are polled in Update, while
 * Rewired's last-active-controller callback sorts keyboards, joysticks by name and custom
 * controllers by tag. Each detection goes through ChangeInputMode, which first updates the UI map
 * (joystick layout, cursor state and OnChangeControllerUIMap) and then, only if the mode itself
 * changed, toggles the on-screen controller objects and raises OnChangeInputMode. GetUIForAction
 * looks up the sprite for an action under the current map.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;

namespace Dandara.Input {
    public class InputModeManager : PersistentSingleton<InputModeManager> {
        public enum InputMode {
            Gamepad
            , Touch
            , MouseAndKeyboard
            , None
        }
        public enum CanvasCustomController {
            None
            , Mouse
            , Touch
        }
        public enum ControllerUIMapID {
            None
            , XBox
            , Switch
            , MouseAndKeyboard
            , PS4
            , MFI
            , AppleTVRemote
        }
        public delegate void DelInputModeEvent(InputMode mode);
        public delegate void DelControllerUIMapEvent();
        public event DelInputModeEvent OnChangeInputMode;
        public event DelControllerUIMapEvent OnChangeControllerUIMap;

        [System.Serializable]
        public class ControllerUIMap {
            [System.Serializable]
            public struct ActionIDArtPair {
                [ActionIdProperty(typeof(RewiredConsts.Action))]
                public int actionID;
                public Sprite xboxArt;
                public Sprite switchArt;
                public Sprite ps4Art;
                public Sprite mfiArt;
                public Sprite mouseAndKeyboardArt;
            }
            /// <summary>
            /// Each entry gives one sprite per art family for a single action; with duplicate
            /// action IDs the later entry wins when the lookup is built.
            /// </summary>
            public ActionIDArtPair[] UIEntries;
            // <INNER ID, <ACTION ID, UI ELEMENT>>
            private Dictionary<ControllerUIMapID, Dictionary<int, Sprite>> _artsDictionaries;

            /// <summary>
            /// Builds the lookup on first use. A map ID with no dictionary, such as AppleTVRemote
            /// or None, returns null quietly, while a missing action under a known map logs an
            /// error and returns null.
            /// </summary>
            public Sprite GetUIForAction(int action, ControllerUIMapID controllID) {
                if(_artsDictionaries == null) {
                    BuildDictionary();
                }
                if(!_artsDictionaries.ContainsKey(controllID)) {
                    return null;
                }
                var controllMap = _artsDictionaries[controllID];

                if(!controllMap.ContainsKey(action)) {
                    Debug.LogError("Art dicionary for " + controllID.ToString() + " doesnt contain definition for action " + action);
                    return null;
                }
                return controllMap[action];
            }

            public bool ContainsUIMapID(ControllerUIMapID id) {
                if(_artsDictionaries == null) {
                    BuildDictionary();
                }
                return _artsDictionaries.ContainsKey(id);
            }

            /// <summary>
            /// Creates one action-to-sprite dictionary for each of the five art families and fills
            /// all five from every entry; it runs once, so later edits to UIEntries are not picked
            /// up.
            /// </summary>
            private void BuildDictionary() {
                _artsDictionaries = new Dictionary<ControllerUIMapID, Dictionary<int, Sprite>>(5);
                _artsDictionaries.Add(ControllerUIMapID.XBox, new Dictionary<int, Sprite>(UIEntries.Length));
                _artsDictionaries.Add(ControllerUIMapID.Switch, new Dictionary<int, Sprite>(UIEntries.Length));
                _artsDictionaries.Add(ControllerUIMapID.PS4, new Dictionary<int, Sprite>(UIEntries.Length));
                _artsDictionaries.Add(ControllerUIMapID.MFI, new Dictionary<int, Sprite>(UIEntries.Length));
                _artsDictionaries.Add(ControllerUIMapID.MouseAndKeyboard, new Dictionary<int, Sprite>(UIEntries.Length));
                foreach(var pair in UIEntries) {
                    _artsDictionaries[ControllerUIMapID.XBox][pair.actionID] = pair.xboxArt;
                    _artsDictionaries[ControllerUIMapID.Switch][pair.actionID] = pair.switchArt;
                    _artsDictionaries[ControllerUIMapID.PS4][pair.actionID] = pair.ps4Art;
                    _artsDictionaries[ControllerUIMapID.MFI][pair.actionID] = pair.mfiArt;
                    _artsDictionaries[ControllerUIMapID.MouseAndKeyboard][pair.actionID] = pair.mouseAndKeyboardArt;
                }

            }

        }

        public GameObject touchScreenController;
        public GameObject mouseScreenController;
        private InputMode _currentMode;

        public InputMode Mode {
            get {
                return _currentMode;
            }
            protected set {
                _currentMode = value;
            }
        }
        public ControllerUIMap uiArtMaps;

        private ControllerUIMapID _currentUIMapID;

        public ControllerUIMapID CurrentUIMapID {
            get {
                return _currentUIMapID;
            }
            private set {
                _currentUIMapID = value;
            }
        }

        private CanvasCustomController _currentCanvasCustomController;

        /// <summary>
        /// Lets the first keyboard report from Rewired pass without a mode change; only later
        /// keyboard activity moves the mode to mouse and keyboard.
        /// </summary>
        private bool _ignoreFirstKeyboardChange = true;

        public bool debugChanges = false;

        private Player _player;

        /// <summary>
        /// Both current values start at None, so the Touch call below raises OnChangeInputMode and
        /// enables the touch screen controller, but ChangeUIMap returns early because the map is
        /// already None, leaving layout and cursor untouched.
        /// </summary>
        private void Start() {
            ReInput.touch.simulateMouseWithTouches = false;
            _player = ReInput.players.GetPlayer(0);
            ReInput.controllers.AddLastActiveControllerChangedDelegate(OnChangeController);
            _currentMode = InputMode.None;
            _currentUIMapID = ControllerUIMapID.None;
            ChangeInputMode(InputMode.Touch, ControllerUIMapID.None);
        }

        /// <summary>
        /// For Mouse or Touch exactly one of the two screen controller objects is active, and for
        /// None both are off.
        /// </summary>
        private void EnableCanvasCustomController(CanvasCustomController controller) {
            switch(controller) {
            case CanvasCustomController.None:
                mouseScreenController.SetActive(false);
                touchScreenController.SetActive(false);
                break;
            case CanvasCustomController.Mouse:
                mouseScreenController.SetActive(true);
                touchScreenController.SetActive(false);
                break;
            case CanvasCustomController.Touch:
                mouseScreenController.SetActive(false);
                touchScreenController.SetActive(true);
                break;
            }
            _currentCanvasCustomController = controller;
        }

        /// <summary>
        /// Polled every frame: any active touch switches to Touch, and a held left, right or middle
        /// mouse button switches to mouse and keyboard when a mouse is present. Mouse movement
        /// alone does not switch, and each check is skipped when that mode is already current.
        /// </summary>
        private void Update() {
            // if touch
            if(Mode != InputMode.Touch && ReInput.touch.touchCount > 0) {
                ChangeInputMode(InputMode.Touch, ControllerUIMapID.None);
            }
            // if mouse click
            if(Mode != InputMode.MouseAndKeyboard && UnityEngine.Input.mousePresent) {
                if(ReInput.controllers.Mouse.GetButton(0) || ReInput.controllers.Mouse.GetButton(1) || ReInput.controllers.Mouse.GetButton(2)) {
                    ChangeInputMode(InputMode.MouseAndKeyboard, ControllerUIMapID.MouseAndKeyboard);
                }
            }
        }

        /// <summary>
        /// Sorts the controller Rewired reports as last active. Mouse reports are ignored here
        /// because Update already handles mouse buttons.
        /// </summary>
        private void OnChangeController(Controller controller) {
            switch(controller.type) {
            // Keyboard
            case ControllerType.Keyboard:
                // Keyboard activity while already in mouse and keyboard mode asks SelectionManager
                // to reselect instead of changing the mode.
                if(Mode == InputMode.MouseAndKeyboard) {
                    PersistentSingleton<SelectionManager>.instance.SelectCorrectObject(false);
                } else if(!_ignoreFirstKeyboardChange) {
                    ChangeInputMode(InputMode.MouseAndKeyboard, ControllerUIMapID.MouseAndKeyboard);
                } else {
                    _ignoreFirstKeyboardChange = false;
                }
                break;
            case ControllerType.Joystick:
                // Name checks run in this order and the first match wins, so a name containing
                // both MFi and Apple maps to MFI; a joystick matching none of them gets Xbox art.
                if(controller.name.Contains("NX") || controller.name.Contains("Switch") || controller.name.Contains("Nintendo")) {
                    ChangeInputMode(InputMode.Gamepad, ControllerUIMapID.Switch);
                } else if(controller.name.Contains("Sony") || controller.name.Contains("PS3") || controller.name.Contains("PS4") || controller.name.Contains("Playstation")) {
                    // PS4
                    ChangeInputMode(InputMode.Gamepad, ControllerUIMapID.PS4);
                } else if(controller.name.Contains("MFi") || controller.name.Contains("OSX") || controller.name.Contains("iOS")) {
                    // MFi
                    ChangeInputMode(InputMode.Gamepad, ControllerUIMapID.MFI);
                } else if(controller.name.Contains("Apple") || controller.name.Contains("Remote")) {
                    // Apple TV Remote
                    ChangeInputMode(InputMode.Gamepad, ControllerUIMapID.AppleTVRemote);
                } else {
                    ChangeInputMode(InputMode.Gamepad, ControllerUIMapID.XBox);
                }
                break;
            case ControllerType.Mouse:
                break;
            case ControllerType.Custom:
                // Custom controllers are recognised only by these tags; any other tag, including
                // the FakeController default, leaves the mode unchanged.
                switch(controller.tag) {
                case "Switch":
                    ChangeInputMode(InputMode.Gamepad, ControllerUIMapID.Switch);
                    break;
                case "TouchScreen":
                    ChangeInputMode(InputMode.Touch, ControllerUIMapID.None);
                    break;
                case "MouseScreen":
                    ChangeInputMode(InputMode.MouseAndKeyboard, ControllerUIMapID.MouseAndKeyboard);
                    break;
                }
                break;
            }
        }

        /// <summary>
        /// The UI map is updated even when the mode stays the same, so moving from an Xbox pad to a
        /// Switch pad keeps Gamepad mode, swaps the layout and raises only OnChangeControllerUIMap.
        /// Gamepad and None leave the screen controller objects as they were.
        /// </summary>
        private void ChangeInputMode(InputMode newMode, ControllerUIMapID mapID) {
            ChangeUIMap(mapID);
            if(Mode != newMode) {
                Mode = newMode;
                switch(newMode) {
                case InputMode.Gamepad:
                    break;
                case InputMode.Touch:
                    EnableCanvasCustomController(CanvasCustomController.Touch);
                    break;
                case InputMode.MouseAndKeyboard:
                    EnableCanvasCustomController(CanvasCustomController.Mouse);
                    break;
                case InputMode.None:
                    break;
                }
                if(OnChangeInputMode != null) {
                    OnChangeInputMode(Mode);
                }
            }
        }

        /// <summary>
        /// Returns null without consulting the art maps while no UI map is current, which is the
        /// case in Touch mode.
        /// </summary>
        public Sprite GetUIForAction(int action) {
            if(CurrentUIMapID == ControllerUIMapID.None) {
                return null;
            }
            return uiArtMaps.GetUIForAction(action, CurrentUIMapID);
        }

        /// <summary>
        /// Does nothing when the ID is unchanged. Only Switch selects the switched joystick layout;
        /// every other ID, None included, restores the default. The cursor is shown and free only
        /// for MouseAndKeyboard, and hidden and locked otherwise.
        /// </summary>
        private void ChangeUIMap(ControllerUIMapID id) {
            if(CurrentUIMapID == id) {
                return;
            }
            CurrentUIMapID = id;

            if(CurrentUIMapID == ControllerUIMapID.Switch) {
                PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetLayoutSwitched();
            } else {
                PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetLayoutDefault();
            }
            if(CurrentUIMapID == ControllerUIMapID.MouseAndKeyboard) {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            } else {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
            
            if(OnChangeControllerUIMap != null) {
                OnChangeControllerUIMap();
            }
        }
    }
}
