/*
 * Drives the input-mode manager through simulated pad, keyboard, mouse and touch input. It checks
 * what follows the active device: the mode, the action glyph icons, the hint objects shown only
 * for some modes or glyph maps, the touch and mouse screen controllers, the cursor, the joystick
 * layout and the UI selection. Each test builds the input system, adds its UI pieces, steps two
 * frames so they start, then feeds input and asserts. Each test also checks that the player loop
 * recorded no exception.
 */
using Dandara.Input;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using A = RewiredConsts.Action;
using Category = RewiredConsts.Category;

namespace Dandara.Tests
{
    /// <summary>Input device detection: the Boot scene's InputModeManager switches input mode, glyphs, screen controllers and
    /// layout with the active controller; the UI that follows it.</summary>
    public class InputModeTests : EngineTest
    {
        /// <summary>
        /// Read from the persistent singleton on every use rather than cached, so it reflects
        /// whatever manager exists at that moment.
        /// </summary>
        private static InputModeManager Mode { get { return PersistentSingleton<InputModeManager>.instance; } }
        /// <summary>
        /// Rewired player 0; every simulated input in this file goes to this player index.
        /// </summary>
        private static Player P0 { get { return ReInput.players.GetPlayer(0); } }

        /// <summary>
        /// Input definitions are made first and the system is built from them; tests call this
        /// before creating the UI that should follow the manager.
        /// </summary>
        private static void InputSystem()
        {
            Host.GameScenes.DefineInput();
            Host.GameScenes.BuildInputSystem();
        }

        /// <summary>
        /// Holds the action down from the given controller for one frame, then releases it for one
        /// more, so the manager sees input from that controller and no button stays held into the
        /// next step.
        /// </summary>
        private static void Press(Controller from, int action)
        {
            ReInput.SetButton(0, action, true, from);
            Frames(1);
            ReInput.SetButton(0, action, false, from);
            Frames(1);
        }

        /// <summary>
        /// True when player 0's joystick Gameplay map for the given layout is enabled; the first
        /// test checks both layouts to see which one the active pad selected.
        /// </summary>
        private static bool JoystickLayout(int layout)
        {
            return P0.controllers.maps.IsMapEnabled(ControllerType.Joystick, Category.Gameplay, layout);
        }

        [Fact]
        public void ActiveControllerSwitchesInputModeGlyphsAndLayout()
        {
            // hints that awake before there is an input mode manager stay as they are
            var earlyHint = new GameObject("EarlyHint").AddComponent<OnlyActiveOnControllerUIMap>();
            // Both early hints exist before InputSystem runs, so they start with no manager;
            // starting must neither throw nor change their active state.
            new GameObject("EarlyPadHint").AddComponent<OnlyActiveOnInputMode>();
            Assert.Empty(PlayerLoop.exceptions);
            Assert.True(earlyHint.gameObject.activeSelf);
            InputSystem();
            var glyph = new GameObject("JumpGlyph").AddComponent<ControllerUI>();
            glyph.action = A.Jump;
            glyph.icon = new GameObject("Icon", typeof(RectTransform)).AddComponent<Image>();
            var padHint = new GameObject("PadHint").AddComponent<OnlyActiveOnInputMode>();
            padHint.gamepad = true;
            var touchHint = new GameObject("TouchHint").AddComponent<OnlyActiveOnInputMode>();
            touchHint.touch = true;
            var switchOnly = new GameObject("SwitchOnly").AddComponent<OnlyActiveOnControllerUIMap>();
            switchOnly.mapIds = new[] { InputModeManager.ControllerUIMapID.Switch };
            // Two frames let the new components start and take the initial mode before anything is
            // asserted.
            Frames(2);
            Assert.Equal(InputModeManager.InputMode.Touch, Mode.Mode); // the game starts in touch mode
            Assert.False(glyph.gameObject.activeSelf); // touch has no glyphs
            Assert.True(touchHint.gameObject.activeSelf);
            Assert.False(padHint.gameObject.activeSelf);
            Assert.True(Mode.touchScreenController.activeSelf);
            Assert.False(Mode.mouseScreenController.activeSelf);

            // A new joystick with a Jump press becomes the active controller: gamepad mode, the
            // glyph shown with that pad's sprite, gamepad hints on, touch hints off, the
            // map-restricted hint still off and the cursor hidden.
            Press(ReInput.controllers.AddJoystick("Sony DualShock 4"), A.Jump);
            Assert.Equal(InputModeManager.InputMode.Gamepad, Mode.Mode);
            Assert.True(glyph.gameObject.activeSelf);
            Assert.Equal("PS4_Jump", glyph.icon.sprite.name);
            Assert.True(padHint.gameObject.activeSelf);
            Assert.False(touchHint.gameObject.activeSelf);
            Assert.False(switchOnly.gameObject.activeSelf);
            Assert.False(Cursor.visible);

            // A press on a second joystick moves the active controller to it, changing the glyph
            // sprite, turning on the map-restricted hint and swapping the enabled joystick layout.
            Press(ReInput.controllers.AddJoystick("Nintendo Switch Pro Controller"), A.Jump);
            Assert.Equal("Switch_Jump", glyph.icon.sprite.name);
            Assert.True(switchOnly.gameObject.activeSelf);
            Assert.True(JoystickLayout(RewiredConsts.Layout.Joystick.Switched)); // Switch pads swap A/B and X/Y
            Assert.False(JoystickLayout(RewiredConsts.Layout.Joystick.Default));

            // A third pad returns to the default layout and hides the map-restricted hint again,
            // so both follow the latest active controller.
            Press(ReInput.controllers.AddJoystick("Xbox One Controller"), A.Jump);
            Assert.Equal("Xbox_Jump", glyph.icon.sprite.name);
            Assert.False(switchOnly.gameObject.activeSelf);
            Assert.True(JoystickLayout(RewiredConsts.Layout.Joystick.Default));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact] // a mouse click switches to mouse and keyboard: its glyphs, the cursor and the mouse screen controller
        public void MouseClickSwitchesToMouseAndKeyboard()
        {
            InputSystem();
            var glyph = new GameObject("ShootGlyph").AddComponent<ControllerUI>();
            glyph.action = A.Shoot;
            glyph.icon = new GameObject("Icon", typeof(RectTransform)).AddComponent<Image>();
            Frames(2);
            // The button is held for two frames, and the results are checked one frame after
            // release.
            UnityEngine.Input.SetMouseButton(0, true);
            Frames(2);
            UnityEngine.Input.SetMouseButton(0, false);
            Frames(1);
            Assert.Equal(InputModeManager.InputMode.MouseAndKeyboard, Mode.Mode);
            Assert.Equal("MouseAndKeyboard_Shoot", glyph.icon.sprite.name);
            Assert.True(Cursor.visible);
            // Unlike gamepad mode in the first test, the cursor here is visible and unlocked.
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(Mode.mouseScreenController.activeSelf);
            Assert.False(Mode.touchScreenController.activeSelf);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact] // the first keyboard change is ignored (touch devices report one); later ones switch to mouse and keyboard
        public void KeyboardSwitchesToMouseAndKeyboardOnlyAfterTheFirstChange()
        {
            InputSystem();
            Frames(2);
            Keyboard keyboard = ReInput.controllers.Keyboard;
            // This is the ignored first change: the mode stays touch and no glyph map is chosen.
            Press(keyboard, A.Jump);
            Assert.Equal(InputModeManager.InputMode.Touch, Mode.Mode);
            Assert.Equal(InputModeManager.ControllerUIMapID.None, Mode.CurrentUIMapID);

            Press(ReInput.controllers.AddJoystick("Generic USB Gamepad"), A.Jump); // unknown pads show Xbox glyphs
            Assert.Equal(InputModeManager.ControllerUIMapID.XBox, Mode.CurrentUIMapID);
            // A later keyboard press, after the pad, switches the mode, the glyph map and the
            // screen controller.
            Press(keyboard, A.Jump);
            Assert.Equal(InputModeManager.InputMode.MouseAndKeyboard, Mode.Mode);
            Assert.Equal(InputModeManager.ControllerUIMapID.MouseAndKeyboard, Mode.CurrentUIMapID);
            Assert.True(Mode.mouseScreenController.activeSelf);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact] // in mouse and keyboard mode a lost selection comes back to the menu's default object; touch clears it
        public void LostSelectionReturnsToTheDefaultObjectUntilTouch()
        {
            InputSystem();
            var first = new GameObject("First", typeof(RectTransform)).AddComponent<Button>();
            var other = new GameObject("Other", typeof(RectTransform)).AddComponent<Button>();
            // Two default-selection candidates; the one given priority 1 is expected to win over
            // the one left at its default priority.
            other.gameObject.AddComponent<DefaultObjectSelection>().priority = 1;
            first.gameObject.AddComponent<DefaultObjectSelection>();
            Frames(2);
            Assert.Null(EventSystem.current.currentSelectedGameObject);
            // The click switches to mouse and keyboard mode, and that picks the default object.
            UnityEngine.Input.SetMouseButton(0, true);
            Frames(1);
            UnityEngine.Input.SetMouseButton(0, false);
            Frames(1);
            Assert.Same(other.gameObject, EventSystem.current.currentSelectedGameObject); // the highest priority
            // Hiding the selected object loses the selection; one frame later it falls back to the
            // remaining candidate.
            other.gameObject.SetActive(false);
            Frames(1);
            Assert.Same(first.gameObject, EventSystem.current.currentSelectedGameObject);

            // A single touch at (100, 100), held for two frames, switches back to touch mode; the
            // touch list is emptied so the touch does not linger.
            UnityEngine.Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(100, 100) });
            Frames(2);
            UnityEngine.Input.SetTouches();
            Assert.Equal(InputModeManager.InputMode.Touch, Mode.Mode);
            Assert.Null(EventSystem.current.currentSelectedGameObject);
            Assert.Empty(PlayerLoop.exceptions);
        }
    }
}
