/*
 * Drives the game's HUD components inside the engine test harness and checks what they show after
 * stepping simulated time. Many tests deactivate a GameObject while they assign its serialized
 * fields, so that Awake and OnEnable run only once those fields are set. Each test then advances
 * time with Frames or Seconds and asserts on text, colours, alphas, fill amounts and active flags.
 * The private helpers build UI objects, the game scene's HUD, inspector-style button wiring,
 * dialogue characters and floating-text lines. Every test ends by asserting that
 * PlayerLoop.exceptions is empty, so an exception thrown in any update fails the test even when
 * the visible checks pass.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Dandara.Tests
{
    /// <summary>
    /// Frames and Seconds, which step the simulated engine, are inherited from EngineTest, and each
    /// fact builds its own scene objects.
    /// </summary>
    public class HudTests : EngineTest
    {
        /// <summary>
        /// Creates a named GameObject carrying a RectTransform, which UI components such as Text,
        /// Image and Button sit on, optionally under parent, and returns the added T.
        /// </summary>
        private static T Ui<T>(string name, Transform parent = null) where T : Component
        {
            return Build.Object(name, parent, typeof(RectTransform)).AddComponent<T>();
        }

        /// <summary>The game scene's HUD, in a room with Dandara, whose hearts, money and weapon it shows.</summary>
        private static HUDManager Hud()
        {
            GameScenes.DefineInput();
            GameScenes.BuildArena();
            // Only BuildHud's result is returned; the two calls before it just prepare the input
            // and the room the HUD reports on.
            return GameScenes.BuildHud();
        }

        /// <summary>A button whose click runs a designer-wired method (a persistent call, as the inspector sets it).</summary>
        private static Button WiredButton(string name, Object target, string method)
        {
            var button = Ui<Button>(name);
            // The method is named as a string, so the tests below reach Hide, Show, ShowSmallText,
            // ShowBigText and Play through the same path a designer's button would.
            button.onClick.AddPersistentCall(target, method);
            return button;
        }

        // the score counts up to its value and the "+N" adder flashes in and fades out.
        [Fact]
        public void HudScoreCountsUpToItsValueAndTheAdderFades()
        {
            GameObject go = Build.Object("Score", null, typeof(RectTransform));
            // Deactivated before HUDScore and HUDScoreStarter are added, so neither wakes until
            // every field below is set.
            go.SetActive(false);
            var score = go.AddComponent<HUDScore>();
            score.score = Ui<Text>("Value", go.transform);
            score.adder = Ui<Text>("Adder", go.transform);
            score.colorTransparent = new Color(1f, 1f, 1f, 0f);
            score.timeShowingAdderOut = 1f;
            var starter = go.AddComponent<HUDScoreStarter>();
            // The starter goes from 20 to 120, so the adder text expected two frames in is +100
            // (120 − 20).
            starter.startScore = 20;
            starter.scoreToSet = 120;
            go.SetActive(true);

            Frames(2);
            Assert.Equal("+100", score.adder.text);
            Seconds(0.5f);
            // Half a second in, the count lies strictly between start and target, 21 to 119, and
            // the adder is still clearly visible.
            int halfway = int.Parse(score.score.text);
            Assert.InRange(halfway, 21, 119);
            Assert.True(score.adder.color.a > 0.3f);

            // Two seconds in all outlast the count-up plus the 1 s timeShowingAdderOut, so the
            // value has landed on 120 and the adder's alpha has reached colorTransparent's 0.
            Seconds(1.5f);
            Assert.Equal("120", score.score.text);
            Assert.Equal(0f, score.adder.color.a, 2);
            Assert.Empty(PlayerLoop.exceptions);
        }

        // the fill bar tweens to its rate with a highlight flash, grows its border with max ammo (one division per step)
        // and shows the cost marker only above the minimum cost.
        [Fact]
        public void HudFillBarFillsGrowsItsBorderWithDivisionsAndShowsTheCost()
        {
            GameObject go = Build.Object("AmmoBar", null, typeof(RectTransform));
            go.SetActive(false);
            var bar = go.AddComponent<HUDFillBar>();
            bar.fillImg = Ui<Image>("Fill", go.transform);
            bar.borderArea = (RectTransform)Build.Object("Border", go.transform, typeof(RectTransform)).transform;
            bar.divisionsContainer = (RectTransform)Build.Object("Divisions", go.transform, typeof(RectTransform)).transform;
            // The division template is a prefab, and the bar's copies of it become the children
            // counted under divisionsContainer.
            bar.divisionBarTemplate = PlayerLoop.CreatePrefab("Division").AddComponent<LayoutElement>();
            // With ammoPerDivision at 10, border units of 50 give 5 divisions and 30 give 3, as
            // checked below; the child count drops too, so surplus divisions do not stay in the
            // container.
            bar.ammoPerDivision = 10f;
            bar.costObject = (RectTransform)Build.Object("Cost", go.transform, typeof(RectTransform)).transform;
            go.SetActive(true);
            Frames(1);
            // Before any SetRate the fill is full.
            Assert.Equal(1f, bar.fillImg.fillAmount);

            // SetRate(0.25f) takes the fill from 1 down to 0.75 over about a second: at once the
            // fill turns white, at 0.5 s it is red and part way, and by 1.1 s it rests at 0.75.
            bar.SetRate(0.25f);
            Assert.Equal(Color.white, bar.fillImg.color);
            Seconds(0.5f);
            Assert.Equal(Color.red, bar.fillImg.color);
            Assert.InRange(bar.fillImg.fillAmount, 0.76f, 0.99f);
            Seconds(0.6f);
            Assert.Equal(0.75f, bar.fillImg.fillAmount, 3);

            bar.SetBorderUnits(50f);
            Frames(1);
            // The border height follows the units one to one: 50 units give a height of 50.
            Assert.Equal(50f, bar.borderArea.rect.height, 3);
            Assert.Equal(5, bar.divisionsContainer.childCount);
            bar.SetBorderUnits(30f);
            Frames(1);
            Assert.Equal(3, bar.divisionsContainer.childCount);

            // A cost of 5 shows the marker at a height of 5; a cost of 1 is not above the minimum,
            // so the marker is hidden.
            bar.SetCostShow(5f);
            Assert.True(bar.costObject.gameObject.activeSelf);
            Assert.Equal(5f, bar.costObject.rect.height, 3);
            bar.SetCostShow(1f);
            Assert.False(bar.costObject.gameObject.activeSelf);
            Assert.Empty(PlayerLoop.exceptions);
        }

        // a greyable button greys its image and its translated label and still answers clicks; a child hidden at its
        // Awake is left alone.
        [Fact]
        public void GreyableButtonGreysItsImageAndLabelAndStillClicks()
        {
            // The EventSystem is needed for EventSystem.current.Click to deliver the click below.
            Ui<EventSystem>("EventSystem");
            GameObject go = Build.Object("BuyButton", null, typeof(RectTransform));
            go.SetActive(false);
            var button = go.AddComponent<GreyableButton>();
            Sprite on = Build.Sprite("BuyOn"), off = Build.Sprite("BuyOff");
            // GreyableImage swaps the Image's sprite: the off sprite when greyed, the on sprite
            // otherwise.
            var image = Ui<Image>("Icon", go.transform).gameObject.AddComponent<GreyableImage>();
            image.imageOnEnabled = on;
            image.imageOnDisabled = off;
            var label = Ui<Text>("Label", go.transform).gameObject.AddComponent<GreyableText>();
            // The text properties hold translation ids; the label shows their translations, Buy
            // and Max level, together with each state's colour.
            label.whenNotGrayed = new GreyableText.TextProperties { translatedText = "Powerup.Buy", color = Color.white };
            label.whenGrayed = new GreyableText.TextProperties { translatedText = "Powerup.BuyMax", color = Color.grey };
            // This GreyableImage's object is inactive when the button wakes; nothing checks it
            // beyond the empty exception list at the end.
            Ui<Image>("Hidden", go.transform).gameObject.AddComponent<GreyableImage>().gameObject.SetActive(false);
            int clicks = 0;
            button.onClick.AddListener(() => clicks++);
            go.SetActive(true);
            Frames(1);
            Text text = label.GetComponent<Text>();
            Assert.Equal("Buy", text.text);
            Assert.Equal(Color.white, text.color);

            button.SetGrayed(true);
            Assert.Same(off, image.GetComponent<Image>().sprite);
            Assert.Equal((Color.grey, "Max level"), (text.color, text.text));
            // Greying is visual only: the click still reaches the listener, so clicks becomes 1.
            EventSystem.current.Click(go);
            Frames(1);
            Assert.Equal(1, clicks);

            // Ungreying restores the on sprite and the white colour.
            button.SetGrayed(false);
            Assert.Same(on, image.GetComponent<Image>().sprite);
            Assert.Equal(Color.white, text.color);
            Assert.Empty(PlayerLoop.exceptions);
        }

        // UnityEvents wired to HUDManagerProxy hide and show the HUD and show the banner texts, translated.
        [Fact]
        public void HudProxyHidesAndShowsTheHudAndShowsBanners()
        {
            Ui<EventSystem>("EventSystem");
            HUDManager hud = Hud();
            // HUDManagerProxy carries the two text ids, and its methods are reached only through
            // the wired buttons, as a UnityEvent would reach them.
            var proxy = Build.Object("HUDProxy").AddComponent<HUDManagerProxy>();
            proxy.smallTextID = "HUD.CampDiscovered";
            proxy.bigTextID = "HUD.SaltCollected";
            Button hide = WiredButton("Hide", proxy, "Hide"), show = WiredButton("Show", proxy, "Show");
            Button small = WiredButton("Small", proxy, "ShowSmallText"), big = WiredButton("Big", proxy, "ShowBigText");
            // HUD, SmallText and BigText are found by the object names the HUD build gives them.
            CanvasGroup group = GameObject.Find("HUD").GetComponent<CanvasGroup>();
            CanvasGroup smallBanner = GameObject.Find("SmallText").GetComponent<CanvasGroup>();
            CanvasGroup bigBanner = GameObject.Find("BigText").GetComponent<CanvasGroup>();
            Frames(1);
            Assert.Equal(1f, group.alpha);

            // Hide fades the HUD's CanvasGroup to alpha 0 within half a second and makes it
            // non-interactable; Show reverses both.
            EventSystem.current.Click(hide.gameObject);
            Seconds(0.5f);
            Assert.Equal(0f, group.alpha);
            Assert.False(group.interactable);
            EventSystem.current.Click(show.gameObject);
            Seconds(0.5f);
            Assert.Equal(1f, group.alpha);
            Assert.True(group.interactable);

            // The small banner shows the translated camp text at full alpha after 0.5 s while the
            // big banner stays hidden, and by 3 s in total it has faded back to 0.
            EventSystem.current.Click(small.gameObject);
            Seconds(0.5f);
            Assert.Equal("Camp discovered", GameObject.Find("SmallTextTitle").GetComponent<Text>().text);
            Assert.Equal(1f, smallBanner.alpha);
            Assert.Equal(0f, bigBanner.alpha);
            Seconds(2.5f);
            Assert.Equal(0f, smallBanner.alpha);

            // The big banner is given a full second before it is checked at full alpha, while the
            // small one stays at 0.
            EventSystem.current.Click(big.gameObject);
            Seconds(1f);
            Assert.Equal("Salt collected", GameObject.Find("BigTextTitle").GetComponent<Text>().text);
            Assert.Equal(1f, bigBanner.alpha);
            Assert.Equal(0f, smallBanner.alpha);
            Assert.Empty(PlayerLoop.exceptions);
        }

        // a Fade fades its image in on start and out on TurnOff; low-graphics objects follow the stored preference.
        [Fact]
        public void FadeFadesAndLowGraphicsObjectsFollowThePreference()
        {
            // A stored ParallaxDisabled of 1 counts as low graphics, so the parallax object ends
            // up inactive and the flat background active.
            PlayerPrefs.SetInt("ParallaxDisabled", 1);
            var prefs = Build.Object("PlayerPrefsManager");
            prefs.SetActive(false);
            prefs.AddComponent<PlayerPrefsManager>().icon = Ui<Image>("SaveIcon");
            // The manager is made active before either dependant is, so it is already awake when
            // they wake.
            prefs.SetActive(true);
            GameObject parallax = Build.Object("Parallax");
            parallax.SetActive(false);
            parallax.AddComponent<LowGraphicsDependant>().whatToDo = LowGraphicsDependant.WhatToDo.DeactivateOnLowGraphics;
            GameObject flatBackground = Build.Object("FlatBackground");
            flatBackground.SetActive(false);
            flatBackground.AddComponent<LowGraphicsDependant>().whatToDo = LowGraphicsDependant.WhatToDo.ActivateOnLowGraphics;

            GameObject go = Build.Object("Fade", null, typeof(RectTransform));
            go.SetActive(false);
            Image image = go.AddComponent<Image>();
            var fade = go.AddComponent<Fade>();
            // Fading in goes from outColor, transparent black, to inColor, opaque black, over the
            // 1 s defaultDuration.
            fade.outColor = new Color(0f, 0f, 0f, 0f);
            fade.inColor = Color.black;
            fade.fadeInOnStart = true;
            fade.defaultDuration = 1f;
            go.SetActive(true);
            parallax.SetActive(true);
            flatBackground.SetActive(true);
            // One frame after start the alpha is still below 0.1, at 0.5 s it lies between 0.1 and
            // 0.9, and after 1.1 s it is fully 1.
            Frames(1);
            Assert.True(image.color.a < 0.1f);
            Assert.False(parallax.activeSelf);
            Assert.True(flatBackground.activeSelf);

            Seconds(0.5f);
            Assert.InRange(image.color.a, 0.1f, 0.9f);
            Seconds(0.6f);
            Assert.Equal(1f, image.color.a);
            // TurnOff runs the fade the other way, back to alpha 0 within 1.1 s.
            fade.TurnOff();
            Seconds(1.1f);
            Assert.Equal(0f, image.color.a);

            // a fade that signals its children fades them along, even one set to do nothing at awake
            GameObject group = Build.Object("FadeGroup", null, typeof(RectTransform));
            group.SetActive(false);
            var groupFade = group.AddComponent<Fade>();
            groupFade.signalsToChildFades = true;
            // The group does nothing at awake, so FadeIn is called on it explicitly.
            groupFade.awakeMode = Fade.AwakingMode.DO_NOTHING;
            Image child = Build.Object("Child", group.transform, typeof(RectTransform)).AddComponent<Image>();
            // This child Fade keeps every field at its default, yet the parent's FadeIn brings its
            // image to white.
            child.gameObject.AddComponent<Fade>();
            group.SetActive(true);
            groupFade.FadeIn();
            Seconds(1.1f);
            Assert.Equal(Color.white, child.color);
            Assert.Empty(PlayerLoop.exceptions);
        }

        // a TextVFXSystem floats its texts, one per line after its delay, reusing free texts from its pool.
        [Fact]
        public void TextVfxSystemFloatsItsTextsAndReusesThem()
        {
            Ui<EventSystem>("EventSystem");
            GameObject prefab = PlayerLoop.CreatePrefab("FloatingText");
            // The prefab's TextVFX lasts 1 s and moves 2 units up over its life.
            var textVfx = prefab.AddComponent<TextVFX>();
            textVfx.text = Build.Object("Text", prefab.transform, typeof(RectTransform)).AddComponent<Text>();
            textVfx.duration = 1f;
            textVfx.movement = new Vector3(0f, 2f, 0f);

            var system = Build.Object("SaltTexts").AddComponent<TextVFXSystem>();
            // The system sits at y = 1 and each further line is placed one lineSize, one unit,
            // lower, so the second line starts near y = 0.
            system.transform.position = new Vector3(5f, 1f, 0f);
            system.where = system.transform;
            system.lineSize = new Vector3(0f, -1f, 0f);
            system.prefab = textVfx;
            // Two lines: the first at 0 s, the second 0.5 s later.
            system.textsAndTimes = new[] { Line("HUD.SaltCollected", 0f), Line("HUD.CampDiscovered", 0.5f) };
            Button play = WiredButton("Play", system, "Play");
            Frames(1);

            EventSystem.current.Click(play.gameObject);
            // Two frames after the click only the first line exists.
            Frames(2);
            TextVFX[] shown = Object.FindObjectsOfType<TextVFX>();
            Assert.Single(shown);
            Assert.Equal("Salt collected", shown[0].text.text);
            // At about 0.6 s the second line has appeared, still between 0 and 1.5, while the
            // first has risen above 2.5.
            Seconds(0.6f);
            shown = Object.FindObjectsOfType<TextVFX>();
            Assert.Equal(2, shown.Length);
            TextVFX second = shown.Single(t => t.text.text == "Camp discovered");
            Assert.InRange(second.transform.position.y, 0f, 1.5f);
            Assert.True(shown.Single(t => t != second).transform.position.y > 2.5f);

            Seconds(1.5f);
            // Both texts have finished and no longer count, as FindObjectsOfType returns only
            // active objects; they are inactive rather than destroyed, since the replay reuses
            // them.
            Assert.Empty(Object.FindObjectsOfType<TextVFX>());
            EventSystem.current.Click(play.gameObject);
            Seconds(0.6f);
            TextVFX[] again = Object.FindObjectsOfType<TextVFX>();
            Assert.Equal(2, again.Length);
            // Each text on the replay is one of the instances from the first run, so the pool
            // handed back the finished texts instead of making new ones.
            Assert.All(again, t => Assert.Contains(t, shown));
            Assert.Empty(PlayerLoop.exceptions);
        }

        // Rules the interactables and the powerup show rest on: icons by id, and HideImmediate clears HUD and banners at once.
        [Fact]
        public void HudGivesIconsByIdAndHidesEverythingImmediately()
        {
            HUDManager hud = Hud();
            Frames(1);
            // Interaction icons are looked up by InteractIconID: door and talk give the sprites
            // named InteractDoor and InteractTalk, and the persistent singleton instance answers
            // the same as the built HUD.
            Assert.Equal("InteractDoor", hud.GetInteractIcon(HUDManager.InteractIconID.Door).name);
            Assert.Equal("InteractTalk", PersistentSingleton<HUDManager>.instance.GetInteractIcon(HUDManager.InteractIconID.Talk).name);

            // ShowBossText takes a title and a subtitle; after 1 s the subtitle is in place and
            // the boss banner is at full alpha.
            hud.ShowBossText("General", "Leader of the army");
            Seconds(1f);
            Assert.Equal("Leader of the army", GameObject.Find("BossTextSubtitle").GetComponent<Text>().text);
            Assert.Equal(1f, GameObject.Find("BossText").GetComponent<CanvasGroup>().alpha);
            // HideImmediate zeroes both alphas in the same call with no time stepped, and a second
            // later the boss banner is still at 0, so no running fade brings it back.
            hud.HideImmediate();
            Assert.Equal(0f, GameObject.Find("HUD").GetComponent<CanvasGroup>().alpha);
            Assert.Equal(0f, GameObject.Find("BossText").GetComponent<CanvasGroup>().alpha);
            Seconds(1f);
            Assert.Equal(0f, GameObject.Find("BossText").GetComponent<CanvasGroup>().alpha);
            Assert.Empty(PlayerLoop.exceptions);
        }

        // Rules the dialogue lines rest on: one box per side, unknown sides fall back to the first box, the centre panel hides the others.
        [Fact]
        public void DialoguePanelsShowOneBoxPerSideAndTheCentreHidesTheOthers()
        {
            DialogueSystem.DialogueManager dialogues = GameScenes.BuildDialoguePanels();
            Frames(1);
            DialogueSystem.DialoguePanel bottom = dialogues.GetDialoguePanel(DialogueSystem.DialoguePanelID.Bottom);
            // SetName, SetText and AddLetter all address the left box of the bottom panel;
            // AddLetter appends, so Ol plus á reads Olá.
            bottom.SetName("Tarsila", DialogueSystem.DialogueSide.LeftSide);
            bottom.SetText("Ol", DialogueSystem.DialogueSide.LeftSide);
            bottom.AddLetter('\u00e1', DialogueSystem.DialogueSide.LeftSide);
            bottom.Appear(DialogueSystem.DialogueSide.LeftSide);
            Assert.True(GameObject.Find("BottomPanelLeft").activeSelf);
            Assert.Equal("Ol\u00e1", dialogues.bottom.leftBox.dialogueText.text);
            Assert.Equal("Tarsila", dialogues.bottom.leftBox.nameText.text);
            Assert.True(bottom.IsOn(DialogueSystem.DialogueSide.LeftSide));

            // Showing the right side hides the left box, leaving one box per side at a time.
            bottom.Appear(DialogueSystem.DialogueSide.RightSide);
            Assert.False(dialogues.bottom.leftBox.gameObject.activeSelf);
            Assert.True(dialogues.bottom.rightBox.gameObject.activeSelf);

            DialogueSystem.DialoguePanel centre = dialogues.GetDialoguePanel(DialogueSystem.DialoguePanelID.Center);
            // The centre panel's no-image box appears and the bottom panel's right box goes, and
            // HideAll then closes the centre too.
            centre.Appear(DialogueSystem.DialogueSide.LeftSide);
            Assert.True(dialogues.center.noImageBox.gameObject.activeSelf);
            Assert.False(dialogues.bottom.rightBox.gameObject.activeSelf);
            dialogues.HideAll();
            Assert.False(dialogues.center.noImageBox.gameObject.activeSelf);
            Assert.Empty(PlayerLoop.exceptions);
        }

        // What the glossary pages rest on: a CharacterInfoShow shows its character's translated name, description and icon,
        // on start for the character set in the inspector, and again when given another one.
        [Fact]
        public void CharacterInfoShowShowsTheCharactersNameInfoAndIcon()
        {
            DialogueSystem.DialogueCharacter dandara = Character("Dandara"), tarsila = Character("Tarsila");
            GameObject go = Build.Object("GlossaryPage", null, typeof(RectTransform));
            go.SetActive(false);
            var show = go.AddComponent<CharacterInfoShow>();
            show.character = dandara;
            show.characterName = Ui<Text>("Title", go.transform);
            show.characterInfo = Ui<Text>("Description", go.transform);
            show.icon = Ui<Image>("Icon", go.transform);
            // Activating after the fields are set makes the page show Dandara on start, with her
            // translated name, description and icon.
            go.SetActive(true);
            Frames(1);
            Assert.Equal("Dandara", show.characterName.text);
            Assert.Equal("The heroine of Salt, who jumps from surface to surface.", show.characterInfo.text);
            Assert.Same(dandara.normalIcon, show.icon.sprite);

            // SetCharacter updates name and icon at once, with no frame stepped.
            show.SetCharacter(tarsila);
            Assert.Equal("Tarsila", show.characterName.text);
            Assert.Same(tarsila.normalIcon, show.icon.sprite);
            Assert.Empty(PlayerLoop.exceptions);
        }

        /// <summary>
        /// Builds a DialogueCharacter asset whose ids follow Character.&lt;name&gt;.Name and
        /// Character.&lt;name&gt;.Info, with an icon sprite named &lt;name&gt;Icon.
        /// </summary>
        private static DialogueSystem.DialogueCharacter Character(string name)
        {
            var character = ScriptableObject.CreateInstance<DialogueSystem.DialogueCharacter>();
            character.characterNameID = "Character." + name + ".Name";
            character.characterInfoID = "Character." + name + ".Info";
            character.normalIcon = Build.Sprite(name + "Icon");
            return character;
        }

        private static TextVFXSystem.TextAndTime Line(string id, float time)
        {
            // The line is held as object so that Build.Set, given toPrint by name, changes this
            // same instance, which the cast then returns; if TextAndTime is a struct, a write to
            // an unboxed copy would be lost.
            object line = new TextVFXSystem.TextAndTime { time = time };
            Build.Set(line, "toPrint", id);
            return (TextVFXSystem.TextAndTime)line;
        }

        // the screen overlays fade from a colour to another (or from the current one), each style on its own overlay.
        [Fact]
        public void ScreenFxOverlaysFadeAndSetTheirColour()
        {
            // OverlayUnderHUD and OverlayOverHUD are found by name, and each ScreenOverlayStyle
            // drives its own image.
            ScreenFXManager fx = GameScenes.BuildScreenFX();
            Image under = GameObject.Find("OverlayUnderHUD").GetComponent<Image>();
            Image over = GameObject.Find("OverlayOverHUD").GetComponent<Image>();
            Frames(1);

            // From white to black over 1 s, linear, on the over-HUD overlay: at 0.5 s the red
            // channel is near 0.5, the under-HUD overlay stays at alpha 0, and by 1.1 s the colour
            // is black.
            fx.OverlayFade(1f, Color.white, Color.black, DG.Tweening.Ease.Linear, ScreenFXManager.ScreenOverlayStyle.OverHUD, false);
            Seconds(0.5f);
            Assert.InRange(over.color.r, 0.3f, 0.7f);
            Assert.Equal(0f, under.color.a);
            Seconds(0.6f);
            Assert.Equal(Color.black, over.color);

            // This overload takes no start colour, so it fades from the current black to
            // transparent red, while SetOverlayColor sets the under-HUD overlay straight to
            // half-alpha white; both are in place at 1.1 s.
            fx.OverlayFade(1f, new Color(1f, 0f, 0f, 0f), DG.Tweening.Ease.Linear, ScreenFXManager.ScreenOverlayStyle.OverHUD);
            fx.SetOverlayColor(new Color(1f, 1f, 1f, 0.5f), ScreenFXManager.ScreenOverlayStyle.UnderHUD);
            Seconds(1.1f);
            Assert.Equal(new Color(1f, 0f, 0f, 0f), over.color);
            Assert.Equal(0.5f, under.color.a);
            Assert.Equal(1.1f, fx.GlobalCameraParameters.cameraZoomMultiplier);
            Assert.Empty(PlayerLoop.exceptions);
        }
    }
}
