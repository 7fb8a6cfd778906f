// Scene content for the language system: what the Boot scene holds to pick the player's language and the text formats per
// language, and the language choice in MainMenu's language menu (a list) or in an options menu (a dropdown).
using System.Collections.Generic;
using Dandara.Audio;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>Boot: LanguageSystemInit (after PlayerPrefsManager, which its Awake reads) and the persistent
        /// LanguagePropertiesManager with the fonts of the languages that need their own.</summary>
        public static void BuildLanguageSystem()
        {
            Build.Object("LanguageSystemInit").AddComponent<LanguageSystemInit>();

            // Its OnEnable reads the formats: they are set while the object is inactive, as a loaded scene has them before its messages.
            GameObject go = Build.Object("LanguagePropertiesManager");
            go.SetActive(false);
            var properties = go.AddComponent<LanguagePropertiesManager>();
            properties.defaultTextFormat = new LanguagePropertiesManager.TextFormat { font = new Font("Default"), sizeRatio = 1f };
            properties.languageTextFormats = new List<LanguagePropertiesManager.LanguageTextFormat>
            {
                LanguageFormat("zh-TW", new Font("TraditionalChinese"), 0.8f)
            };
            go.SetActive(true);
        }

        /// <summary>MainMenu's language menu: the LanguageList, a vertical scroll snap of language pages (a page is chosen by
        /// clicking it or with the up/down arrows), and the confirm and back buttons.</summary>
        public static LanguageList BuildLanguageList(MainMenuManager menu)
        {
            Transform panel = menu.languageMenu.activatedWhenOn[0].transform;

            GameObject scroll = Build.Object("LanguageScroll", panel, typeof(RectTransform));
            scroll.SetActive(false);
            ((RectTransform)scroll.transform).sizeDelta = new Vector2(300f, 60f);
            var snap = scroll.AddComponent<VerticalScrollSnap>();
            GameObject content = Build.Object("Content", scroll.transform, typeof(RectTransform));
            scroll.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
            snap._screensContainer = (RectTransform)content.transform;
            Button up = LanguageButton("Up", panel, "Up"), down = LanguageButton("Down", panel, "Down");
            snap.PrevButton = up.gameObject;
            snap.NextButton = down.gameObject;
            snap.enabled = false;
            scroll.SetActive(true);

            GameObject prefab = PlayerLoop.CreatePrefab("LanguagePage");
            prefab.SetActive(false);
            var page = prefab.AddComponent<LanguagePage>();
            page.textLanguage = LanguageText("Language", prefab.transform, 20);
            var animation = prefab.AddComponent<VerticalPageAnimation>();
            animation.text = page.textLanguage;
            animation.content = (RectTransform)page.textLanguage.transform;

            // On the menu's Switchable, which stays active while its panel hides: the change is confirmed after the panel is off.
            var list = menu.languageMenu.gameObject.AddComponent<LanguageList>();
            list.verticalScrollSnap = snap;
            list.languagePagePrefab = page;
            list.container = content.transform;
            list.languageInUsedColor = Color.yellow;
            list.sfxChangeLanguage = UISoundID.Button;

            Button confirm = LanguageButton("Confirm", panel, "Menu.Confirm");
            confirm.onClick.AddPersistentCall(list, "ChangeLanguage");
            Button back = LanguageButton("Back", panel, "Menu.Back");
            back.onClick.AddPersistentCall(menu, "ButtonBack");
            BackOnCancel(menu, panel.gameObject, up, down, confirm, back);
            menu.languageMenu.eventOn.AddPersistentCall(confirm, "Select");
            return list;
        }

        private static Button LanguageButton(string name, Transform parent, string translationID)
        {
            GameObject go = MenuRow(name + "Button", parent);
            var button = go.AddComponent<Button>();
            button.targetGraphic = go.AddComponent<Image>();
            LanguageText("Text", go.transform, 20).text = Translate.Get(translationID, name);
            return button;
        }

        /// <summary>MainMenu's options: the language dropdown (one option per supported language) whose caption
        /// text takes the loaded language's font.</summary>
        public static void BuildLanguageOptions(Transform parent = null)
        {
            GameObject options = Build.Object("LanguageOptions", parent, typeof(RectTransform));
            if (parent == null) options.AddComponent<Canvas>();

            GameObject go = Build.Object("LanguageDropdown", options.transform, typeof(RectTransform));
            go.SetActive(false);
            go.AddComponent<Image>();
            Dropdown dropdown = go.AddComponent<Dropdown>();
            dropdown.captionText = LanguageText("Label", go.transform, 20);
            go.AddComponent<LanguageDropdown>();
            go.SetActive(true);
        }

        private static Text LanguageText(string name, Transform parent, int fontSize)
        {
            GameObject go = Build.Object(name, parent, typeof(RectTransform));
            Text text = go.AddComponent<Text>();
            text.fontSize = fontSize;
            go.AddComponent<LanguageDependantTextProperties>();
            return text;
        }

        public static LanguagePropertiesManager.LanguageTextFormat LanguageFormat(string languageCode, Font font, float sizeRatio)
        {
            var language = new SupportedLanguage();
            Build.Set(language, "languageCode", languageCode);
            return new LanguagePropertiesManager.LanguageTextFormat
            {
                languageToApply = language,
                textFormat = new LanguagePropertiesManager.TextFormat { font = font, sizeRatio = sizeRatio }
            };
        }
    }
}
