/*
 * Drives the game's input components with scripted Rewired axis and button values, simulated
 * pointer and touch events, and mouse positions, then checks the UI selection, player-0 action
 * values and object states. Most tests first call InputSystem so the Rewired data and the Boot
 * objects exist; the mouse and map tests define only the action data. A common chain: an action is
 * fed in, a RewiredActionListener or a persistent UnityEvent call turns a hidden object on, and
 * the test reads its activeSelf. Most tests end with Clean, which fails on any exception the
 * player loop recorded.
 */
using Dandara.Input;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using A = RewiredConsts.Action;
using Category = RewiredConsts.Category;

namespace Dandara.Tests
{
    /// <summary>Menu navigation, map categories and layouts, touch and on-screen virtual controllers, UI pan and zoom,
    /// with the Boot scene's input objects.</summary>
    public class InputTests : EngineTest
    {
        /// <summary>
        /// Player 0 is the one player fed and read here; every ReInput.SetAxis and SetButton call
        /// in this class uses index 0.
        /// </summary>
        private static Player P0 { get { return ReInput.players.GetPlayer(0); } }
        /// <summary>
        /// Null means no UI object is selected, as in touch mode before any pad input.
        /// </summary>
        private static GameObject Selected { get { return EventSystem.current.currentSelectedGameObject; } }
        /// <summary>
        /// Read as Touch or Gamepad; the first test sees it switch to Gamepad on the pad's first
        /// input, and the touch test sees it stay Touch.
        /// </summary>
        private static InputModeManager Mode { get { return PersistentSingleton<InputModeManager>.instance; } }

        // The Rewired data and the Boot scene's persistent input objects, as the host builds them.
        private static void InputSystem()
        {
            // Tests that only need the action data, such as the mouse and map tests, call
            // DefineInput alone and skip the Boot objects.
            Host.GameScenes.DefineInput();
            Host.GameScenes.BuildInputSystem();
        }

        // The player presses and releases an action on a controller (an axis direction: value -1 or 1).
        private static void Press(Controller from, int action, float value = 1f)
        {
            // The axis is set and then cleared with a frame after each, so one frame reads the
            // value and the next reads zero; reactions to a press and to a release both get their
            // own frame.
            ReInput.SetAxis(0, action, value, from);
            Frames(1);
            ReInput.SetAxis(0, action, 0f, from);
            Frames(1);
        }

        /// <summary>
        /// Fails when the player loop recorded any exception; the joined list becomes the failure
        /// message, one exception per line.
        /// </summary>
        private static void Clean() { Assert.True(PlayerLoop.exceptions.Count == 0, string.Join("\n", PlayerLoop.exceptions)); }

        private static GameObject UI(string name, Transform parent, float x, float y)
        {
            // The RectTransform gives it UI layout, and the Image lets simulated pointer events
            // hit it.
            var go = new GameObject(name, typeof(RectTransform));
            // With worldPositionStays false, x and y below are offsets from the parent; with no
            // parent they are world positions, such as the menu at 960, 540.
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0f);
            go.AddComponent<Image>();
            return go;
        }

        // A designer's RewiredActionListener that turns a GameObject on (or off) when the action is pressed.
        private static void Listener(int action, GameObject target, bool active = true)
        {
            GameObject go = Hidden("Listener " + action); // its fields are set before it wakes, as a loaded scene's are
            var listener = go.AddComponent<RewiredActionListener>();
            listener.actionID = action;
            listener.onAction = new UnityEvent();
            // The persistent call stores the target and its argument as a serialized scene would,
            // so the action runs target.SetActive(active).
            listener.onAction.AddPersistentCall(target, "SetActive", active);
            go.SetActive(true);
        }

        private static GameObject Hidden(string name)
        {
            var go = new GameObject(name);
            // Starts inactive, so its activeSelf works as a flag that stays false until a
            // persistent SetActive(true) call turns it on.
            go.SetActive(false);
            return go;
        }

        [Fact] // a vertical SelectableGroup (with its default selection) links its items; cancel on an item reaches it
        public void GamepadMovesTheMenuSelectionSubmitsAndCancelGoesBack()
        {
            InputSystem();
            // Items sit at local y 100, 0 and -100, so Item0 is on top and moving down goes Item0,
            // Item1, Item2.
            GameObject menu = UI("Menu", null, 960, 540);
            var group = menu.AddComponent<SelectableGroup>();
            group.mode = SelectableGroup.GroupMode.Vertical;
            group.navigation = new Navigation { mode = Navigation.Mode.Explicit };
            group.OnCancelEvent = new UnityEvent();
            // Cancel sent while any item is selected should reach this event, which hides the
            // whole menu.
            group.OnCancelEvent.AddPersistentCall(menu, "SetActive", false);
            menu.AddComponent<DefaultObjectSelection>();
            var items = new SpreadableButton[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject item = UI("Item" + i, menu.transform, 0, 100 - 100 * i);
                // Each item gets a child frame with two named sprites; the asserts compare sprite
                // names to tell which state the frame shows.
                var frame = UI("Frame", item.transform, 0, 0).AddComponent<SpreadedButtonImage>();
                frame.normal = new Sprite { name = "normal" };
                frame.highlighted = new Sprite { name = "highlighted" };
                items[i] = item.AddComponent<SpreadableButton>();
                item.AddComponent<SelectableGroupItem>();
            }
            GameObject chosen = Hidden("Chosen");
            // Only the middle item has a submit reaction, so the chosen flag shows that the submit
            // reached Item1.
            items[1].onClick.AddPersistentCall(chosen, "SetActive", true);
            Frames(3);
            Assert.Null(Selected); // touch mode: nothing is selected

            Joystick pad = ReInput.controllers.AddJoystick("Xbox One Controller");
            Press(pad, A.UIVertical, 1f); // the pad's first input selects the menu's first item, at the top
            // The same press that makes the first selection also switches the input mode from
            // Touch to Gamepad.
            Assert.Equal(InputModeManager.InputMode.Gamepad, Mode.Mode);
            Assert.Same(items[0].gameObject, Selected);
            Press(pad, A.UIVertical, -1f);
            Assert.Same(items[1].gameObject, Selected);
            // The selected item's frame shows the highlighted sprite, and the item it left goes
            // back to normal.
            Assert.Equal("highlighted", items[1].GetComponentInChildren<SpreadedButtonImage>().GetComponent<Image>().sprite.name);
            Assert.Equal("normal", items[0].GetComponentInChildren<SpreadedButtonImage>().GetComponent<Image>().sprite.name);
            Press(pad, A.UIVertical, -1f);
            Press(pad, A.UIVertical, -1f); // the last item stays
            Assert.Same(items[2].gameObject, Selected);
            // Up from the bottom item returns to Item1, so the group links its items in both
            // directions.
            Press(pad, A.UIVertical, 1f);
            Assert.Same(items[1].gameObject, Selected);

            Press(pad, A.UISubmit);
            Assert.True(chosen.activeSelf);
            // Cancel is sent while Item1 is selected; the group's cancel event then turns the menu
            // off.
            Press(pad, A.UICancel);
            Assert.False(menu.activeSelf);
            Clean();
        }

        [Fact] // items that turn off leave the group's navigation; a back button cancels the group
        public void GroupSkipsInactiveItemsAndBackButtonCancels()
        {
            InputSystem();
            GameObject menu = UI("Menu", null, 960, 540);
            var group = menu.AddComponent<SelectableGroup>();
            // Horizontal group: items at x -100, 0 and 100, so moving right goes Item0, Item1,
            // Item2.
            group.mode = SelectableGroup.GroupMode.Horizontal;
            group.OnCancelEvent = new UnityEvent();
            group.OnCancelEvent.AddPersistentCall(menu, "SetActive", false);
            var items = new Button[3];
            for (int i = 0; i < 3; i++)
            {
                items[i] = UI("Item" + i, menu.transform, -100 + 100 * i, 0).AddComponent<Button>();
                items[i].gameObject.AddComponent<SelectableGroupItem>();
            }
            // Here the default selection sits on the first item itself instead of on the group.
            items[0].gameObject.AddComponent<DefaultObjectSelection>();
            GameObject back = UI("Back", menu.transform, 0, -200);
            back.AddComponent<Button>();
            // The back button is not a SelectableGroupItem, so it is outside the row that left and
            // right move through.
            back.AddComponent<SelectableGroupCancelButton>();
            Joystick pad = ReInput.controllers.AddJoystick("Xbox One Controller");
            Frames(2);
            // Item1 is turned off after the group is set up; the two frames that follow let the
            // group drop it from the navigation.
            items[1].gameObject.SetActive(false);
            Frames(2);

            // Right from Item0 skips the inactive Item1 and lands on Item2; left goes straight
            // back to Item0.
            Press(pad, A.UIHorizontal, 1f);
            Assert.Same(items[2].gameObject, Selected);
            Press(pad, A.UIHorizontal, -1f);
            Assert.Same(items[0].gameObject, Selected);

            // A pointer click on the back button, not the pad's cancel action, closes the menu.
            EventSystem.current.Click(back);
            Frames(1);
            Assert.False(menu.activeSelf);
            Clean();
        }

        [Fact] // holding the stick moves once, then repeats after the delay at the module's rate
        public void HeldStickRepeatsTheMoveAfterTheDelay()
        {
            InputSystem();
            var items = new SelectionButton[10];
            for (int i = 0; i < 10; i++)
            {
                // Ten items, 100 apart, from y 1000 down to y 100.
                items[i] = UI("Item" + i, null, 960, 1000 - 100 * i).AddComponent<SelectionButton>();
                items[i].onSelection = new UnityEvent();
            }
            for (int i = 0; i < 10; i++)
                items[i].navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnDown = i < 9 ? items[i + 1] : null };
            GameObject seen = Hidden("Seen");
            items[9].onSelection.AddPersistentCall(seen, "SetActive", true);
            items[0].gameObject.AddComponent<DefaultObjectSelection>();
            Frames(2);

            // The axis is held at -1 and never cleared, unlike Press, so the module sees a
            // continuous hold.
            ReInput.SetAxis(0, A.UIVertical, -1f, ReInput.controllers.AddJoystick("Xbox One Controller"));
            Frames(1);
            // The first move happens in the first frame of the hold.
            Assert.Same(items[1].gameObject, Selected);
            // After 0.45 s there has been no repeat yet, and by 0.57 s there has been one, so the
            // first repeat comes between those two times.
            Seconds(0.45f);
            Assert.Same(items[1].gameObject, Selected);
            Seconds(0.12f);
            Assert.Same(items[2].gameObject, Selected);
            // One more second of holding covers the remaining seven moves to Item9; Item9 stays
            // selected because it has no down link, and its onSelection has set the flag.
            Seconds(1f);
            Assert.Same(items[9].gameObject, Selected);
            Assert.True(seen.activeSelf);
            Clean();
        }

        [Fact]
        public void TouchDragAimsAndReleaseJumpsThroughTheTouchScreenController()
        {
            InputSystem(); // the input mode manager starts in touch mode, its touch screen controller on
            GameObject jumped = Hidden("JumpFeedback");
            Listener(A.Jump, jumped);
            Frames(2);
            EventSystem es = EventSystem.current;

            // Finger 0 goes down at x 400, moves 15 pixels, then 260 more to the right; a
            // horizontal drag aims the jump and not the shot.
            es.PointerDown(new Vector2(400, 500), 0);
            es.PointerMove(new Vector2(415, 500), 0);
            es.PointerMove(new Vector2(415 + 260, 500), 0);
            Frames(1);
            // After the drag the jump aim points right: horizontal is between 0.5 and 1, vertical
            // is about 0, and the shoot aim stays 0.
            Assert.InRange(P0.GetAxis(A.JumpAimHorizontal), 0.5f, 1f);
            Assert.Equal(0f, P0.GetAxis(A.JumpAimVertical), 3);
            Assert.Equal(0f, P0.GetAxis(A.ShootAimHorizontal));
            Assert.False(jumped.activeSelf);

            // Lifting the finger is the jump: within two frames the listener has fired, the aim
            // axis is back to 0, and Jump no longer reads as held.
            es.PointerUp(new Vector2(415 + 260, 500), 0);
            Frames(2);
            Assert.True(jumped.activeSelf);
            Assert.Equal(0f, P0.GetAxis(A.JumpAimHorizontal));
            Assert.False(P0.GetButton(A.Jump));
            // The touch input goes through a Rewired controller tagged TouchScreen, and touching
            // leaves the mode on Touch.
            Assert.Equal("TouchScreen", ReInput.controllers.GetLastActiveController().tag);
            Assert.Equal(InputModeManager.InputMode.Touch, Mode.Mode);
            Clean();
        }

        [Fact] // an on-screen button presses the fake gamepad's Start for one frame, which pauses
        public void OnScreenButtonPressesTheFakeGamepadForOneFrame()
        {
            InputSystem();
            GameObject paused = Hidden("PauseMenu");
            Listener(A.Pause, paused);
            GameObject pauseButton = UI("PauseButton", null, 1800, 1000);
            pauseButton.AddComponent<Button>();
            // The handler turns the button's click into the fake controller's Start input.
            pauseButton.AddComponent<FakeControllerUIHandler>().onClickInput = FakeController.FakeButtonInput.Start;
            Frames(2);

            // One frame after the click, Pause reads as pressed and the listener has shown the
            // pause menu; two frames later Pause reads as released.
            EventSystem.current.Click(pauseButton);
            Frames(1);
            Assert.True(P0.GetButton(A.Pause));
            Assert.True(paused.activeSelf);
            Frames(2);
            Assert.False(P0.GetButton(A.Pause));
            Clean();
        }

        [Fact] // with the mouse, the pointer's offset from the player (found when a room loads) aims the shot
        public void MousePointerAimsTheShotFromThePlayer()
        {
            // Only the action data is defined; the mouse screen controller is built on its own,
            // with no parent, and then turned on.
            Host.GameScenes.DefineInput();
            UnityEngine.SceneManagement.SceneManager.RegisterScene("Room", () =>
            {
                // The player stands at x 10; the camera is tagged MainCamera so that Camera.main
                // below finds it.
                new GameObject("Dandara") { tag = "Player" }.transform.position = new Vector3(10, 0, 0);
                var cam = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                cam.orthographic = true;
                cam.transform.position = new Vector3(0, 0, -10);
            });
            GameObject mouse = Host.GameScenes.ScreenController(null, "MouseScreenController", "MouseScreen", true);
            mouse.SetActive(true);
            Frames(1);
            // The room is loaded additively, after the mouse controller is already active.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Room", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            Frames(1);

            // The pointer is at world (13, 4): offset (3, 4) from the player at (10, 0), length 5,
            // normalised to (0.6, 0.8), which is what the two shoot aim axes read.
            UnityEngine.Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(13, 4, 0));
            Frames(1);
            Assert.Equal(0.6f, P0.GetAxis(A.ShootAimHorizontal), 3);
            Assert.Equal(0.8f, P0.GetAxis(A.ShootAimVertical), 3);
            UnityEngine.Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(11, 0, 0)); // within the dead distance
            Frames(1);
            // Offset (1, 0) is one unit, inside the dead distance, so the horizontal aim drops to
            // exactly 0 instead of reading 1.
            Assert.Equal(0f, P0.GetAxis(A.ShootAimHorizontal));
            Clean();
        }

        [Fact] // the analytics view's arrows span two points, inset at both ends
        public void ArrowSpansFromOnePointToAnother()
        {
            GameObject go = UI("Arrow", null, 0, 0);
            UIArrow arrow = go.AddComponent<UIArrow>();
            // From (0, 0) to (100, 0): the asserted local x of 5 and length of 90 fit an inset of
            // 5 at each end, since 100 - 5 - 5 = 90.
            arrow.SetFromTo(new Vector3(0, 0, 0), new Vector3(100, 0, 0));
            arrow.SetColor(Color.red);
            // The asserted width is 7.5 for a width of 0.5 passed here, fifteen times the value.
            arrow.SetWidth(0.5f);
            var rt = (RectTransform)go.transform;
            Assert.Equal(5f, rt.localPosition.x, 3);
            Assert.Equal(new Vector2(7.5f, 90f), rt.sizeDelta);
            // An up.x of 1 means the arrow's up axis points from the first point to the second,
            // here along +x, so the length sits in sizeDelta.y.
            Assert.Equal(1f, rt.up.x, 3);
            Assert.Equal(Color.red, go.GetComponent<Image>().color);
        }

        [Fact]
        public void StickPansAndZoomsTheMapAndPinchZoomsOut()
        {
            Host.GameScenes.DefineInput();
            GameObject view = UI("MapView", null, 0, 0);
            ScrollRect scroll = view.AddComponent<ScrollRect>();
            GameObject map = UI("Map", view.transform, 0, 0);
            map.AddComponent<UIPan>();
            UIZoom zoom = map.AddComponent<UIZoom>();
            Frames(1);

            ReInput.SetAxis(0, A.UIHorizontal, 1f); // the map moves against the stick
            Frames(10);
            ReInput.SetAxis(0, A.UIHorizontal, 0f);
            Frames(1);
            // Ten frames of full right stick moved the map 200 units left, 20 per frame over these
            // frames.
            Assert.Equal(-200f, map.transform.position.x, 1);

            ReInput.SetAxis(0, A.UIZoom, 1f); // zooms around the view's centre, up to its limit
            Frames(15);
            ReInput.SetAxis(0, A.UIZoom, 0f);
            Frames(1);
            Assert.Equal(zoom.maxScale, map.transform.localScale.x, 3);
            // The stick drives the scale to maxScale; the map's offset from the centre at 0 grew
            // with the scale, from -200 to -400.
            Assert.Equal(-400f, map.transform.position.x, 1);

            // Two fingers at x 450 and 550 with deltas +50 and -50 were at 400 and 600 one frame
            // earlier: the gap shrank from 200 to 100, a pinch of 100 pixels.
            UnityEngine.Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(450, 500), deltaPosition = new Vector2(50, 0) },
                                         new Touch { fingerId = 1, position = new Vector2(550, 500), deltaPosition = new Vector2(-50, 0) });
            Frames(1);
            // The scale drops by 100 times pinchSensibility, and x moves from -400 back toward the
            // centre, to -300.
            Assert.Equal(zoom.maxScale - 100 * zoom.pinchSensibility, map.transform.localScale.x, 3);
            Assert.Equal(-300f, map.transform.position.x, 1);
            // While two fingers are down the ScrollRect's horizontal dragging is off; once the
            // touches are cleared it comes back on.
            Assert.False(scroll.horizontal);
            UnityEngine.Input.SetTouches();
            Frames(1);
            Assert.True(scroll.horizontal);
            Clean();
        }

        [Fact] // map categories: the categories menus enable gate their actions, the always-on ones stay
        public void MapCategoriesAndLayoutsGateTheActionsTheyBind()
        {
            InputSystem();
            Frames(1);
            var layouts = PersistentSingleton<RewiredCategoryAndLayoutManager>.instance;
            // All maps are disabled first and then only Dialogue is enabled, which isolates the
            // actions that the Dialogue maps carry.
            layouts.DisableAllMaps();
            layouts.SetMapsEnabled(true, Category.Dialogue);
            // All three buttons are held together; the ones that read true show which maps are on.
            ReInput.SetButton(0, A.NextDialogue, true);
            ReInput.SetButton(0, A.Unpause, true);
            ReInput.SetButton(0, A.Jump, true);
            Frames(1);
            Assert.True(P0.GetButton(A.NextDialogue));
            Assert.False(P0.GetButton(A.Unpause));
            Assert.True(P0.GetButton(A.Jump)); // Gameplay is always on

            // Swapping Dialogue for MenuPause shows in the held buttons after one frame.
            layouts.SetMapsEnabled(false, Category.Dialogue);
            layouts.SetMapsEnabled(true, Category.MenuPause);
            Frames(1);
            Assert.False(P0.GetButton(A.NextDialogue));
            Assert.True(P0.GetButton(A.Unpause));

            // the joystick maps follow the layout (Switch pads use the Switched one), also for pads connected later
            layouts.SetLayoutSwitched();
            // This pad is added after the layout change and still gets the Switched maps for the
            // enabled categories, MenuPause and Gameplay; the Default Gameplay map stays off.
            ReInput.controllers.AddJoystick("Nintendo Switch Pro Controller");
            Frames(1);
            var maps = P0.controllers.maps;
            Assert.True(maps.IsMapEnabled(ControllerType.Joystick, Category.MenuPause, RewiredConsts.Layout.Joystick.Switched));
            Assert.True(maps.IsMapEnabled(ControllerType.Joystick, Category.Gameplay, RewiredConsts.Layout.Joystick.Switched));
            Assert.False(maps.IsMapEnabled(ControllerType.Joystick, Category.Gameplay, RewiredConsts.Layout.Joystick.Default));
            // SetLayoutDefault takes effect with no frame step, and Dialogue, disabled above,
            // stays disabled under the new layout.
            layouts.SetLayoutDefault();
            Assert.True(maps.IsMapEnabled(ControllerType.Joystick, Category.Gameplay, RewiredConsts.Layout.Joystick.Default));
            Assert.False(maps.IsMapEnabled(ControllerType.Joystick, Category.Dialogue, RewiredConsts.Layout.Joystick.Default));
            Clean();
        }
    }
}
