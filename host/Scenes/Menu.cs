// Scene content for the main menu (scene 1): MainMenuManager with the save warning, the logos, the title image and its
// menus (title, files, options, language, credits) as Switchables, one GameSaveWidget per save slot, and the
// GameMenuTransitionManager whose animator carries the chosen slot into the game scene.
using Dandara.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>
        /// Assigned to the transition manager's gameScene in BuildMenuToGameTransition, so it must
        /// name the game scene the menu hands over to.
        /// </summary>
        public const string InitGame = "InitGame";
        /// <summary>
        /// BuildMenu makes one GameSaveWidget per entry, in this order. Each name also becomes the
        /// widget's saveSlotName and the prefix of its pressed sprite ("Slot1" gives
        /// "Slot1Pressed"). The first entry's load button is the one selected when the load menu
        /// turns on.
        /// </summary>
        public static readonly string[] SaveSlots = { "Slot1", "Slot2", "Slot3" };

        /// <summary>The menu canvas and its manager, the save slots and the transition to the game.</summary>
        public static MainMenuManager BuildMenu()
        {
            GameObject canvas = Build.Object("MenuCanvas", null, typeof(RectTransform));
            canvas.AddComponent<Canvas>();

            // The manager stays inactive until the very end of BuildMenu, so under Unity's rules
            // for inactive objects its Awake and OnEnable run only after every field, menu and
            // slot below is assigned.
            GameObject go = Build.Object("MainMenuManager");
            go.SetActive(false);
            var menu = go.AddComponent<MainMenuManager>();

            // The warning starts invisible (alpha 0) and inactive, and its next-button feedback is
            // inactive too, so none of them shows until the manager turns them on.
            GameObject warning = Build.Object("SaveWarning", canvas.transform, typeof(RectTransform));
            menu.saveWarning = warning.AddComponent<CanvasGroup>();
            menu.saveWarning.alpha = 0f;
            Build.Object("WarningText", warning.transform, typeof(RectTransform)).AddComponent<Text>().text = "This game saves automatically.";
            GameObject next = Build.Object("NextButtonFeedback", warning.transform, typeof(RectTransform));
            next.AddComponent<Image>();
            menu.nextButtonFeedback = next.AddComponent<Switchable>();
            next.SetActive(false);
            warning.SetActive(false);

            // A single logo; HiddenImage leaves its object inactive, so it shows only once the
            // manager activates it.
            menu.logos = new[]
            {
                new MainMenuManager.LogoSetup { image = HiddenImage("StudioLogo", canvas.transform), inSound = UISoundID.Button },
            };
            menu.logoInTime = 0.5f;
            menu.logoOutTime = 0.5f;
            menu.titleImage = HiddenImage("Title", canvas.transform);
            menu.particlesObject = Build.Object("TitleParticles", canvas.transform);
            menu.particlesObject.AddComponent<ParticleSystem>();
            menu.particlesObject.SetActive(false);
            menu.usernameText = Build.Object("Username", canvas.transform, typeof(RectTransform)).AddComponent<Text>();

            // The menus are created before any button, because the ChangeMenu calls below capture
            // these Switchables as arguments. The language panel is discarded here because
            // BuildLanguageList reaches it through languageMenu.activatedWhenOn[0].
            menu.titleMenu = MenuSwitchable("TitleMenu", canvas.transform, out GameObject title);
            menu.loadMenu = MenuSwitchable("LoadMenu", canvas.transform, out GameObject load);
            menu.optionsMenu = MenuSwitchable("OptionsMenu", canvas.transform, out GameObject options);
            menu.languageMenu = MenuSwitchable("LanguageMenu", canvas.transform, out _);
            menu.creditsMenu = MenuSwitchable("CreditsMenu", canvas.transform, out GameObject credits);

            // MenuRow places each button by its index among the panel's children, so the title
            // column runs Play 0, Options -60, Credits -120, Exit -180.
            Button play = MenuButton("Play", title.transform, "Menu.Continue");
            play.onClick.AddPersistentCall(menu, "ChangeMenu", menu.loadMenu);
            MenuButton("Options", title.transform, "Menu.Options").onClick.AddPersistentCall(menu, "ChangeMenu", menu.optionsMenu);
            MenuButton("Credits", title.transform, "Menu.Credits").onClick.AddPersistentCall(menu, "ChangeMenu", menu.creditsMenu);
            Button exit = MenuButton("Exit", title.transform, "Menu.Exit");
            exit.onClick.AddPersistentCall(exit.gameObject.AddComponent<ExitGame>(), "Exit");
            // Turning the title menu on selects Play, so keyboard or gamepad focus starts on the
            // first row.
            menu.titleMenu.eventOn.AddPersistentCall(play, "Select");

            Button language = MenuButton("Language", options.transform, "Menu.Language");
            language.onClick.AddPersistentCall(menu, "ChangeMenu", menu.languageMenu);
            // The VolumeController is a component on the panel itself, not a child object, so it
            // does not shift the rows. Language, Music, Effects and Back land at 0, -60, -120 and
            // -180.
            var volume = options.AddComponent<VolumeController>();
            volume.musicSlider = MenuSlider("Music", options.transform, volume, "SetMusicVolume");
            volume.sfxSlider = MenuSlider("Effects", options.transform, volume, "SetSFXVolume");
            Button optionsBack = MenuButton("Back", options.transform, "Menu.Back");
            optionsBack.onClick.AddPersistentCall(menu, "ButtonBack");
            // The sliders count as rows of the group just like the buttons, so cancel goes back
            // from any of them.
            BackOnCancel(menu, options, language, volume.musicSlider, volume.sfxSlider, optionsBack);
            menu.optionsMenu.eventOn.AddPersistentCall(language, "Select");
            Button creditsBack = MenuButton("Back", credits.transform, "Menu.Back");
            // This Back button gets SelectableGroupCancelButton on top of the SelectableGroupItem
            // that BackOnCancel adds on the next line.
            creditsBack.gameObject.AddComponent<SelectableGroupCancelButton>();
            BackOnCancel(menu, credits, creditsBack);
            menu.creditsMenu.eventOn.AddPersistentCall(creditsBack, "Select");

            GameSaveWidget first = null;
            // The load panel's group is made with no rows. Each slot's load button gets its
            // SelectableGroupItem inside the loop instead.
            BackOnCancel(menu, load);
            foreach (string slot in SaveSlots)
            {
                GameSaveWidget widget = SaveSlot(slot, load.transform);
                widget.loadButton.gameObject.AddComponent<SelectableGroupItem>();
                // first keeps the widget of SaveSlots[0]. SaveSlots must not be empty, because
                // first is dereferenced after the loop.
                if (first == null) first = widget;
            }
            menu.loadMenu.eventOn.AddPersistentCall(first.loadButton, "Select");

            BuildMenuToGameTransition();
            // Activating last runs the manager's Awake and OnEnable once the transition manager
            // also exists.
            go.SetActive(true);
            return menu;
        }

        private static Image HiddenImage(string name, Transform parent)
        {
            GameObject go = Build.Object(name, parent, typeof(RectTransform));
            var image = go.AddComponent<Image>();
            // The sprite is looked up under the object's own name, and the object is left inactive
            // for its owner to show.
            image.sprite = Build.Sprite(name);
            go.SetActive(false);
            return image;
        }

        /// <summary>A menu as the manager switches it: a Switchable that shows its panel while on.</summary>
        private static Switchable MenuSwitchable(string name, Transform parent, out GameObject panel)
        {
            GameObject go = Build.Object(name, parent, typeof(RectTransform));
            go.SetActive(false);
            panel = Build.Object(name + "Panel", go.transform, typeof(RectTransform));
            var switchable = go.AddComponent<Switchable>();
            // activatedWhenOn holds only the panel. BuildLanguageList relies on this by taking the
            // language panel as element 0.
            switchable.autoGetFromChidren = false;
            switchable.activatedWhenOn = new[] { panel };
            return switchable;
        }

        /// <summary>A menu panel that hears cancel: a vertical SelectableGroup of its rows, whose cancel goes back (ButtonBack).</summary>
        private static void BackOnCancel(MainMenuManager menu, GameObject panel, params Selectable[] rows)
        {
            var group = panel.AddComponent<SelectableGroup>();
            group.mode = SelectableGroup.GroupMode.Vertical;
            // Any panel given here, even with no rows (as the load menu is), sends cancel to
            // ButtonBack.
            group.OnCancelEvent.AddPersistentCall(menu, "ButtonBack");
            foreach (Selectable row in rows) row.gameObject.AddComponent<SelectableGroupItem>();
        }

        /// <summary>The next row of a menu column, 60 below the one before, where a gamepad's navigation finds it.</summary>
        private static GameObject MenuRow(string name, Transform parent)
        {
            GameObject go = Build.Object(name, parent, typeof(RectTransform));
            // The new object is already the parent's last child, so childCount - 1 is its index.
            // For example, the third child gets childCount 3 and y = -120. Any earlier non-row
            // child shifts the column: in the language panel the LanguageScroll comes first, so Up
            // sits at -60.
            go.transform.localPosition = new Vector3(0f, -60f * (parent.childCount - 1), 0f);
            return go;
        }

        private static Button MenuButton(string name, Transform parent, string translationID)
        {
            GameObject go = MenuRow(name + "Button", parent);
            var image = go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            button.targetGraphic = image;
            // Unlike LanguageButton, this label gets no LanguageDependantTextProperties, and it is
            // created after the Button, so targetGraphic is the background image, not the text.
            Text text = Build.Object("Text", go.transform, typeof(RectTransform)).AddComponent<Text>();
            text.text = Translate.Get(translationID, name);
            return button;
        }

        /// <summary>A volume slider (0 to 1) placed as MenuButton places the buttons, so that a gamepad reaches it and moves it.</summary>
        private static Slider MenuSlider(string name, Transform parent, VolumeController volume, string method)
        {
            GameObject go = MenuRow(name + "Slider", parent);
            var slider = go.AddComponent<Slider>();
            slider.targetGraphic = go.AddComponent<Image>();
            // The slider calls the VolumeController method named by method on every value change,
            // so the string must match a method on VolumeController.
            slider.onValueChanged.AddPersistentCall(volume, method);
            return slider;
        }

        /// <summary>A save slot: its load button and info texts, the click feedback, the delete prompt (whose confirm button
        /// removes the file) and the marks shown for an empty or a used file.</summary>
        public static GameSaveWidget SaveSlot(string slot, Transform parent)
        {
            // The index is read before the slot is created, so slots sit 150 apart: the first at
            // 0, the second at -150, the third at -300.
            int index = parent.childCount;
            GameObject go = Build.Object(slot, parent, typeof(RectTransform));
            go.transform.localPosition = new Vector3(0f, -150f * index, 0f);
            go.SetActive(false);
            var widget = go.AddComponent<GameSaveWidget>();
            widget.saveSlotName = slot;
            // The load button is the slot's first child, so MenuRow puts it at y 0 within the
            // slot.
            widget.loadButton = MenuButton("Load", go.transform, "Menu.NewGame");
            widget.loadButton.spriteState = new SpriteState { pressedSprite = Build.Sprite(slot + "Pressed") };
            widget.roomInfoText = Build.Object("RoomInfo", go.transform, typeof(RectTransform)).AddComponent<Text>();
            // The new-game label and the room info share one Text, so whichever the widget writes
            // last is what shows.
            widget.newGameText = widget.roomInfoText;
            widget.newGameTranslationID = "Menu.NewGame";
            widget.sfxWhenPreDelete = UISoundID.TrashIcon;
            widget.sfxWhenCancelDelete = UISoundID.Return;

            GameObject click = Build.Object("ClickFeedback", go.transform);
            click.SetActive(false);
            // The VFX is added to an inactive object and its duration is set by field name before
            // anything activates it, then the same component is fetched back for the widget.
            Build.Set(click.AddComponent<VFX>(), "duration", 0.5f);
            widget.clickedOnButtonAnimator = click.GetComponent<VFX>();

            GameObject preRemoval = Build.Object("PreRemoval", go.transform, typeof(RectTransform));
            widget.preRemovalFeedback = preRemoval.AddComponent<Switchable>();
            widget.preRemovalFeedback.autoGetFromChidren = false;
            GameObject trash = HiddenImage("TrashIcon", preRemoval.transform).gameObject;
            // Only the trash icon is switched by the pre-removal feedback, and HiddenImage leaves
            // it inactive until then.
            widget.preRemovalFeedback.activatedWhenOn = new[] { trash };

            GameObject removal = Build.Object("RemovePrompt", go.transform, typeof(RectTransform));
            widget.whenRemoveSwitchable = removal.AddComponent<Switchable>();
            widget.whenRemoveSwitchable.autoGetFromChidren = false;
            GameObject prompt = Build.Object("Prompt", removal.transform, typeof(RectTransform));
            Button confirm = MenuButton("ConfirmRemove", prompt.transform, "Menu.Delete");
            // These three persistent calls run in the order added. The file is removed, then the
            // prompt is closed, then focus returns to the slot's load button.
            confirm.onClick.AddPersistentCall(widget, "Remove");
            confirm.onClick.AddPersistentCall(widget, "SetPromptToRemove", false);
            confirm.onClick.AddPersistentCall(widget.loadButton, "Select");
            widget.whenRemoveSwitchable.activatedWhenOn = new[] { prompt };
            // Showing the prompt selects its confirm button, so a gamepad lands on the delete
            // action.
            widget.whenRemoveSwitchable.eventOn.AddPersistentCall(confirm, "Select");

            // One mark is shown for an empty file and the other for a used one, and both start
            // hidden.
            widget.activateWhenNoFile = HiddenImage("NewFileMark", go.transform).gameObject;
            widget.deactivateWhenNoFile = HiddenImage("UsedFileMark", go.transform).gameObject;
            go.SetActive(true);
            return widget;
        }

        /// <summary>The persistent GameMenuTransitionManager: its animator's "On" state (entered when the slot is chosen) tells it
        /// to load the game scene; the game scene turns it off again once its first room shows (GameReadyToBegin), and its
        /// "Offing" state (event 5) tells it to hide the animator with the chosen slot.</summary>
        public static GameMenuTransitionManager BuildMenuToGameTransition()
        {
            GameObject go = Build.Object("GameMenuTransitionManager", null, typeof(RectTransform));
            go.SetActive(false);
            // The manager has its own Canvas and no parent, so it stands apart from MenuCanvas.
            go.AddComponent<Canvas>();
            var manager = go.AddComponent<GameMenuTransitionManager>();
            manager.gameScene = InitGame;

            GameObject animated = Build.Object("MainMenuToGame", go.transform, typeof(RectTransform));
            animated.AddComponent<CanvasGroup>();
            var animator = animated.AddComponent<Animator>();
            animator.DeclareParameter("On", AnimatorControllerParameterType.Bool);
            animator.DeclareState("Off");
            // The eventID 1 here must equal the _onBehaviourID set below, or the manager will not
            // recognize the "On" state's event.
            animator.DeclareState("On", 1f).AddBehaviour<CallEventOutside>().eventID = 1;
            // Offing is entered when the "On" bool goes false, runs 0.5, then moves to Off. Off is
            // also the default state, set below.
            Animator.State offing = animator.DeclareState("Offing", 0.5f).EnterWhen("On", false);
            offing.next = "Off";
            offing.AddBehaviour<CallEventOutside>().eventID = 5;
            animator.SetDefaultState("Off");
            // The chosen slot is shown inside this container, under the animated object.
            GameObject container = Build.Object("SelectedSlot", animated.transform, typeof(RectTransform));
            animated.SetActive(false);

            // These private fields are set by their names as strings, so renaming them in
            // GameMenuTransitionManager breaks these lines without a compile error.
            Build.Set(manager, "_onBehaviourID", 1);
            Build.Set(manager, "_mainMenuToGame", animator);
            Build.Set(manager, "_selectedSlotContainer", container.transform);
            go.SetActive(true);
            return manager;
        }
    }
}
