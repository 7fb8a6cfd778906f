// The rest of the Rewired Input Manager's data (which map categories bind each action, what the custom controllers' elements
// drive), the Boot scene's persistent input objects (map categories, the EventSystem with its Rewired input module, the input
// mode with its glyphs and menu selection, the fake gamepad) and the touch and mouse screen controllers.
using System.Collections.Generic;
using System.Reflection;
using Dandara.Input;
using Rewired;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Category = RewiredConsts.Category;
using A = RewiredConsts.Action;

namespace Host
{
    public static partial class GameScenes
    {
        // The map categories whose maps bind an action, as the game's code enables them: UI navigation lives in Default
        // (always on, so menus over gameplay navigate), dialogue advance in Dialogue (the save warning and cutscenes enable it),
        // Unpause in MenuPause and CloseMap in MenuMap (GameManager.Pause), the title menu's shortcuts in MenuMain.
        private static readonly Dictionary<int, int[]> ActionMapCategories = new Dictionary<int, int[]>
        {
            { A.UIHorizontal, new[] { Category.Default } }, { A.UIVertical, new[] { Category.Default } },
            { A.UISubmit, new[] { Category.Default } }, { A.UICancel, new[] { Category.Default } },
            { A.UIZoom, new[] { Category.Default } }, { A.UIDelete, new[] { Category.Default } },
            { A.Unpause, new[] { Category.MenuPause } }, { A.CloseMap, new[] { Category.MenuMap } },
            { A.NextDialogue, new[] { Category.Dialogue } }, { A.SkipDialogue, new[] { Category.Dialogue } },
            { A.ToggleOptions, new[] { Category.MenuMain } }, { A.ToggleCredits, new[] { Category.MenuMain } },
            { A.ToggleRemoveMode, new[] { Category.MenuMain } },
            { A.Start, new[] { Category.MenuNavigation, Category.MenuCamp } },
            { A.Exit, new[] { Category.MenuNavigation, Category.MenuCamp } },
            { A.Back, new[] { Category.MenuNavigation, Category.MenuCamp } },
            { A.CheatUp, new[] { Category.Cheat } }, { A.CheatDown, new[] { Category.Cheat } },
            { A.CheatLeft, new[] { Category.Cheat } }, { A.CheatRight, new[] { Category.Cheat } },
        };

        // The categories RewiredCategoryAndLayoutManager keeps on in every state: Default (UI), Gameplay and Cheat (nothing else
        // enables them; the cheat buttons do nothing until typed in CheatModeManager's order).
        public static readonly int[] AlwaysEnabledCategories = { Category.Default, Category.Gameplay, Category.Cheat };

        private static string MapCategoryOf(string actionField)
        {
            int id = (int)typeof(A).GetField(actionField).GetValue(null);
            int[] cats = ActionMapCategories.TryGetValue(id, out int[] c) ? c : new[] { Category.Gameplay };
            return string.Join(",", System.Array.ConvertAll(cats, x => x.ToString()));
        }

        /// <summary>The custom controllers of the game's Rewired data (player 0) and the actions their elements drive.</summary>
        public static void DefineCustomControllers()
        {
            // Touch and mouse screens (LeftRightScreenInputController): the left area's drag aims the jump and its release
            // jumps; the right area's drag aims the shot and its tap shoots; a tap on the left advances dialogue.
            foreach (string tag in new[] { RewiredConsts.CustomController.TouchScreen.name, RewiredConsts.CustomController.MouseScreen.name })
            {
                CustomController c = ReInput.controllers.AddCustomController(tag, tag, 0);
                c.MapElement(0, A.JumpAimHorizontal);
                c.MapElement(1, A.JumpAimVertical);
                c.MapElement(2, A.ShootAimHorizontal);
                c.MapElement(3, A.ShootAimVertical);
                c.UnmapElement(4);
                c.MapElement(5, A.Jump);
                c.MapElement(6, A.NextDialogue);
                c.UnmapElement(7);
                c.UnmapElement(8);
                c.MapElement(9, A.Shoot);
                c.MapElement(10, A.ShootSecondary);
                c.MapElement(11, A.ShootSecondary);
            }

            // Point and click (PointAndClickController): the mouse's offset from the player aims the shot.
            CustomController pointer = ReInput.controllers.AddCustomController("PointAndClick", "PointAndClick", 0);
            pointer.MapElement(0, A.ShootAimHorizontal);
            pointer.MapElement(1, A.ShootAimVertical);

            // The fake gamepad (FakeController, pressed by on-screen buttons): buttons by index 0..13, then Back (id 20).
            var F = typeof(RewiredConsts.CustomController.Fake.Button);
            CustomController fake = ReInput.controllers.AddCustomController(RewiredConsts.CustomController.Fake.name, RewiredConsts.CustomController.Fake.name, 0);
            var ids = new List<int>();
            foreach (FieldInfo f in F.GetFields()) ids.Add((int)f.GetValue(null));
            fake.SetElementIds(new int[0], ids.ToArray());
            int B(string n) { return (int)F.GetField(n).GetValue(null); }
            fake.MapElement(B("Start"), A.Pause); fake.MapElement(B("Start"), A.Unpause); fake.MapElement(B("Start"), A.Start);
            fake.MapElement(B("Select"), A.OpenMap); fake.MapElement(B("Select"), A.CloseMap);
            fake.MapElement(B("A"), A.UISubmit); fake.MapElement(B("A"), A.Jump); fake.MapElement(B("A"), A.NextDialogue);
            fake.MapElement(B("B"), A.UICancel); fake.MapElement(B("B"), A.Back); fake.MapElement(B("B"), A.Unpause);
            fake.MapElement(B("X"), A.Shoot); fake.MapElement(B("X"), A.UIDelete);
            fake.MapElement(B("Y"), A.Interact); fake.MapElement(B("Y"), A.SkipDialogue);
            fake.MapElement(B("L1"), A.ChangeWeapon); fake.MapElement(B("R1"), A.ShootSecondary);
            fake.MapElement(B("L3"), A.HealthFlask); fake.MapElement(B("R3"), A.Shield);
            fake.MapElement(B("Up"), A.UIVertical); fake.MapElement(B("Down"), A.UIVertical, -1f);
            fake.MapElement(B("Left"), A.UIHorizontal, -1f); fake.MapElement(B("Right"), A.UIHorizontal);
            fake.MapElement(B("Back"), A.Back); fake.MapElement(B("Back"), A.UICancel);
        }

        /// <summary>The --input file is what a player does on a gamepad: an XInput pad connected to player 0 sends it.</summary>
        public static void LoadInputFromGamepad(string path)
        {
            ReInput.LoadInputFile(path, ReInput.controllers.AddJoystick("XInput Gamepad 1", 0));
        }

        /// <summary>Boot: the persistent input objects: the map categories manager, with the EventSystem and its Rewired input
        /// module beside it (they outlive the boot scene with it), the input mode manager (gamepad, touch or mouse; the glyphs
        /// of the active controller) with the touch and mouse screen controllers it switches between, the selection manager
        /// that selects menus' default objects, and the fake gamepad that on-screen buttons press.</summary>
        public static void BuildInputSystem()
        {
            GameObject rewired = Build.Object("RewiredInputManager");
            var layouts = rewired.AddComponent<RewiredCategoryAndLayoutManager>();
            layouts.alwaysEnabledCategories = (int[])AlwaysEnabledCategories.Clone();
            rewired.AddComponent<EventSystem>();
            rewired.AddComponent<RewiredStandaloneInputModule>();

            GameObject modeGo = Build.Object("InputModeManager");
            modeGo.SetActive(false);
            var mode = modeGo.AddComponent<InputModeManager>();
            mode.uiArtMaps = new InputModeManager.ControllerUIMap { UIEntries = Glyphs() };
            mode.touchScreenController = ScreenController(modeGo.transform, "TouchScreenController", RewiredConsts.CustomController.TouchScreen.name, false);
            mode.mouseScreenController = ScreenController(modeGo.transform, "MouseScreenController", RewiredConsts.CustomController.MouseScreen.name, true);
            modeGo.SetActive(true);

            Build.Object("SelectionManager").AddComponent<SelectionManager>();

            Build.Object("FakeController").AddComponent<FakeController>();
        }

        // The glyphs of the Rewired actions: one per action and controller brand (blank placeholder sprites named after both).
        private static InputModeManager.ControllerUIMap.ActionIDArtPair[] Glyphs()
        {
            var list = new List<InputModeManager.ControllerUIMap.ActionIDArtPair>();
            foreach (FieldInfo f in typeof(A).GetFields())
                list.Add(new InputModeManager.ControllerUIMap.ActionIDArtPair
                {
                    actionID = (int)f.GetValue(null),
                    xboxArt = Build.Sprite("Xbox_" + f.Name),
                    switchArt = Build.Sprite("Switch_" + f.Name),
                    ps4Art = Build.Sprite("PS4_" + f.Name),
                    mfiArt = Build.Sprite("MFi_" + f.Name),
                    mouseAndKeyboardArt = Build.Sprite("MouseAndKeyboard_" + f.Name)
                });
            return list.ToArray();
        }

        // A touch or mouse screen controller, built inactive (InputModeManager turns the one of its input mode on): a screen-space
        // canvas (1920x1080 px, 56.7 px per cm: its units are centimetres, as its Canvas Scaler's Constant Physical Size) split
        // into a left and a right input area that write the tagged custom controller.
        public static GameObject ScreenController(Transform parent, string name, string tag, bool mouse)
        {
            const float pxPerCm = 56.7f;
            GameObject go = Build.Object(name, parent, typeof(RectTransform));
            go.SetActive(false);
            var rt = (RectTransform)go.transform;
            rt.sizeDelta = new Vector2(Screen.width / pxPerCm, Screen.height / pxPerCm);
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            rt.localScale = new Vector3(pxPerCm, pxPerCm, 1f);
            go.AddComponent<Canvas>().scaleFactor = pxPerCm;
            var controller = go.AddComponent<LeftRightScreenInputController>();
            controller.customControllerTag = tag;
            controller.leftArea = InputArea(go.transform, name + "Left", -1);
            controller.rightArea = InputArea(go.transform, name + "Right", 1);
            if (mouse)
            {
                var pointer = go.AddComponent<PointAndClickController>();
                pointer.customControllerTag = "PointAndClick";
            }
            return go;
        }

        private static ScreenInputArea InputArea(Transform canvas, string name, int side)
        {
            Vector2 size = ((RectTransform)canvas).sizeDelta;
            GameObject go = Build.Object(name, canvas, typeof(RectTransform));
            var rt = (RectTransform)go.transform;
            rt.sizeDelta = new Vector2(size.x / 2f, size.y);
            rt.localPosition = new Vector3(side * size.x / 4f, 0f, 0f);
            go.AddComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            // No areaID: the controller holds its areas itself, and ScreenInputArea's static registry stays empty.
            return go.AddComponent<ScreenInputArea>();
        }
    }
}
