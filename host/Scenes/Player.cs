// Scene content for the player: Dandara as the game scene holds her ("Player"-tagged: Jumper, HealthContainer, PlayerController,
// her AmmoGun with a primary shot, a secondary tap shot and PlayerWeapons, the shield and parry, the inventory with both flasks, and the sprite with DandaraFeedback,
// its interact icon, pose feedback, FlaskController and SpriteVanish), and the platforms of a room she stands and jumps on.
using Dandara.Inventory;
using DialogueSystem;
using UnityEngine;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>
        /// The platform layer is 8, so the Jumper's mask below is 1 &lt;&lt; 8 = 256. That mask
        /// hits only platform colliders, not the player (9) or her projectiles (10).
        /// </summary>
        public const int PlatformLayer = 8;
        public const int PlayerLayer = 9;
        public const int ProjectileLayer = 10;

        /// <summary>Dandara, standing (feet at her position, head along her up) where she is put.</summary>
        public static PlayerController BuildPlayer(Vector2 position, float rotation = 0f)
        {
            // The layer names are set on every BuildPlayer call, before any object uses these
            // layers.
            LayerMask.SetLayerName(PlatformLayer, "Platform");
            LayerMask.SetLayerName(PlayerLayer, "Player");
            LayerMask.SetLayerName(ProjectileLayer, "PlayerProjectile");

            GameObject player = Build.Object("Dandara");
            // Dandara stays inactive while her components are added and wired, so their Awake and
            // OnEnable run together when she is activated at the end.
            player.SetActive(false);
            player.tag = "Player";
            player.layer = PlayerLayer;
            player.transform.position = position;
            // The rotation is around z in degrees, so 90 turns her "up" to point left of the
            // world's up.
            player.transform.rotation = Quaternion.Euler(0f, 0f, rotation);

            // She never falls: knocked off a surface she floats and slows down until she jumps or lands.
            var body = player.AddComponent<Rigidbody2D>();
            body.isKinematic = true;
            body.gravityScale = 0f;
            body.drag = 3f;
            var collider = player.AddComponent<BoxCollider2D>();
            // The 1.2-tall box is offset up by half its height (0.6), so it spans from her feet
            // (local y 0) to her head (y 1.2).
            collider.size = new Vector2(0.6f, 1.2f);
            collider.offset = new Vector2(0f, 0.6f);
            collider.isTrigger = true;

            Transform raycastOrigin = Build.Object("RaycastOrigin", player.transform).transform;
            // The Jumper casts its cones from here, 0.5 above her feet.
            raycastOrigin.localPosition = new Vector3(0f, 0.5f, 0f);

            // The gun, its primary shot (held Shoot or aim) and its tap shot (a bouncing bullet), before the Jumper so that its
            // recoil reaches the platforms.
            GameObject gunGo = Build.Object("Gun", player.transform);
            gunGo.transform.localPosition = new Vector3(0f, 0.6f, 0f);
            var gun = gunGo.AddComponent<AmmoGun>();
            gun.maxAmmo = 12;
            gun.ammo = 12;
            // Her own object is listed so that her projectiles pass through her.
            gun.objsForProjectilesToIgnore = new[] { player };
            var tapShot = Build.Object("TapShot", gunGo.transform).AddComponent<SecondaryShotStyle>();
            tapShot.projectileToClone = BuildPlayerBullet();
            // With maxAmmo 12, four ammoCosts of 3 fit in a full gun.
            tapShot.ammoCost = 3;
            tapShot.delayToWeapon = 0.3f;
            var primary = Build.Object("PrimaryShot", gunGo.transform).AddComponent<RepeaterStyle>();
            // 5 shots per second is one shot every 0.2.
            primary.shotsPerSecond = 5f;
            primary.projectilePrefab = BuildPlayerProjectile<Projectile>("PlayerShot", 20f, 6f);

            var jumper = player.AddComponent<Jumper>();
            jumper.raycastOrigin = raycastOrigin;
            // Without a target the cone tests angles 0, 5 and 10; with one it tests only 0 and 3.
            jumper.whenNoTarget = new Jumper.RaycastConeData { angles = new[] { 0f, 5f, 10f }, testSymmetricAngles = true };
            jumper.whenHasTarget = new Jumper.RaycastConeData { angles = new[] { 0f, 3f }, testSymmetricAngles = true };
            jumper.jumpSpeed = 30f;
            Build.Set(jumper, "_platformLayers", (LayerMask)(1 << PlatformLayer));

            var health = player.AddComponent<HealthContainer>();
            // HealthContainer's private fields are set by name as strings, so their names must
            // match those fields.
            Build.Set(health, "_maxHealth", 5);
            Build.Set(health, "_alliedToPlayer", true);
            Build.Set(health, "_invincibleTimeAfterDamage", 1f);
            Build.Set(health, "_destroyOnDie", false);

            // The shield (the Shield action): holding it spends ammo and parries the damage that reaches her.
            var shield = player.AddComponent<ShieldController>();
            shield.animator = Build.Object("Shield", player.transform).AddComponent<Animator>();
            shield.ammoCostPerSecond = 1f;
            shield.ammoCostPerDefenseOffset = 1f;
            // The damage multiplier is 0, so the per-defense cost is only the fixed offset of 1.
            shield.ammoCostPerDefenseDamageMultiplier = 0f;

            var parry = player.AddComponent<ParryController>();
            parry.animator = Build.Object("Parry", player.transform).AddComponent<Animator>();

            // Under the gun: a weapon's fire pattern finds its Gun in its parents.
            var weapons = Build.Object("Weapons", gunGo.transform).AddComponent<PlayerWeapons>();
            weapons.availableWeaponSet = ScriptableObject.CreateInstance<AvailableWeaponSet>();
            weapons.availableWeaponSet.weapons = new[]
            {
                BuildWeapon<ShotgunStyle>(StoryEvent.Weapon_Bounce, s => (s.projectileToShoot, s.amountToShoot, s.angleOpening, s.whenToShoot) =
                    (BuildPlayerProjectile<Projectile>("Pellet", 10f, 3f), 3, 60f, ShotgunStyle.When.Begin))
            };

            GameObject inventory = Build.Object("Inventory", player.transform);
            // The health flask is fetched three times with GetComponent before the mana flask is
            // added at 444. Any GetComponent<InventoryItemFlask> on this object returns this first
            // flask.
            inventory.AddComponent<InventoryItemFlask>().flaskType = FlaskController.FlaskType.HealthFlask;
            inventory.GetComponent<InventoryItemFlask>().itemCharacter = Character("HealthFlask", StoryEvent.PU_HealthFlask);
            inventory.GetComponent<InventoryItemFlask>().startingState = new InventoryItem.ItemState { itemMax = 2, itemCount = 2, level = 1 };
            var manaFlask = inventory.AddComponent<InventoryItemFlask>();
            manaFlask.flaskType = FlaskController.FlaskType.ManaFlask;
            manaFlask.itemCharacter = Character("ManaFlask", StoryEvent.PU_ManaFlask);
            manaFlask.startingState = new InventoryItem.ItemState { itemMax = 1, itemCount = 1, level = 1 };
            // The InventoryManager is added after both flasks, on the same object.
            var inventoryManager = inventory.AddComponent<InventoryManager>();

            BuildPlayerSprite(player.transform);

            var controller = player.AddComponent<PlayerController>();
            controller.inventoryManager = inventoryManager;
            shield.player = controller;
            // includeInactive is true because the player is still inactive, and a plain
            // GetComponentInChildren would skip her inactive children.
            shield.animatorBody = player.GetComponentInChildren<DandaraFeedback>(true).GetComponent<Animator>();

            player.SetActive(true);
            return controller;
        }

        // The sprite: DandaraFeedback's animator (with the door and interaction animation events), the aim line, the interact
        // icon, the pose feedback, the flask animations and the vanish.
        private static void BuildPlayerSprite(Transform player)
        {
            GameObject sprite = Build.Object("Sprite", player);
            sprite.SetActive(false);
            var renderer = sprite.AddComponent<SpriteRenderer>();
            var anim = sprite.AddComponent<Animator>();
            anim.DeclareState("Idle", 0f, true);
            // DoorEnter is entered when "Door" equals 2 and fires its end event at 0.5, its full
            // length. It has no next state, unlike DoorLeave (4), which returns to Idle.
            anim.DeclareState("DoorEnter", 0.5f).EnterWhen("Door", 2).AddEvent(0.5f, "OnDoorEnterAnimationEnd");
            anim.DeclareState("DoorLeave", 0.5f).EnterWhen("Door", 4).AddEvent(0.5f, "OnDoorLeaveAnimationEnd").next = "Idle";
            anim.SetDefaultState("Idle");

            var vanish = sprite.AddComponent<SpriteVanish>();
            vanish.toVanish = new[] { new SpriteVanish.VanishedEntity { sprite = renderer } };
            // Only the one renderer vanishes, and no animators are locked.
            vanish.animatorsToLock = new Animator[0];

            var flask = sprite.AddComponent<FlaskController>();
            flask.timeToReallyUseFlask = 0.5f;
            flask.timeLockedByFlask = 0.3f;
            // There is one feedback per FlaskType, matching the two inventory flasks. Each has a
            // trigger name and no VFX prefabs.
            flask.feedbacksOfFlasks = new[]
            {
                new FlaskController.FlaskFeedback { type = FlaskController.FlaskType.HealthFlask, animationTrigger = "TakePotionHealth",
                    vfxs = new InstantiatePrefabsHelper { prefabs = new GameObject[0] }, sfx = new SoundEffect() },
                new FlaskController.FlaskFeedback { type = FlaskController.FlaskType.ManaFlask, animationTrigger = "TakePotionMana",
                    vfxs = new InstantiatePrefabsHelper { prefabs = new GameObject[0] }, sfx = new SoundEffect() }
            };

            var feedback = sprite.AddComponent<DandaraFeedback>();
            feedback.jumperToRotateWhileJumping = sprite.transform;
            feedback.shootingArm = Build.Object("ShootingArm", sprite.transform).transform;
            feedback.flowingScarf = Build.Object("Scarf", sprite.transform).transform;
            feedback.groundVFXOrigin = sprite.transform;
            // Only the sprite's own transform flips on X.
            feedback.toFlip.flippingBodiesX = new[] { sprite.transform };
            feedback.vfxOnJump = PlayerVFX("JumpVFX");
            feedback.vfxOnLand = PlayerVFX("LandVFX");
            feedback.vfxTrail.SetGameObject(PlayerVFX("TrailVFX", sprite.transform));
            feedback.stompParticles.SetGameObject(PlayerVFX("StompVFX", sprite.transform));
            feedback.jumpParticles.SetGameObject(PlayerVFX("JumpParticles", sprite.transform));
            feedback.vfxOnMeditatingInstance = Build.Object("MeditateVFX", sprite.transform).AddComponent<Switchable>();

            // The aim line hangs from the player root, not the sprite, so flipping or rotating the
            // sprite does not move it.
            GameObject aimLine = Build.Object("AimLine", player);
            feedback.aimJumpFeedback.theObject = aimLine.AddComponent<Animator>();
            feedback.aimJumpFeedback.inputTransform = Build.Object("Input", aimLine.transform).transform;
            feedback.aimJumpFeedback.aimTransform = Build.Object("Aim", aimLine.transform).transform;
            feedback.aimJumpFeedback.lockAimTransform = Build.Object("Lock", aimLine.transform).transform;
            feedback.aimJumpFeedback.allAimLine = new[] { aimLine.AddComponent<SpriteRenderer>() };
            feedback.aimJumpFeedback.lineColorNormal = Color.white;
            feedback.aimJumpFeedback.lineColorExtended = Color.yellow;

            // JumperFeedback sits on the player root, next to the Jumper, and its line origins are
            // the root itself.
            feedback.jumperFeedback = player.gameObject.AddComponent<JumperFeedback>();
            feedback.jumperFeedback.jumpPlaceFeedback = Build.Object("JumpPlace", player).transform;
            feedback.jumperFeedback.originOfLineFeedback = player;
            feedback.jumperFeedback.originOfLockLineFeedback = player;
            feedback.jumperFeedback.aimPositionFeedback = Build.Object("AimPosition", player).transform;

            GameObject icon = Build.Object("InteractIcon", sprite.transform);
            // The icon object starts inactive.
            icon.SetActive(false);
            var interact = icon.AddComponent<DandaraInteractFeedback>();
            interact.icon = icon.AddComponent<SpriteRenderer>();
            interact.iconAnimator = icon.AddComponent<Animator>();
            interact.arrow = Build.Sprite("InteractArrow");
            interact.action = RewiredConsts.Action.Interact;
            feedback.interactableFeedback = interact;

            var pose = sprite.AddComponent<DandaraInteractPoseFeedback>();
            // Poses drive the sprite's animator through the "SitDown" and "TurnBack" bools.
            pose.anim = anim;
            pose.poses = new[]
            {
                new DandaraInteractPoseFeedback.Pose { style = IInteractFeedbackStyle.SitDown, animationBool = "SitDown" },
                new DandaraInteractPoseFeedback.Pose { style = IInteractFeedbackStyle.TurnBack, animationBool = "TurnBack" }
            };
            feedback.interactPoseFeedback = pose;

            sprite.SetActive(true);
        }

        private static GameObject PlayerVFX(string name, Transform parent = null)
        {
            GameObject go = Build.Object(name, parent);
            // An empty vfxs array leaves the system with nothing to play. With no parent given,
            // the object is a root.
            go.AddComponent<VFXSystem>().vfxs = new VFXSystem.VFXandTimes[0];
            return go;
        }

        // The tap shot's bullet: a prefab the pool clones.
        private static ShootableRigidbody BuildPlayerBullet()
        {
            GameObject bullet = PlayerLoop.CreatePrefab("PlayerBullet");
            // The bullet is on the projectile layer, which is outside the Jumper's platform mask
            // of 256.
            bullet.layer = ProjectileLayer;
            var body = bullet.AddComponent<Rigidbody2D>();
            // Unlike Dandara's body, the bullet's Rigidbody2D is not kinematic, only weightless,
            // so the initial impulse of 10 moves it.
            body.gravityScale = 0f;
            bullet.AddComponent<CircleCollider2D>().radius = 0.2f;
            var shot = bullet.AddComponent<ShootableRigidbody>();
            shot.initialImpulseOnShoot = 10f;
            return shot;
        }

        // A character named by its story event: name ID = the event, info ID = the event + ".Info".
        private static DialogueCharacter Character(string name, StoryEvent storyEvent)
        {
            var character = ScriptableObject.CreateInstance<DialogueCharacter>();
            character.name = name;
            character.storyEvent = storyEvent;
            character.characterNameID = storyEvent.ToString();
            // Concatenation uses the enum's name, so PU_HealthFlask gives "PU_HealthFlask.Info".
            character.characterInfoID = storyEvent + ".Info";
            return character;
        }

        /// <summary>A surface Dandara lands on: a Platform whose collider child (on the platform layer) spans size around
        /// position, turned by rotation degrees.</summary>
        public static Platform BuildPlatform(string name, Vector2 position, Vector2 size, float rotation = 0f, Transform parent = null)
        {
            GameObject go = Build.Object(name, parent);
            go.transform.position = position;
            go.transform.rotation = Quaternion.Euler(0f, 0f, rotation);
            var platform = go.AddComponent<Platform>();
            GameObject surface = Build.Object(name + "Collider", go.transform);
            // Only the collider child is on layer 8, which is what the Jumper's raycasts hit. Its
            // size is in local space, so the parent's rotation turns it.
            surface.layer = PlatformLayer;
            surface.AddComponent<BoxCollider2D>().size = size;
            return platform;
        }
    }
}
