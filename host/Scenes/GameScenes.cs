// The game's scenes in build order. Unity scenes are assets and are not written: each builder creates the objects and
// components the real scene holds, with only what the code needs to run, and blank placeholders for art.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        public const string Boot = "Boot", MainMenu = "MainMenu";

        public static void Register()
        {
            SceneManager.RegisterScene(Boot, BuildBoot);
            SceneManager.RegisterScene(MainMenu, BuildMainMenu);
            SceneManager.RegisterScene(InitGame, BuildInitGame);
            RegisterRooms();
            DefineInput();
        }

        /// <summary>Scene 0: init, prefs and saves, language, and the loading screen that launches the menu.</summary>
        public static void BuildBoot()
        {
            Build.Object("GameInit").AddComponent<GameInit>();

            GameObject canvas = Build.Object("Canvas", null, typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            Image saveIcon = Build.Object("SaveIcon", canvas.transform, typeof(RectTransform)).AddComponent<Image>();
            Build.Object("PlayerPrefsManager").AddComponent<PlayerPrefsManager>().icon = saveIcon;
            BuildLanguageSystem();
            BuildInputSystem();

            GameObject loading = Build.Object("LoadingCanvas", null, typeof(RectTransform));
            loading.AddComponent<Canvas>();
            var fade = loading.AddComponent<CanvasGroupFade>();
            Text text = Build.Object("LoadingText", loading.transform, typeof(RectTransform)).AddComponent<Text>();
            Image bar = Build.Object("LoadingBar", loading.transform, typeof(RectTransform)).AddComponent<Image>();
            bar.fillAmount = 0f;

            var launch = Build.Object("LaunchGame").AddComponent<LaunchGame>();
            launch.onFinishedLaunchingFadeOut = fade;
            Build.Set(launch, "loadingUI.text", text);
            Build.Set(launch, "loadingUI.img", bar);
        }

        /// <summary>Scene 1: the main menu.</summary>
        public static void BuildMainMenu()
        {
            Build.Object("MainMenu");
            BuildAudio();
            BuildMenu();
            BuildLanguageList(Singleton<MainMenuManager>.instance);
        }
    }
}
