// Scene content for combat in the game scene: the MoneyManager that breaks dropped money into coin pickups (1, 5 and 20,
// drawn to the player), the PowerupManager with its powerups as children (the unlock and already-unlocked dialogues,
// the price table, the buy flash and the "not enough money" notice), a player projectile prefab for the pools, and the
// combat pieces of the HUD.
using System.Collections.Generic;
using DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        public static MoneyManager BuildMoneyManager()
        {
            GameObject go = Build.Object("MoneyManager");
            go.SetActive(false);
            var manager = go.AddComponent<MoneyManager>();
            manager.spawnForce = 2f;
            manager.spawnMaxRotation = 90f;
            foreach (int value in new[] { 1, 5, 20 })
            {
                GameObject coin = PlayerLoop.CreatePrefab("Money" + value);
                coin.AddComponent<SpriteRenderer>().sprite = Build.Sprite("Money" + value);
                var body = coin.AddComponent<Rigidbody2D>();
                body.gravityScale = 0f;
                body.drag = 3f;
                coin.AddComponent<CircleCollider2D>().radius = 0.3f;
                coin.AddComponent<MoneyPickup>().value = value;
                var attracted = coin.AddComponent<AttractedToPlayer>();
                attracted.minForce = 3f;
                attracted.maxForce = 10f;
                manager.orderedMoneyPrefabs.Add(coin.GetComponent<MoneyPickup>());
            }
            go.SetActive(true);
            return manager;
        }

        /// <summary>The PowerupManager with one child Powerup per (story event, max count, counts for the level, counts as a
        /// chest); the first levels cost the price table, later ones the manager's formula. The unlock show is a line in the
        /// bottom panel that the manager fills with the powerup's character and description; a powerup already taken gets
        /// a line of its own.</summary>
        public static PowerupManager BuildPowerupManager(int[] prices, params (StoryEvent storyEvent, int max, bool countsForLevel, bool countsAsChest)[] powerups)
        {
            GameObject go = Build.Object("PowerupManager");
            go.SetActive(false);
            var manager = go.AddComponent<PowerupManager>();
            Build.Set(manager, "_dialogueUnlockBase", BottomLine("UnlockDialogue", go.transform, null));
            Build.Set(manager, "_dialogueAlreadyUnlocked", BottomLine("AlreadyUnlockedDialogue", go.transform, "Powerup.AlreadyUnlocked"));
            Build.Set(manager, "preDefinedPrices", prices);
            manager.buyFadeFlash = Build.Object("BuyFlash", go.transform, typeof(RectTransform)).AddComponent<Image>().gameObject.AddComponent<Fade>();
            manager.notEnoughMoney = Build.Object("NotEnoughMoney", go.transform, typeof(RectTransform)).AddComponent<CanvasGroup>();
            manager.notEnoughMoney.alpha = 0f;
            foreach (var p in powerups)
            {
                var powerup = Build.Object(p.storyEvent.ToString(), go.transform).AddComponent<Powerup>();
                powerup.character = CombatCharacter(p.storyEvent);
                Build.Set(powerup, "_startingState", new Powerup.State { unlockIds = new List<string>(), maxCount = p.max, countsForLevel = p.countsForLevel, countsAsChest = p.countsAsChest });
            }
            go.SetActive(true);
            return manager;
        }

        // A dialogue of one line in the bottom panel.
        private static DialogueController BottomLine(string name, Transform parent, string textID)
        {
            var dialogue = Build.Object(name, parent).AddComponent<DialogueController>();
            dialogue.dialogues.Add(new Dialogue { requiredEvents = new StoryEvent[0], lines = new List<DialogueLine>
            {
                new DialogueLine { panelID = DialoguePanelID.Bottom, panelSide = DialogueSide.LeftSide, textID = textID, onBegin = new UnityEngine.Events.UnityEvent() }
            } });
            return dialogue;
        }

        /// <summary>A pooled player projectile: flies straight and damages what is not allied to the player.</summary>
        public static T BuildPlayerProjectile<T>(string name, float speed, float range = 0f, float lifeTime = 5f) where T : Projectile
        {
            GameObject go = PlayerLoop.CreatePrefab(name);
            go.layer = ProjectileLayer;
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            go.AddComponent<CircleCollider2D>().isTrigger = true;
            var projectile = go.AddComponent<T>();
            projectile.speed = speed;
            projectile.maxRange = range;
            projectile.lifeTime = lifeTime;
            Build.Set(go.AddComponent<HealthChanger>(), "_alliedToPlayer", true);
            return projectile;
        }

        // The character (name, icon) of a powerup or weapon.
        private static DialogueCharacter CombatCharacter(StoryEvent storyEvent)
        {
            DialogueCharacter character = Character(storyEvent.ToString(), storyEvent);
            character.normalIcon = Build.Sprite(storyEvent + "Icon");
            return character;
        }

        /// <summary>An entry of the player's weapon set: the weapon's character and its prefab (saved off; PlayerWeapons
        /// turns the instance on once it hangs under her), holding the fire pattern T.</summary>
        public static PlayerWeapons.Weapon BuildWeapon<T>(StoryEvent weapon, System.Action<T> setup) where T : Component
        {
            GameObject prefab = PlayerLoop.CreatePrefab(weapon.ToString());
            prefab.SetActive(false);
            setup(prefab.AddComponent<T>());
            return new PlayerWeapons.Weapon { character = CombatCharacter(weapon), weapon = prefab.transform };
        }

        /// <summary>The HUD's weapon wheel: one option per weapon of the set, offered once its story event is unlocked;
        /// the ChangeWeapon action (31, positive or negative) selects the next or previous one and gives it to the player.</summary>
        public static HUDSwipeSwitchable BuildWeaponWheel(Transform parent, PlayerWeapons.Weapon[] weapons)
        {
            GameObject go = Build.Object("WeaponWheel", parent, typeof(RectTransform));
            go.SetActive(false);
            var options = new List<HUDSwipeSwitchable.ObjectAndStoryEventTuple>();
            foreach (PlayerWeapons.Weapon weapon in weapons)
            {
                GameObject option = Build.Object(weapon.character.name, go.transform, typeof(RectTransform));
                var changer = option.AddComponent<Dandara.Inventory.WeaponChanger>();
                changer.character = weapon.character;
                option.AddComponent<HUDSwipeSwitchable>().effect.AddPersistentCall(changer, "GiveWeapon");
                options.Add(new HUDSwipeSwitchable.ObjectAndStoryEventTuple { gameObject = option, storyEventToOpen = weapon.character.storyEvent });
            }
            go.AddComponent<HUDSwipeSwitchable>().onlyActivateableIfStory = options.ToArray();
            go.AddComponent<HUDWeaponChangeCommands>();
            go.SetActive(true);
            return go.GetComponent<HUDSwipeSwitchable>();
        }

        // The combat HUD pieces (the game scene's HUD canvas holds them): hearts, money, weapon info, the weapon menu
        // and the powerup shop's show.
        public static HUDHealth BuildHealthHud(Transform parent = null)
        {
            GameObject heart = PlayerLoop.CreatePrefab("Heart");
            heart.AddComponent<RectTransform>();
            heart.AddComponent<Image>().sprite = Build.Sprite("Heart");
            GameObject go = Build.Object("HUDHealth", parent, typeof(RectTransform));
            go.SetActive(false);
            var hud = go.AddComponent<HUDHealth>();
            hud.healthImgPrefab = heart.AddComponent<Switchable>();
            go.SetActive(true);
            return hud;
        }

        public static HUDScore BuildMoneyHud(Transform parent = null)
        {
            GameObject go = Build.Object("HUDMoney", parent, typeof(RectTransform));
            go.SetActive(false);
            var score = go.AddComponent<HUDScore>();
            score.score = go.AddComponent<Text>();
            go.AddComponent<HUDMoney>();
            go.SetActive(true);
            return score;
        }

        public static HUDWeaponInformation BuildWeaponHud(Transform parent = null)
        {
            GameObject go = Build.Object("HUDWeapon", parent, typeof(RectTransform));
            go.SetActive(false);
            var info = go.AddComponent<HUDWeaponInformation>();
            info.img = Build.Object("Icon", go.transform, typeof(RectTransform)).AddComponent<Image>();
            info.title = Build.Object("Title", go.transform, typeof(RectTransform)).AddComponent<Text>();
            GameObject ammo = Build.Object("AmmoBar", go.transform, typeof(RectTransform));
            info.ammoFill = ammo.AddComponent<HUDFillBar>();
            info.ammoFill.fillImg = Build.Object("Fill", ammo.transform, typeof(RectTransform)).AddComponent<Image>();
            info.ammoFill.borderArea = (RectTransform)ammo.transform;
            go.SetActive(true);
            return info;
        }

        public static WeaponSelectionContainer BuildWeaponMenu(Transform parent = null)
        {
            GameObject button = PlayerLoop.CreatePrefab("WeaponButton");
            button.AddComponent<RectTransform>();
            button.AddComponent<Image>();
            button.AddComponent<Button>();
            GameObject go = Build.Object("WeaponMenu", parent, typeof(RectTransform));
            go.SetActive(false);
            var menu = go.AddComponent<WeaponSelectionContainer>();
            menu.buttonPrefab = button.AddComponent<WeaponSelectButton>();
            go.SetActive(true);
            return menu;
        }

        public static PowerupShow BuildPowerupShow(Transform parent = null)
        {
            GameObject go = Build.Object("PowerupShow", parent, typeof(RectTransform));
            go.SetActive(false);
            var show = go.AddComponent<PowerupShow>();
            GameObject buy = Build.Object("Buy", go.transform, typeof(RectTransform));
            buy.AddComponent<Image>();
            show.button = buy.AddComponent<GreyableButton>();
            show.powerupBar = Build.Object("Bar", go.transform, typeof(RectTransform)).AddComponent<PowerupBar>();
            Build.Set(show.powerupBar, "_fill", Build.Object("Fill", show.powerupBar.transform, typeof(RectTransform)).AddComponent<Image>());
            show.canPurchaseObject = Build.Object("CanPurchase", go.transform);
            show.maxedObject = Build.Object("Maxed", go.transform);
            go.SetActive(true);
            return show;
        }
    }
}
