/*
 * Holds the integer ids used with Rewired for players, map categories, controller layouts, actions
 * and custom controller elements, grouped into nested static classes so callers write names such
 * as Action.Jump instead of raw numbers. Every member is a const, so C# copies each value into the
 * calling code when it compiles; changing a number only takes effect in code that is rebuilt.
 * Within a group the values are neither contiguous nor in declaration order, so no code should
 * derive one id from another by arithmetic, and two names in one group should share a number only
 * when they mean the same entry.
 */
using Rewired.Dev;

namespace RewiredConsts {
    /// <summary>
    /// Player ids, each tagged with a friendly name through the attribute. System sits far above
    /// Player0, so players added with small consecutive ids will not reach it.
    /// </summary>
    public static class Player {
        [PlayerIdFieldInfo(friendlyName = "System")] public const int System = 9999999;
        [PlayerIdFieldInfo(friendlyName = "Player0")] public const int Player0 = 0;
    }

    /// <summary>
    /// Map category ids. Declaration order does not follow value order, for example MenuMain is 8
    /// while MenuMap is 2, and 4, 7 and 10 are not used here, so a new category cannot take the
    /// last line's value plus one without checking the numbers in use.
    /// </summary>
    public static class Category {
        public const int Default = 0;
        public const int MenuNavigation = 1;
        public const int MenuMain = 8;
        public const int MenuCamp = 6;
        public const int MenuPause = 5;
        public const int MenuMap = 2;
        public const int Gameplay = 3;
        public const int Dialogue = 9;
        public const int Cheat = 11;
    }

    /// <summary>
    /// Layouts are kept per controller type, which is why Default is 0 in each of the four nested
    /// classes without clashing. Joystick.Switched and CustomController.PointAndClick are the only
    /// non-default layouts.
    /// </summary>
    public static class Layout {
        public static class Joystick {
            public const int Default = 0;
            public const int Switched = 6;
        }
        public static class Keyboard {
            public const int Default = 0;
        }
        public static class Mouse {
            public const int Default = 0;
        }
        public static class CustomController {
            public const int Default = 0;
            public const int PointAndClick = 2;
        }
    }

    /// <summary>
    /// Action ids, with each attribute carrying a category name and a friendly name. The ids
    /// interleave across categories: UI uses 0, 3, 4, 5, 9 and 15 while gameplay starts at 10, so
    /// sorting actions by id does not group them by category.
    /// </summary>
    public static class Action {
        // UI Actions
        [ActionIdFieldInfo(categoryName = "UI", friendlyName = "UIHorizontal")] public const int UIHorizontal = 0;
        [ActionIdFieldInfo(categoryName = "UI", friendlyName = "UIVertical")] public const int UIVertical = 3;
        [ActionIdFieldInfo(categoryName = "UI", friendlyName = "UISubmit")] public const int UISubmit = 4;
        [ActionIdFieldInfo(categoryName = "UI", friendlyName = "UICancel")] public const int UICancel = 5;
        [ActionIdFieldInfo(categoryName = "UI", friendlyName = "UIZoom")] public const int UIZoom = 9;
        [ActionIdFieldInfo(categoryName = "UI", friendlyName = "Delete")] public const int UIDelete = 15;

        // Gameplay Actions
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Pause")] public const int Pause = 10;
        /// <summary>
        /// Unpause is a separate action from Pause, with its own id 14 rather than reusing 10.
        /// </summary>
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Unpause")] public const int Unpause = 14;
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "OpenMap")] public const int OpenMap = 11;
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Action0")] public const int CloseMap = 13;
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Interact")] public const int Interact = 29;
        /// <summary>
        /// The shoot aim pair runs horizontal 19 then vertical 20.
        /// </summary>
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "ShootAimHorizontal")] public const int ShootAimHorizontal = 19;
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "ShootAimVertical")] public const int ShootAimVertical = 20;
        /// <summary>
        /// The jump aim pair is reversed relative to shoot aim: horizontal is 22 and vertical 21,
        /// so the vertical id cannot be found by adding one to the horizontal id.
        /// </summary>
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "JumpAimHorizontal")] public const int JumpAimHorizontal = 22;
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "JumpAimVertical")] public const int JumpAimVertical = 21;
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Jump")] public const int Jump = 23;
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Shoot")] public const int Shoot = 24;
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Health Flask")] public const int HealthFlask = 26;
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Mana Flask")] public const int ManaFlask = 27;
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Shoot Secondary Weapon")] public const int ShootSecondary = 28;
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Shield")] public const int Shield = 30;
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "ChangeWeapon")] public const int ChangeWeapon = 31;
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "NextDialogue")] public const int NextDialogue = 37;
        [ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "SkipDialogue")] public const int SkipDialogue = 38;

        // Menu Navigation Actions
        [ActionIdFieldInfo(categoryName = "Menu Navigation", friendlyName = "ToggleOptions")] public const int ToggleOptions = 17;
        [ActionIdFieldInfo(categoryName = "Menu Navigation", friendlyName = "Credits")] public const int ToggleCredits = 18;
        /// <summary>
        /// This is an action id, 33, and is unrelated to Button.Start in CustomController.Fake,
        /// which is an element index of 0.
        /// </summary>
        [ActionIdFieldInfo(categoryName = "Menu Navigation", friendlyName = "Start")] public const int Start = 33;
        [ActionIdFieldInfo(categoryName = "Menu Navigation", friendlyName = "ToggleRemoveMode")] public const int ToggleRemoveMode = 34;
        [ActionIdFieldInfo(categoryName = "Menu Navigation", friendlyName = "Exit")] public const int Exit = 35;
        [ActionIdFieldInfo(categoryName = "Menu Navigation", friendlyName = "Back")] public const int Back = 36;

        // Cheat Actions
        [ActionIdFieldInfo(categoryName = "Cheat Controlls", friendlyName = "Cheat Up")] public const int CheatUp = 39;
        [ActionIdFieldInfo(categoryName = "Cheat Controlls", friendlyName = "Cheat Down")] public const int CheatDown = 40;
        [ActionIdFieldInfo(categoryName = "Cheat Controlls", friendlyName = "CheatLeft")] public const int CheatLeft = 41;
        [ActionIdFieldInfo(categoryName = "Cheat Controlls", friendlyName = "CheatRight")] public const int CheatRight = 42;
    }

    /// <summary>
    /// Each nested class describes one custom controller, pairing a sourceId and a name with the
    /// indices of its elements. The sourceIds 3, 5, 6 and 7 are all distinct, while element indices
    /// restart inside every controller.
    /// </summary>
    public static class CustomController {

        /// <summary>
        /// Fake declares no axes, so its button indices start at 0 rather than after a block of
        /// axis indices.
        /// </summary>
        public static class Fake {
            public const int sourceId = 6;
            public const string name = "Fake";

            public static class Button {

                // Button indices
                public const int Start = 0;
                public const int Select = 1;
                public const int A = 2;
                public const int X = 3;
                public const int B = 4;
                public const int Y = 5;
                public const int L1 = 6;
                public const int R1 = 7;
                public const int L3 = 8;
                public const int R3 = 9;
                public const int Up = 10;
                public const int Down = 11;
                public const int Left = 12;
                public const int Right = 13;
                /// <summary>
                /// Back is 20, not 14: indices 14 to 19 are skipped, so a loop over 0 to 13 reaches
                /// every Fake button except this one.
                /// </summary>
                public const int Back = 20;
            }
        }

        /// <summary>
        /// MouseScreen numbers axes and buttons in one sequence: the four axes take 0 to 3 and the
        /// buttons continue from 4 to 11, so no index is shared between an axis and a button of
        /// this controller.
        /// </summary>
        public static class MouseScreen {
            public const int sourceId = 5;
            public const string name = "MouseScreen";

            public static class Axis {
                public const int Left_Axis_X = 0;
                public const int Left_Axis_Y = 1;
                public const int Right_Axis_X = 2;
                public const int Right_Axis_Y = 3;
            }

            /// <summary>
            /// Each button's variants sit at fixed offsets from its base index: Left_Button is 4,
            /// so its release is 4 + 1 = 5 and its tap 4 + 2 = 6; the right button repeats the
            /// pattern from 7, and the two combined taps follow at 10 and 11.
            /// </summary>
            public static class Button {
                public const int Left_Button = 4;
                public const int Left_Button_Release = 5;
                public const int Left_Button_Tap = 6;
                public const int Right_Button = 7;
                public const int Right_Button_Release = 8;
                public const int Right_Button_Tap = 9;
                public const int Left_Button_Combined_Tap = 10;
                public const int Right_Button_Combined_Tap = 11;
            }
        }

        /// <summary>
        /// Switch also shares one sequence between axes and buttons: the four stick axes take 0 to
        /// 3, buttons A through Right take 4 to 17, the stick buttons 18 and 19, and the stick
        /// directions 20 to 27.
        /// </summary>
        public static class Switch {
            public const int sourceId = 7;
            public const string name = "Switch";

            public static class Axis {
                public const int Left_Horizontal = 0;
                public const int Left_Vertical = 1;
                public const int Right_Horizontal = 2;
                public const int Right_Vertical = 3;
            }

            public static class Button {
                /// <summary>
                /// The face buttons run A, B, Y, X, so X is 7 and Y is 6, not the other way round.
                /// </summary>
                public const int A = 4;
                public const int B = 5;
                public const int Y = 6;
                public const int X = 7;
                public const int L = 8;
                public const int R = 9;
                public const int ZL = 10;
                public const int ZR = 11;
                public const int Plus = 12;
                public const int Minus = 13;
                public const int Up = 14;
                public const int Down = 15;
                public const int Left = 16;
                public const int Right = 17;
                public const int Left_Stick_Button = 18;
                public const int Right_Stick_Button = 19;
                /// <summary>
                /// Stick directions appear as buttons in Up, Right, Left, Down order for both
                /// sticks, so each right stick direction is its left stick counterpart plus 4, for
                /// example RStickLeft is 22 + 4 = 26.
                /// </summary>
                public const int LStickUp = 20;
                public const int LStickRight = 21;
                public const int LStickLeft = 22;
                public const int LStickDown = 23;
                public const int RStickUp = 24;
                public const int RStickRight = 25;
                public const int RStickLeft = 26;
                public const int RStickDown = 27;
            }
        }

        /// <summary>
        /// Every axis and button constant here has the same name and value as in MouseScreen,
        /// covering axes 0 to 3 and buttons 4 to 11; only sourceId, 3 instead of 5, and name
        /// differ.
        /// </summary>
        public static class TouchScreen {
            public const int sourceId = 3;
            public const string name = "TouchScreen";

            public static class Axis {
                public const int Left_Axis_X = 0;
                public const int Left_Axis_Y = 1;
                public const int Right_Axis_X = 2;
                public const int Right_Axis_Y = 3;
            }

            public static class Button {
                public const int Left_Button = 4;
                public const int Left_Button_Release = 5;
                public const int Left_Button_Tap = 6;
                public const int Right_Button = 7;
                public const int Right_Button_Release = 8;
                public const int Right_Button_Tap = 9;
                public const int Left_Button_Combined_Tap = 10;
                public const int Right_Button_Combined_Tap = 11;
            }
        }
    }
}
