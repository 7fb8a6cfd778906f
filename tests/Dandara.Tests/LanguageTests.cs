/*
 * Boots the game with a given device language and checks which culture the LanguageManager loads,
 * how a saved choice or a forced default overrides it, and how the menu's language list and
 * options dropdown save a new choice and reload the main menu. Boot is the shared entry:
 * StartGame, then the device language, then two frames. After each boot the tests read translated
 * strings, the fonts and sizes of LanguageDependantTextProperties texts, and Translate.Get's
 * fallbacks. Dispose resets HAS_SHOWN_LOGOS after every test.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

namespace Dandara.Tests
{
    public class LanguageTests : EngineTest
    {
        public override void Dispose()
        {
            // The flag is static, so without this reset one test's run past the logos would change
            // how the next test boots.
            MainMenuManager.HAS_SHOWN_LOGOS = false; // the game's value at launch
            base.Dispose();
        }

        /// <summary>
        /// The code of the loaded culture, such as en, pt-BR or zh-TW.
        /// </summary>
        private static string Loaded { get { return LanguageManager.Instance.CurrentlyLoadedCulture.languageCode; } }

        /// <summary>Boots the host's game with the device reporting the given language.</summary>
        private void Boot(SystemLanguage device)
        {
            StartGame();
            // The device language is set after StartGame, so the two frames that follow run with
            // it.
            Application.systemLanguage = device;
            Frames(2);
        }

        /// <summary>A menu text as the designer sets it up: a Text with LanguageDependantTextProperties.</summary>
        private static Text LanguageText(string name, int fontSize, bool ignoreFontSize = false)
        {
            var go = new GameObject(name, typeof(RectTransform));
            // The object stays inactive while ignoreFontSize is set, so the component sees the
            // final value when it is turned on.
            go.SetActive(false);
            Text text = go.AddComponent<Text>();
            text.fontSize = fontSize;
            go.AddComponent<LanguageDependantTextProperties>().ignoreFontSize = ignoreFontSize;
            go.SetActive(true);
            return text;
        }

        [Fact]
        public void GameBootsInTheDeviceLanguageThenInTheSavedChoice()
        {
            Boot(SystemLanguage.ChineseTraditional);
            // A traditional Chinese device with no saved choice loads zh-TW.
            Assert.Equal("zh-TW", Loaded);
            Assert.Equal("新遊戲", Translate.Get("Menu.NewGame", "Menu new game"));

            // A language code saved in player prefs outweighs the device language on the next
            // boot.
            PersistentSingleton<PlayerPrefsManager>.instance.SetString(LanguageSystemInit.PLAYER_PREFS_LANGCODE, "pt-BR");
            Boot(SystemLanguage.ChineseTraditional);
            Assert.Equal("pt-BR", Loaded);
            Assert.Equal("Acampamento descoberto", Translate.Get("HUD.CampDiscovered", "Camp discovered"));

            // Four seconds later the boot has reached MainMenu with pt-BR still loaded, and the
            // log line names it.
            Seconds(4f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal("pt-BR", Loaded);
            Assert.Contains("[language] loaded pt-BR", PlayerLoop.printed);
            Assert.Empty(PlayerLoop.exceptions);
        }

        /// <summary>The player's click on a visible menu object, found by name.</summary>
        private static void Click(string name)
        {
            GameObject target = GameObject.Find(name);
            Assert.NotNull(target);
            EventSystem.current.Click(target);
            Frames(1);
        }

        [Fact]
        public void ChoosingALanguageInTheListLoadsItSavesItAndReloadsTheMenuInIt()
        {
            // Set before booting so this test starts from the logos, whatever ran before it.
            MainMenuManager.HAS_SHOWN_LOGOS = false;
            Boot(SystemLanguage.English);
            Seconds(4f);
            Rewired.Controller pad = Rewired.ReInput.controllers.AddJoystick("Xbox One Controller");
            // A tap of action 37 on the pad and six more seconds come before the clicks into
            // Options and Language.
            Rewired.ReInput.TapButton(0, 37, pad);
            Seconds(6f);
            Click("OptionsButton");
            Click("LanguageButton");
            Frames(2);

            Transform pages = GameObject.Find("LanguageScroll").GetComponent<VerticalScrollSnap>()._screensContainer;
            // The list has three pages; each language name is drawn in its own font, for example
            // the first page in the TraditionalChinese font.
            Assert.Equal(3, pages.childCount);
            Text zh = pages.GetChild(0).GetComponent<LanguagePage>().textLanguage, pt = pages.GetChild(1).GetComponent<LanguagePage>().textLanguage;
            Assert.Equal("繁體中文", zh.text);
            Assert.Equal("TraditionalChinese", zh.font.name);
            Assert.Equal("Português (Brasil)", pt.text);
            // The third page, index 2, is the one CurrentPage starts on, and it is the one
            // coloured yellow.
            Assert.Equal(Color.yellow, pages.GetChild(2).GetComponent<LanguagePage>().textLanguage.color);
            Assert.Equal(2, GameObject.Find("LanguageScroll").GetComponent<VerticalScrollSnap>().CurrentPage);

            // On a gamepad: up from Confirm past the down arrow to the up arrow, which pages up.
            for (int i = 0; i < 2; i++)
            {
                Rewired.ReInput.SetAxis(0, RewiredConsts.Action.UIVertical, 1f, pad);
                Frames(2);
                Rewired.ReInput.SetAxis(0, RewiredConsts.Action.UIVertical, 0f, pad);
                Frames(2);
            }
            // Two up moves leave the up arrow selected; submitting it moves from page 2 to page 1,
            // the Portuguese page.
            Assert.Equal("UpButton", EventSystem.current.currentSelectedGameObject.name);
            EventSystem.current.Submit();
            Frames(1);
            Assert.Equal(1, GameObject.Find("LanguageScroll").GetComponent<VerticalScrollSnap>().CurrentPage);
            // Confirm loads pt-BR within half a second and reloads MainMenu, whose Options button
            // then reads in Portuguese.
            Click("ConfirmButton");
            Seconds(0.5f);

            Assert.Equal("pt-BR", Loaded);
            Assert.Contains("[scene] loading MainMenu (1)", PlayerLoop.printed);
            Seconds(2f);
            Assert.Equal("Opções", GameObject.Find("OptionsButton").GetComponentInChildren<Text>().text);
            Assert.Empty(PlayerLoop.exceptions);

            // A later boot on an English device keeps pt-BR, which shows the choice was saved.
            Boot(SystemLanguage.English);
            Assert.Equal("pt-BR", Loaded);
        }

        [Fact]
        public void ChoosingALanguageInTheOptionsDropdownLoadsItSavesItAndReloadsTheScene()
        {
            Boot(SystemLanguage.English);
            Seconds(4f);
            Host.GameScenes.BuildLanguageOptions();
            Frames(1);
            Dropdown dropdown = GameObject.Find("LanguageDropdown").GetComponent<Dropdown>();
            // Each option shows a native name followed by its code, and the caption shows the
            // loaded English in the Default font.
            Assert.Equal(new[] { "English (en)", "português (Brasil) (pt-BR)", "中文 (台湾) (zh-TW)" }, dropdown.options.ConvertAll(o => o.text));
            Assert.Equal("English (en)", dropdown.captionText.text);
            Assert.Equal("Default", dropdown.captionText.font.name);

            EventSystem.current.Click(dropdown.gameObject);
            // Opening the dropdown and clicking the list's child at index 2 should choose zh-TW.
            EventSystem.current.Click(dropdown.transform.Find("Dropdown List").GetChild(2).gameObject);
            Frames(2);

            Assert.Equal("zh-TW", Loaded);
            Assert.Equal("新遊戲", Translate.Get("Menu.NewGame", "Menu new game"));
            Assert.Contains("[scene] loading MainMenu (1)", PlayerLoop.printed);
            // The scene reload removes the dropdown, so it can no longer be found after the
            // choice.
            Assert.Null(GameObject.Find("LanguageDropdown"));
            Assert.Empty(PlayerLoop.exceptions);

            Boot(SystemLanguage.English);
            Assert.Equal("zh-TW", Loaded);
        }

        /// <summary>
        /// Japanese and Unknown are not supported cultures and load en; plain Portuguese maps to
        /// pt-BR.
        /// </summary>
        [Theory]
        [InlineData(SystemLanguage.Japanese, "en")]
        [InlineData(SystemLanguage.Unknown, "en")]
        [InlineData(SystemLanguage.Portuguese, "pt-BR")]
        [InlineData(SystemLanguage.English, "en")]
        public void UnsupportedDeviceCultureFallsBackToEnglishAndPortugueseToBrazilian(SystemLanguage device, string expected)
        {
            Boot(device);
            Assert.Equal(expected, Loaded);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void ForcedDefaultLanguageWinsAndAnUnsupportedOneIsIgnored()
        {
            Boot(SystemLanguage.English);
            PersistentSingleton<PlayerPrefsManager>.instance.SetString(LanguageSystemInit.PLAYER_PREFS_LANGCODE, "zh-TW");
            foreach (string forced in new[] { "pt-BR", "xx" })
            {
                // Each round restarts the player loop, restores the data path and the device
                // language, and then rebuilds the Boot scene with a second, forced
                // LanguageSystemInit.
                PlayerLoop.Reset();
                Application.persistentDataPath = dataDir;
                Application.systemLanguage = SystemLanguage.ChineseTraditional;
                SceneManager.RegisterScene(Host.GameScenes.Boot, () =>
                {
                    Host.GameScenes.BuildBoot();
                    var go = new GameObject("ForcedLanguageSystemInit");
                    go.SetActive(false);
                    var init = go.AddComponent<LanguageSystemInit>();
                    // Both fields are set while the object is inactive, so they are in place when
                    // it is turned on.
                    init.forceDefaultLanguage = true;
                    init.defaultLanguage = forced;
                    go.SetActive(true);
                });
                SceneManager.LoadScene(0);
                Frames(2);
                // An unsupported forced language leaves the one picked before it (the saved choice).
                Assert.Equal(forced == "xx" ? "zh-TW" : forced, Loaded);
            }
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void TextsTakeTheFontAndSizeOfTheLoadedLanguage()
        {
            Boot(SystemLanguage.ChineseTraditional);
            Text title = LanguageText("Title", 20), fixedSize = LanguageText("Fixed", 20, true);
            Frames(1);
            // Under zh-TW both texts take the TraditionalChinese font; the normal text is resized
            // from 20 to 16, while ignoreFontSize keeps the fixed one at 20.
            Assert.Equal("TraditionalChinese", title.font.name);
            Assert.Equal(16, title.fontSize);
            Assert.Equal("TraditionalChinese", fixedSize.font.name);
            Assert.Equal(20, fixedSize.fontSize);

            Boot(SystemLanguage.English);
            // The text is created again after the English boot; it gets the Default font and keeps
            // its size of 20.
            title = LanguageText("Title", 20);
            Frames(1);
            Assert.Equal("Default", title.font.name);
            Assert.Equal(20, title.fontSize);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void TranslateFallsBackWhenTheLanguageHasNoText()
        {
            Boot(SystemLanguage.English);
            // Four cases: a known key gives its text, an unknown key gives the fallback, an
            // unknown key with no fallback gives the key itself, and a null key gives the
            // fallback.
            Assert.Equal("Salt lies still.\nSomething wakes.", Translate.Get("Dialogue.Intro.01"));
            Assert.Equal("Camp discovered", Translate.Get("HUD.NoSuchKey", "Camp discovered"));
            Assert.Equal("HUD.NoSuchKey", Translate.Get("HUD.NoSuchKey"));
            Assert.Equal("Menu new game", Translate.Get(null, "Menu new game"));
        }
    }
}
