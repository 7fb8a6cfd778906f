/*
 * Exercises the dialogue, cutscene, glossary and swipe-menu components inside a host-driven engine
 * loop, checking their visible state after stepping frames or seconds. Each test first calls Room.
 * Room sets up input, an EventSystem, the arena with Dandara, a StoryManager, and the localized
 * texts the dialogue lines look up. Static builders below then assemble characters, lines,
 * controllers, glossary pages and scroll views in code. Objects are mostly created inactive and
 * configured before SetActive(true), so their start-up sees every field already set. Each test
 * ends by asserting that PlayerLoop recorded no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using DialogueSystem;
using Host;
using Rewired;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;
using static Xunit.Assert;
using A = RewiredConsts.Action;

namespace Dandara.Tests;

public class DialogueTests : EngineTest
{
    /// <summary>
    /// Dandara as built by the arena in Room; the tests check her lock state through it, so it
    /// stays null until Room has run.
    /// </summary>
    PlayerController _player;
    /// <summary>
    /// The StoryManager built in Room, which tests query for unlocked events and unlock events on
    /// directly.
    /// </summary>
    StoryManager _story;

    // A game scene room: input maps, EventSystem, the arena's managers and Dandara, the story, the texts.
    private void Room()
    {
        // Input is defined before anything reads it; Press later drives buttons for player 0
        // through ReInput.
        GameScenes.DefineInput();
        GameObject rewired = Build.Object("RewiredInputManager");
        // Array.Clone gives this manager its own copy of the categories rather than the static
        // GameScenes array itself.
        rewired.AddComponent<RewiredCategoryAndLayoutManager>().alwaysEnabledCategories = (int[])GameScenes.AlwaysEnabledCategories.Clone();
        // The EventSystem lives on the Rewired object; tests reach it later through
        // EventSystem.current for clicks and pointer events.
        rewired.AddComponent<EventSystem>();
        _player = GameScenes.BuildArena();
        _story = Build.Object("StoryManager").AddComponent<StoryManager>();
        // Character builds its name and info IDs as "Char." and "Info." plus its key, so
        // Character("Painter", ...) resolves to the first two entries here. The lines use the last
        // two directly.
        var texts = LanguageManager.Instance.LanguageDatabase;
        texts["Char.Painter"] = "Painter";
        texts["Info.Painter"] = "Paints the walls of the village.";
        texts["Painter.Hello"] = "Hi, Dandara.";
        texts["Painter.Bye"] = "Go!";
        // Two frames let the freshly built scene objects start up before a test adds its own.
        Frames(2);
    }

    static Vector2 V(float x, float y) => new Vector2(x, y);

    /// <summary>
    /// The object is turned off right after it is built, so components added afterwards are not
    /// enabled until the test calls SetActive(true).
    /// </summary>
    static GameObject Off(string name, Transform parent = null, params System.Type[] components)
    {
        GameObject go = Build.Object(name, parent, components);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// The action is held down for exactly one frame and released for one. A component polling for
    /// presses therefore sees one down edge per call, and two calls in a row count as two separate
    /// presses.
    /// </summary>
    static void Press(int action)
    {
        ReInput.SetButton(0, action, true);
        Frames(1);
        ReInput.SetButton(0, action, false);
        Frames(1);
    }

    /// <summary>
    /// The portrait and icon sprites are named key+"Portrait" and key+"Icon", which are the names
    /// the tests compare. The story event is the one the first test expects to be set once this
    /// character speaks.
    /// </summary>
    static DialogueCharacter Character(string key, StoryEvent storyEvent)
    {
        var c = ScriptableObject.CreateInstance<DialogueCharacter>();
        c.name = key;
        c.characterNameID = "Char." + key;
        c.characterInfoID = "Info." + key;
        c.storyEvent = storyEvent;
        c.sprites = new[] { Build.Sprite(key + "Portrait") };
        c.normalIcon = Build.Sprite(key + "Icon");
        c.talkSpeedNormal = 0.05f;
        return c;
    }

    /// <summary>
    /// Lines default to Dialogue mode at normal talk speed with a non-null onBegin. The unlock
    /// parameter defaults to the StoryEvent whose value is 0.
    /// </summary>
    static DialogueLine Line(string textID, DialoguePanelID panel, DialogueSide side, DialogueCharacter character, StoryEvent unlock = 0) =>
        new DialogueLine { textID = textID, panelID = panel, panelSide = side, character = character, unlockStoryEvent = unlock,
            mode = DialogueLineMode.Dialogue, talkSpeed = TalkSpeed.Normal, onBegin = new UnityEvent() };

    /// <summary>
    /// The dialogues keep the given order, and the first test relies on that order to see which one
    /// the controller picks.
    /// </summary>
    static DialogueController Talk(GameObject go, params Dialogue[] dialogues)
    {
        var c = go.AddComponent<DialogueController>();
        c.onBeginDialogue = new UnityEvent();
        c.onFinish = new UnityEvent();
        c.dialogues = dialogues.ToList();
        return c;
    }

    /// <summary>
    /// The required array lists story events a dialogue needs before it can be chosen; an empty
    /// array places no requirement.
    /// </summary>
    static Dialogue Say(StoryEvent[] required, params DialogueLine[] lines) => new Dialogue { requiredEvents = required, lines = lines.ToList() };

    // a controller plays its first dialogue whose story events happened, letter by letter in the line's panel and side with
    // the speaker's name and portrait, unlocks the line's and speaker's story events, locks Dandara meanwhile.
    [Fact]
    public void DialoguePlaysLettersInItsPanelWithSpeakerAndUnlocksStory()
    {
        Room();
        DialogueManager panels = GameScenes.BuildDialoguePanels();
        DialogueCharacter painter = Character("Painter", StoryEvent.Char_Painter);
        var go = Off("PainterTalk");
        // The first dialogue needs Boss_Kill_1, which has not happened, so the controller passes
        // over it and plays the second. That dialogue's opening line unlocks D_Painter. Its
        // closing line has no speaker and uses the center panel's no-image box.
        var controller = Talk(go, Say(new[] { StoryEvent.Boss_Kill_1 }, Line("Painter.Bye", DialoguePanelID.Top, DialogueSide.LeftSide, painter)),
            Say(new StoryEvent[0], Line("Painter.Hello", DialoguePanelID.Bottom, DialogueSide.RightSide, painter, StoryEvent.D_Painter),
                Line("Painter.Bye", DialoguePanelID.Center, DialogueSide.NoImage, null)));
        // Only the dialogue that plays locks Dandara, and the IsLocked checks follow that lock
        // through to the end.
        controller.dialogues[1].lockPlayerOnPlay = true;
        controller.playOnStart = true;
        go.SetActive(true);
        // After eight frames only "Hi", the first two letters, is shown, because letters appear
        // one at a time at the character's 0.05 normal talk speed.
        Frames(8);

        DialogueBox right = panels.bottom.rightBox;
        True(right.gameObject.activeSelf);
        False(panels.bottom.leftBox.gameObject.activeSelf);
        Equal("Painter", right.nameText.text);
        Equal("PainterPortrait", right.speakerImg.sprite.name);
        Equal("Hi", right.dialogueText.text);
        True(_player.IsLocked());
        // Both the line's own unlock event and the speaker's story event are already set while the
        // first line is still typing.
        True(_story.GetEvent(StoryEvent.D_Painter));
        True(_story.GetEvent(StoryEvent.Char_Painter));

        Press(A.NextDialogue); // the first press shows the whole line, the next one moves on
        Equal("Hi, Dandara.", right.dialogueText.text);
        True(right.skipArrow.activeSelf);
        Press(A.NextDialogue);
        // Two extra frames let the bottom box close and the center no-image box open for the next
        // line.
        Frames(2);
        False(right.gameObject.activeSelf);
        True(panels.center.noImageBox.gameObject.activeSelf);
        // One second gives the short speakerless line time to type out fully before its text is
        // compared.
        Seconds(1f);
        Equal("Go!", panels.center.noImageBox.dialogueText.text);
        True(controller.IsPlaying());

        // A press on the fully shown last line ends the dialogue, hides its box and releases
        // Dandara.
        Press(A.NextDialogue);
        Frames(2);
        False(controller.IsPlaying());
        False(panels.center.noImageBox.gameObject.activeSelf);
        False(_player.IsLocked());
        Empty(PlayerLoop.exceptions);
    }

    // a controller adding its children's dialogues plays the container lines in order; a hide-and-wait line goes on
    // (after its delay) only once continued.
    [Fact]
    public void ControllerPlaysDialogueFromChildContainersAndWaitsOnHideLines()
    {
        Room();
        DialogueManager panels = GameScenes.BuildDialoguePanels();
        var go = Off("Talk");
        var controller = Talk(go);
        // With AddChildren the controller collects dialogue from DialogueContainer children. The
        // container starts with no lines, and the DialogueLineContainer children below fill it.
        controller.onStart = DialogueGetRuntimeMode.AddChildren;
        var container = Build.Object("Dialogue", go.transform).AddComponent<DialogueContainer>();
        container.dialogue = Say(new StoryEvent[0]);
        var first = Line("Painter.Hello", DialoguePanelID.Top, DialogueSide.RightSide, null);
        first.talkSpeed = TalkSpeed.Instant;
        // The wait line has no text. In HideAndWaitForContinue mode with waitsForSkip false it
        // hides the box and then holds until TryContinue, so NextDialogue presses do not end it.
        var wait = Line(null, DialoguePanelID.Top, DialogueSide.RightSide, null);
        wait.mode = DialogueLineMode.HideAndWaitForContinue;
        wait.waitsForSkip = false;
        wait.nextLineDelay = 0.5f;
        var last = Line("Painter.Bye", DialoguePanelID.Top, DialogueSide.RightSide, null);
        last.talkSpeed = TalkSpeed.Instant;
        foreach (var line in new[] { first, wait, last })
            Build.Object("Line", container.transform).AddComponent<DialogueLineContainer>().line = line;
        go.SetActive(true);
        // One frame lets the controller start and gather its children before Play is called.
        Frames(1);
        controller.Play();
        Frames(2);
        Text text = panels.top.rightBox.dialogueText;
        Equal("Hi, Dandara.", text.text);
        // The order check shows each collected line was numbered by its position among the line
        // containers: 0, 1, 2.
        Equal(new[] { 0, 1, 2 }, container.dialogue.lines.Select(l => l.order));

        // The first press leaves the instant line and reaches the wait line, which hides the
        // top-right box.
        Press(A.NextDialogue);
        Frames(2);
        False(panels.top.rightBox.gameObject.activeSelf);
        // A second press while waiting is ignored and the box stays hidden.
        Press(A.NextDialogue);
        False(panels.top.rightBox.gameObject.activeSelf);
        // TryContinue starts the 0.5 s nextLineDelay. At 0.3 s the box is still hidden; at 0.6 s
        // the last line shows, already complete because it is instant.
        controller.TryContinue();
        Seconds(0.3f);
        False(panels.top.rightBox.gameObject.activeSelf);
        Seconds(0.3f);
        True(panels.top.rightBox.gameObject.activeSelf);
        Equal("Go!", text.text);
        Empty(PlayerLoop.exceptions);
    }

    // a general dialogue scene locks Dandara while on and turns its pages with NextDialogue.
    [Fact]
    public void GeneralDialogueSceneTurnsPagesWithNextDialogueAndLocksThePlayer()
    {
        Room();
        var page2 = Off("Page2", null, typeof(RectTransform));
        var go = Off("VNScene");
        var scene = go.AddComponent<GeneralDialogueController>();
        scene.OnNext = new UnityEvent();
        // OnNext gets a persistent SetActive(true) call on page2, so page2 turning on proves the
        // NextDialogue press reached OnNext.
        scene.OnNext.AddPersistentCall(page2, "SetActive", true);
        go.SetActive(true);
        Frames(1);
        // Enabling the scene locks Dandara, and disabling its object releases her, as the end of
        // the test checks.
        True(_player.IsLocked());
        Press(A.NextDialogue);
        True(page2.activeSelf);
        go.SetActive(false);
        False(_player.IsLocked());
        Empty(PlayerLoop.exceptions);
    }

    // a full-screen cutscene waits for its animation before NextDialogue plays the next part; SkipDialogue ends it.
    [Fact]
    public void FullScreenCutsceneAdvancesWhenReadyAndSkipEndsIt()
    {
        Room();
        var go = Off("Cutscene");
        var animator = go.AddComponent<Animator>();
        // Each state ends with a SetReadyForNext event at its one-second mark. The cutscene only
        // counts as ready to advance once that event has fired.
        animator.DeclareState("Part1", 1f).AddEvent(1f, "SetReadyForNext");
        animator.DeclareState("Next", 1f).AddEvent(1f, "SetReadyForNext");
        var cutscene = go.AddComponent<FullScreenCutscene>();
        cutscene.storyEvent = StoryEvent.Cutscene_FavelaHUB;
        cutscene.animatorToControl = animator;
        cutscene.isReadyFeedbacks = new Switchable[0];
        cutscene.onFinish = new UnityEvent();
        go.SetActive(true);
        Frames(2);
        True(_player.IsLocked());
        // This first press starts Part1, which is not yet ready to move on.
        Press(A.NextDialogue);
        True(animator.GetCurrentAnimatorStateInfo(0).IsName("Part1"));

        // By 1.1 s the Part1 event at 1 s has fired, so IsReady is true. The next press plays Next
        // and clears readiness again.
        Seconds(1.1f);
        True(cutscene.IsReady);
        Press(A.NextDialogue);
        True(animator.GetCurrentAnimatorStateInfo(0).IsName("Next"));
        False(cutscene.IsReady);

        // SkipDialogue ends the cutscene at once. The object is destroyed and compares equal to
        // null, Dandara is released, and its story event is set.
        Press(A.SkipDialogue);
        True(go == null);
        False(_player.IsLocked());
        True(_story.GetEvent(StoryEvent.Cutscene_FavelaHUB));
        Empty(PlayerLoop.exceptions);
    }

    // the cutscene's timeline (children's steps too) waits its delays and the camera, enables each step's objects and
    // locks Dandara until the end.
    [Fact]
    public void InLevelCutscenePlaysItsTimelineWithDelaysAndCameraWhileThePlayerIsLocked()
    {
        Room();
        GameObject door = Off("Door"), lamp = Build.Object("Lamp");
        var cameraGo = Off("CutsceneCamera");
        var changer = cameraGo.AddComponent<CameraChangerOnEnable>();
        changer.cameraParameters = new CameraParameters { positionLerpTime = 1f };
        // The camera object is activated here, yet it is expected off 0.3 s into the cutscene. The
        // cutscene keeps the changer's object off until its own step enables it.
        cameraGo.SetActive(true);

        var go = Off("Cutscene");
        var cutscene = go.AddComponent<Cutscene>();
        cutscene.playOnStart = true;
        cutscene.whatHasToBeEnabledAfterCutscene = new Enabler();
        // Observed timing: the camera object is still off at 0.3 s and on at 0.8 s. The door is
        // still off at 0.8 s and on by 1.7 s. The lamp is on by 2.3 s, when the camera object is
        // off again and Dandara is free.
        cutscene.timeline = new List<CutsceneEvent> { new CutsceneEvent { delayBefore = 0.5f, delayAfter = 0.5f, cameraChangerToEnable = changer,
            whatToHappen = new UnityEvent(), whatToEnable = new Enabler { gameObjectsToActivate = new[] { door } } } };
        // A CutsceneTimelineEvent child adds its step after the timeline's own, which is why the
        // lamp turns on last.
        var step = Build.Object("LampStep", go.transform).AddComponent<CutsceneTimelineEvent>();
        step.whatToDo = new CutsceneEvent { whatToHappen = new UnityEvent(), whatToEnable = new Enabler { gameObjectsToActivate = new[] { lamp } } };
        go.SetActive(true);

        Seconds(0.3f);
        True(_player.IsLocked());
        False(cameraGo.activeSelf);
        Seconds(0.5f);
        True(cameraGo.activeSelf);
        False(door.activeSelf);
        Seconds(0.9f);
        True(door.activeSelf);
        False(lamp.activeSelf);
        True(_player.IsLocked());
        Seconds(0.6f);
        True(lamp.activeSelf);
        False(cameraGo.activeSelf);
        False(_player.IsLocked());

        // played again and turned off while its camera moves in: Dandara and the camera are freed
        cutscene.ShowCutscene();
        // At 0.8 s the 0.5 s delayBefore has passed, so the camera is on and still moving when the
        // cutscene object is disabled.
        Seconds(0.8f);
        True(_player.IsLocked() && cameraGo.activeSelf);
        go.SetActive(false);
        Frames(1);
        False(_player.IsLocked() || cameraGo.activeSelf);
        Empty(PlayerLoop.exceptions);
    }

    static RectTransform Rect(string name, Transform parent, Vector2 size, params System.Type[] components)
    {
        // RectTransform is prepended so the object is built with it and the cast of its transform
        // holds.
        var rt = (RectTransform)Build.Object(name, parent, components.Prepend(typeof(RectTransform)).ToArray()).transform;
        rt.sizeDelta = size;
        return rt;
    }

    // A glossary page template (saved inactive: lists parent each copy before turning it on) and the scroll view.
    static CharacterInfoShow PagePrefab<T>(out T page) where T : Component
    {
        // The prefab holds a CharacterInfoShow, the page component T, and a 150×190 Content rect
        // containing Title, Description and Icon. Tests look Content up by that exact name.
        GameObject prefab = PlayerLoop.CreatePrefab("Page");
        prefab.SetActive(false);
        prefab.AddComponent<RectTransform>().sizeDelta = V(300f, 400f);
        var info = prefab.AddComponent<CharacterInfoShow>();
        page = prefab.AddComponent<T>();
        RectTransform content = Rect("Content", prefab.transform, V(150f, 190f));
        info.characterName = Rect("Title", content, V(100f, 20f), typeof(Text)).GetComponent<Text>();
        info.characterInfo = Rect("Description", content, V(100f, 100f), typeof(Text)).GetComponent<Text>();
        info.icon = Rect("Icon", content, V(50f, 50f), typeof(Image)).GetComponent<Image>();
        return info;
    }

    /// <summary>
    /// The snap is added to the view while it is inactive, so the test can set the snap's fields
    /// and add the list before activating it.
    /// </summary>
    static T ScrollView<T>(out RectTransform pages) where T : ScrollSnapBase
    {
        RectTransform view = Rect("Glossary", null, V(300f, 400f), typeof(Canvas));
        view.gameObject.SetActive(false);
        pages = Rect("Pages", view, V(300f, 400f));
        var snap = view.gameObject.AddComponent<T>();
        // Pages is the container the lists fill with page copies and the snap uses as its screens.
        snap._screensContainer = pages;
        return snap;
    }

    /// <summary>
    /// Two powerups are built, Health then Shield, and addsToGlossary is cleared on the second. The
    /// newer GlossaryList therefore skips Shield, while the older list, which adds every powerup,
    /// still shows it.
    /// </summary>
    static void Powerups() =>
        GameScenes.BuildPowerupManager(new[] { 10 }, (StoryEvent.PU_Health, 3, true, false), (StoryEvent.PU_Shield, 1, false, false)).GetPowerups()[1].addsToGlossary = false;

    // a page per character and glossary powerup; tapping a page scrolls to it; pages fade and shrink off-centre.
    [Fact]
    public void GlossaryMakesPagesForCharactersAndPowerupsAndScrollsToATappedOne()
    {
        Room();
        Powerups();
        CharacterInfoShow info = PagePrefab(out GlossaryPage page);
        page.content = (RectTransform)info.transform.Find("Content");
        page.textTitle = info.characterName;
        page.textDescription = info.characterInfo;
        page.imageRibbon = Rect("Ribbon", page.content, V(100f, 20f), typeof(Image)).GetComponent<Image>();
        page.imageIcon = info.icon;
        page.rectIcon = info.icon.rectTransform;
        var snap = ScrollView<HorizontalScrollSnap>(out RectTransform container);
        snap.enabled = false;
        var list = snap.gameObject.AddComponent<GlossaryList>();
        list.infoShowPrefab = info;
        list.container = container;
        list.horizontalScrollSnap = snap;
        // One sublist holds the Painter and one adds glossary powerups, giving exactly two pages
        // in that order.
        list.sublists = new List<GlossaryList.ClossarySublist>
        {
            new GlossaryList.ClossarySublist { characters = new List<DialogueCharacter> { Character("Painter", StoryEvent.Char_Painter) } },
            new GlossaryList.ClossarySublist { addPowerups = true, characters = new List<DialogueCharacter>() }
        };
        snap.gameObject.SetActive(true);
        // Three frames let the list copy its pages into the container and fill their texts and
        // icons.
        Frames(3);

        var shown = container.GetComponentsInChildren<CharacterInfoShow>();
        Equal(2, shown.Length);
        Equal("Painter", shown[0].characterName.text);
        Equal("Paints the walls of the village.", shown[0].characterInfo.text);
        Equal("PU_HealthIcon", shown[1].icon.sprite.name);

        // Clicking the second page scrolls to it. After 2 s page 1 is current and its title is
        // opaque, the off-centre page's title has faded to 0, and that page's 150-wide Content has
        // shrunk to 90.
        EventSystem.current.Click(shown[1].gameObject);
        Seconds(2f);
        Equal(1, snap.CurrentPage);
        Equal(1f, shown[1].characterName.color.a, 2);
        Equal(0f, shown[0].characterName.color.a, 2);
        Equal(90f, ((RectTransform)shown[0].transform.Find("Content")).sizeDelta.x, 1);
        Empty(PlayerLoop.exceptions);
    }

    // the older list adds the weapons and every powerup (no filter); vertical pages dim and shrink off-centre.
    [Fact]
    public void OldGlossaryListsWeaponsAndEveryPowerupAndVerticalPagesDimAwayFromCentre()
    {
        Room();
        Powerups();
        // One weapon with a Missile character adds a page whose icon, MissileIcon, comes ahead of
        // the powerup pages.
        _player.Weapons.availableWeaponSet.weapons = new[] { new PlayerWeapons.Weapon { character = Character("Missile", StoryEvent.Weapon_Missile) } };
        CharacterInfoShow info = PagePrefab(out VerticalPageAnimation anim);
        anim.content = (RectTransform)info.transform.Find("Content");
        anim.text = info.characterName;
        var snap = ScrollView<VerticalScrollSnap>(out RectTransform container);
        // GlossarryList is the older list. It is given no snap field, and it lists Shield although
        // addsToGlossary was cleared.
        var list = snap.gameObject.AddComponent<GlossarryList>();
        list.infoShowPrefab = info;
        list.container = container;
        list.sublists = new List<GlossarryList.ClossarySublist>
            { new GlossarryList.ClossarySublist { addWeapons = true, addPowerups = true, characters = new List<DialogueCharacter>() } };
        snap.gameObject.SetActive(true);
        Frames(3);

        var shown = container.GetComponentsInChildren<CharacterInfoShow>();
        Equal(new[] { "MissileIcon", "PU_HealthIcon", "PU_ShieldIcon" }, shown.Select(i => i.icon.sprite.name));
        var pages = container.GetComponentsInChildren<VerticalPageAnimation>();
        // The first vertical page keeps its title at alpha 1. The second is dimmed to 0.65, and
        // the third's Content is scaled down to 0.85.
        Equal(1f, pages[0].text.color.a, 2);
        Equal(0.65f, pages[1].text.color.a, 2);
        Equal(0.85f, pages[2].content.localScale.x, 2);
        Empty(PlayerLoop.exceptions);
    }

    /// <summary>
    /// Local positions are compared within 0.01 units, and the transform's name is shown on
    /// failure.
    /// </summary>
    static void Near(float x, float y, Transform t) { True(Vector3.Distance(new Vector3(x, y, 0f), t.localPosition) < 0.01f, t.name); }

    // pressing the radial menu opens its options whose story events happened (not while Dandara is locked); sliding onto
    // one and releasing runs its effect. A swipe list stacks its options by size plus gap, folds when released outside.
    [Fact]
    public void SwipeMenusOpenTheirOptionsAndASwipeChoosesOne()
    {
        Room();
        // Only the Painter's event has happened, so of the two character options only the
        // Painter's opens.
        _story.UnlockEvent(StoryEvent.Char_Painter);
        GameObject chosen = Off("Chosen");
        RectTransform canvas = Rect("HUD", null, V(1920f, 1080f), typeof(Canvas));
        GameObject menuGo = Off("Menu", canvas, typeof(RectTransform), typeof(Image));
        ((RectTransform)menuGo.transform).sizeDelta = V(80f, 80f);
        menuGo.transform.localPosition = new Vector3(200f, 200f, 0f);
        var menu = menuGo.AddComponent<HUDSwipeSwitchableMenu>();
        // The disabled-state sprite is kept so the grey look can be checked at the end.
        Sprite grey = menuGo.AddComponent<GreyableImage>().imageOnDisabled = Build.Sprite("MenuGrey");
        // A direction of 90 degrees and radiusOn of 100 place the open option 100 units straight
        // up from the menu centre, at local (0, 100).
        menu.direction = 90f;
        menu.radiusOn = 100f;
        menu.onlyUsableOnPlayerUnlocked = true;
        menu.noticeHover = false;
        // With this component, an option whose CharacterInfoShow character's event has not
        // happened stays closed, as the Musician does below.
        menuGo.AddComponent<HUDSwipeSwitchableGetCharactersInfo>();
        var options = new List<GameObject>();
        foreach (var c in new[] { Character("Painter", StoryEvent.Char_Painter), Character("Musician", StoryEvent.Char_Musician) })
        {
            GameObject option = Rect(c.name, menuGo.transform, V(40f, 40f), typeof(Image)).gameObject;
            option.AddComponent<CharacterInfoShow>().character = c;
            // Every option's effect activates Chosen, so Chosen turning on shows that an option
            // was picked.
            option.AddComponent<HUDSwipeSwitchable>().effect.AddPersistentCall(chosen, "SetActive", true);
            options.Add(option);
        }
        GameObject listGo = Off("List", canvas, typeof(RectTransform), typeof(Image));
        ((RectTransform)listGo.transform).sizeDelta = V(80f, 80f);
        listGo.transform.localPosition = new Vector3(500f, 200f, 0f);
        var list = listGo.AddComponent<HUDSwipeSwitchableList>();
        // Items are stacked one size plus gap apart, 40 + 10 = 50 units. The second item sits at
        // local y 50 and the first at y 100.
        list.distanceAdd = 10f;
        list.eachTweenReturnDuration = 0.05f;
        list.noticeHover = false;
        list.notInMenu = new Transform[0];
        list.onlyActivateableIfStory = new HUDSwipeSwitchable.ObjectAndStoryEventTuple[0];
        var items = new[] { "Map", "Items" }.Select(n => Rect(n, listGo.transform, V(40f, 40f), typeof(Image))).ToArray();
        foreach (var item in items) item.gameObject.AddComponent<HUDSwipeSwitchable>();
        menuGo.SetActive(true);
        listGo.SetActive(true);
        Frames(2);
        EventSystem es = EventSystem.current;

        // While Dandara is locked, a press on the menu leaves it shut because
        // onlyUsableOnPlayerUnlocked is set.
        _player.Lock("test", false, false);
        es.PointerDown(V(200f, 200f));
        Frames(10);
        False(menu.IsOn());
        es.PointerUp(V(200f, 200f));
        _player.Unlock("test");

        es.PointerDown(V(200f, 200f));
        Frames(10);
        True(menu.IsOn());
        True(options[0].activeSelf);
        Near(0f, 100f, options[0].transform);
        False(options[1].activeSelf);
        // Sliding up 100 units reaches the Painter option at local (0, 100). Releasing there runs
        // its effect, closes the menu and hides the option.
        es.PointerMove(V(200f, 300f));
        es.PointerUp(V(200f, 300f));
        Frames(10);
        True(chosen.activeSelf);
        False(menu.IsOn());
        False(options[0].activeSelf);

        es.PointerDown(V(500f, 200f));
        Seconds(0.5f);
        True(list.IsOn());
        Near(0f, 100f, items[0]);
        Near(0f, 50f, items[1]);
        True(items[1].gameObject.activeSelf);
        // Releasing far outside the list at (900, 900) folds it: the items return to the centre
        // and the outer one is hidden.
        es.PointerUp(V(900f, 900f));
        Seconds(0.5f);
        False(list.IsOn());
        False(items[0].gameObject.activeSelf);
        Near(0f, 0f, items[1]);
        menu.SetInteractable(false); // not interactable shows it grey
        Same(grey, menuGo.GetComponent<Image>().sprite);
        Empty(PlayerLoop.exceptions);
    }
}
