// Scene content for the interface: the HUD canvas (HUDManager with the combat HUD, its banners, the boss bar and interact
// icons) and the dialogue panels (DialogueManager with its top, bottom and centre panels), as the game scene holds them.
using DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>The HUD canvas: a group the HUDManager shows and hides (her hearts, money, weapon and ammo), a small, a big
        /// and a boss banner (hidden until a text is shown), the boss bar and the icons the interactables ask for.</summary>
        public static HUDManager BuildHud()
        {
            GameObject canvas = Build.Object("HUDCanvas", null, typeof(RectTransform));
            canvas.SetActive(false);
            canvas.AddComponent<Canvas>();
            var hud = canvas.AddComponent<HUDManager>();
            GameObject group = Build.Object("HUD", canvas.transform, typeof(RectTransform));
            Build.Set(hud, "_hud", group.AddComponent<CanvasGroup>());
            BuildHealthHud(group.transform);
            BuildMoneyHud(group.transform);
            BuildWeaponHud(group.transform);
            Build.Set(hud, "_smallText", HudBanner("SmallText", canvas.transform, 0.3f, 2f));
            Build.Set(hud, "_bigText", HudBanner("BigText", canvas.transform, 0.5f, 3f));
            Build.Set(hud, "_bossText", HudBanner("BossText", canvas.transform, 0.5f, 3f));
            Build.Set(hud, "_interactIcons", new[]
            {
                new HUDManager.InteractIcon { id = HUDManager.InteractIconID.Check, icon = Build.Sprite("InteractCheck") },
                new HUDManager.InteractIcon { id = HUDManager.InteractIconID.Door, icon = Build.Sprite("InteractDoor") },
                new HUDManager.InteractIcon { id = HUDManager.InteractIconID.Talk, icon = Build.Sprite("InteractTalk") }
            });
            BuildBossBar(hud);
            canvas.SetActive(true);
            return hud;
        }

        private static HUDManager.Banner HudBanner(string name, Transform parent, float fadeTime, float showTime)
        {
            GameObject go = Build.Object(name, parent, typeof(RectTransform));
            var group = go.AddComponent<CanvasGroup>();
            group.alpha = 0f;
            return new HUDManager.Banner
            {
                group = group,
                title = Build.Object(name + "Title", go.transform, typeof(RectTransform)).AddComponent<Text>(),
                subtitle = Build.Object(name + "Subtitle", go.transform, typeof(RectTransform)).AddComponent<Text>(),
                fadeTime = fadeTime,
                showTime = showTime
            };
        }

        /// <summary>The dialogue canvas: DialogueManager with a top, a bottom and a centre panel; the side panels have a left and a
        /// right box with the speaker's portrait, the centre one a box without portrait. Boxes start hidden.</summary>
        public static DialogueManager BuildDialoguePanels()
        {
            GameObject canvas = Build.Object("DialogueCanvas", null, typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var manager = canvas.AddComponent<DialogueManager>();
            manager.top = DialoguePanel("TopPanel", canvas.transform, true);
            manager.bottom = DialoguePanel("BottomPanel", canvas.transform, true);
            manager.center = DialoguePanel("CenterPanel", canvas.transform, false);
            manager.numberOfLettersToSound = 3;
            return manager;
        }

        private static DialoguePanel DialoguePanel(string name, Transform parent, bool withPortraits)
        {
            GameObject go = Build.Object(name, parent, typeof(RectTransform));
            go.SetActive(false);
            var panel = go.AddComponent<DialoguePanel>();
            if (withPortraits)
            {
                panel.leftBox = DialogueBox(name + "Left", go.transform, true);
                panel.rightBox = DialogueBox(name + "Right", go.transform, true);
            }
            else
            {
                panel.noImageBox = DialogueBox(name + "NoImage", go.transform, false);
            }
            go.SetActive(true);
            return panel;
        }

        private static DialogueBox DialogueBox(string name, Transform parent, bool withPortrait)
        {
            GameObject go = Build.Object(name, parent, typeof(RectTransform));
            var box = go.AddComponent<DialogueBox>();
            box.dialogueText = Build.Object("Text", go.transform, typeof(RectTransform)).AddComponent<Text>();
            box.nameText = Build.Object("Name", go.transform, typeof(RectTransform)).AddComponent<Text>();
            if (withPortrait)
            {
                box.speakerImg = Build.Object("Portrait", go.transform, typeof(RectTransform)).AddComponent<Image>();
            }
            box.skipArrow = Build.Object("SkipArrow", go.transform, typeof(RectTransform));
            box.skipArrow.SetActive(false);
            go.SetActive(false);
            return box;
        }
    }
}
