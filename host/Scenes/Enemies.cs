// Scene content for the enemies' rooms: walkers and surface-jumping enemies as their prefabs hold them, the HUD's boss
// health bar (a HUDBossInfo with its fill bar, filled through HUDManager.bossHealthInfo), and the boss General with its
// hands (scene objects it hides and clones) and its hidden head.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        private static LayerMask PlatformMask { get { return 1 << PlatformLayer; } }

        private static GameObject Hidden(string name, Vector2 at, Transform parent = null)
        {
            GameObject go = Build.Object(name, parent);
            go.SetActive(false);
            go.transform.position = at;
            return go;
        }

        private static Rigidbody2D KinematicBody(GameObject go)
        {
            var body = go.AddComponent<Rigidbody2D>();
            body.isKinematic = true;
            body.gravityScale = 0f;
            return body;
        }

        /// <summary>The managers a room's player talks to: saves, the game manager, the object pool and the input mode.</summary>
        public static void BuildRoomManagers()
        {
            GameObject save = Hidden("SaveManager", Vector2.zero);
            save.AddComponent<SaveManager>().icon = Build.Object("SaveIcon").AddComponent<Image>();
            save.SetActive(true);
            Build.Object("GameManager").AddComponent<GameManager>();
            Build.Object("ObjectPoolingManager").AddComponent<ObjectPoolingManager>();
            var inputMode = Build.Object("InputModeManager").AddComponent<Dandara.Input.InputModeManager>();
            inputMode.touchScreenController = Build.Object("TouchScreen");
            inputMode.mouseScreenController = Build.Object("MouseScreen");
        }

        /// <summary>A room to fight in: the managers the player talks to, a floor at y=0 and a ceiling at y=6 (20 wide, walls
        /// at x=±10.25), and Dandara standing on the floor at x=0.</summary>
        public static PlayerController BuildArena()
        {
            BuildRoomManagers();
            BuildPlatform("Floor", new Vector2(0f, -0.25f), new Vector2(20f, 0.5f));
            BuildPlatform("Ceiling", new Vector2(0f, 6.25f), new Vector2(20f, 0.5f));
            BuildPlatform("LeftWall", new Vector2(-10.25f, 3f), new Vector2(0.5f, 7f));
            BuildPlatform("RightWall", new Vector2(10.25f, 3f), new Vector2(0.5f, 7f));
            return BuildPlayer(new Vector2(0f, 0.05f));
        }

        /// <summary>A gun turret (on go, which the caller activates) that fires 2 bullets a second at the player within range.</summary>
        public static AIGun_Basic AddTurret(GameObject go, float range)
        {
            GameObject bullet = PlayerLoop.CreatePrefab("EnemyBullet");
            KinematicBody(bullet);
            bullet.AddComponent<CircleCollider2D>().isTrigger = true;
            var projectile = bullet.AddComponent<Projectile>();
            projectile.speed = 15f;
            bullet.AddComponent<HealthChanger>();
            go.AddComponent<Gun>();
            var repeater = Build.Object("Repeater", go.transform).AddComponent<RepeaterStyle>();
            repeater.shotsPerSecond = 2f;
            repeater.projectilePrefab = projectile;
            var ai = go.AddComponent<AIGun_Basic>();
            ai.shootStyle = AIGun_Basic.ShootStyle.WhenHasTarget;
            ai.maxDistanceAllStyles = range;
            return ai;
        }

        /// <summary>A walker that crawls on the platforms (on go, which the caller activates).</summary>
        public static Walker AddWalker(GameObject go, float fallSpeed = 1f)
        {
            KinematicBody(go);
            var walker = go.AddComponent<Walker>();
            walker.groundSpeed = 2f;
            walker.minWallDistance = 0.3f;
            walker.stepDownHeight = 0.5f;
            walker.stepUpHeight = 0.2f;
            walker.fallSpeedStart = fallSpeed;
            walker.fallMaxSpeed = 10f;
            Build.Set(walker, "_platformLayers", PlatformMask);
            return walker;
        }

        /// <summary>An enemy that jumps between the platforms (on go, which the caller activates); its AI is added apart.</summary>
        public static JumperEnemy AddJumperEnemy(GameObject go)
        {
            KinematicBody(go);
            var jumper = go.AddComponent<JumperEnemy>();
            jumper.raycastOrigin = Build.Object("RaycastOrigin", go.transform).transform;
            jumper.raycastOrigin.localPosition = new Vector3(0f, 0.3f);
            jumper.framesToSkip = 30;
            jumper.jumpSpeed = 20f;
            Build.Set(jumper, "_platformLayers", PlatformMask);
            return jumper;
        }

        /// <summary>The boss bar under the HUD canvas, off until a boss shows its health.</summary>
        public static HUDBossInfo BuildBossBar(HUDManager hud)
        {
            GameObject go = Build.Object("BossBar", hud.transform, typeof(RectTransform));
            go.SetActive(false);
            var info = go.AddComponent<HUDBossInfo>();
            GameObject fill = Build.Object("BossBarFill", go.transform, typeof(RectTransform));
            info.fillBar = fill.AddComponent<HUDFillBar>();
            info.fillBar.fillImg = fill.AddComponent<Image>();
            info.fillBar.borderArea = go.GetComponent<RectTransform>();
            info.activatedWhenOn = new[] { fill };
            go.SetActive(true);
            hud.bossHealthInfo = info;
            return info;
        }

        /// <summary>A hand of the General: its Switchable turns the slam AI on; it slams along its up into a platform.</summary>
        private static Switchable GeneralHand(string name)
        {
            GameObject go = Hidden(name, Vector2.zero);
            KinematicBody(go);
            var hand = go.AddComponent<AI_Boss_GeneralHand>();
            hand.enabled = false;
            hand.whatToSwitchWith = Build.Object("Glow", go.transform).AddComponent<Switchable>();
            hand.damageDealer = Build.Object("Damage", go.transform);
            hand.directionFeedback = Build.Object("Arrow", go.transform);
            hand.platform = Build.Object("Palm", go.transform).AddComponent<Platform>();
            hand.groundLayer = PlatformMask;
            hand.waitingTime = 0.2f;
            hand.warningTime = 0.1f;
            hand.hitSpeed = 60f;
            hand.afterTime = 0.2f;
            hand.backTweenTime = 0.2f;
            hand.finalAttack = go.AddComponent<AI_Single_Simple>();
            hand.finalAttack.enabled = false;
            var main = go.AddComponent<Switchable>();
            main.enabledWhenOn = new Behaviour[] { hand };
            hand.handMainSwitchable = main;
            go.SetActive(true);
            return main;
        }

        /// <summary>The General ("Boss"-tagged, 9 health, inactive: the caller activates it): an intro clip whose event ends
        /// the intro, two hands, the hidden head that screams wisps and fires lasers, the third-phase, final and map switchables.</summary>
        public static AI_Boss_General BuildGeneral(Vector2 at, StoryEvent killEvent, StoryEvent storyEvent)
        {
            GameObject go = Hidden("General", at);
            go.tag = "Boss";
            KinematicBody(go);
            go.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
            var animator = go.AddComponent<Animator>();
            animator.DeclareState("Intro", 0.5f).AddEvent(0.5f, "EndIntro");
            animator.DeclareState("Death", 1f);
            var health = go.AddComponent<BossHealthContainer>();
            Build.Set(health, "_maxHealth", 9);
            Build.Set(health, "_destroyOnDie", false); // the General plays its death and destroys itself
            health.killEvent = killEvent;
            var general = go.AddComponent<AI_Boss_General>();
            general.bossStoryEvent = storyEvent;
            general.animatorForFirstPhase = general.deathAnimator = animator;
            general.theFirstPhase = Build.Object("FirstPhaseRoom");
            general.leftHand = GeneralHand("LeftHand");
            general.rightHand = GeneralHand("RightHand");
            general.spawnRectangle = new Rect(at.x - 3f, at.y - 0.5f, 6f, 2f);
            general.numberOfHandsPerAttack = 1;
            general.minTimeForHandAttack = 0.2f;
            general.maxTimeForHandAttack = 0.4f;
            general.extraTimeForRightHandAttack = 0f;
            general.betweenAttacksDelay = 0.3f;
            general.quickFlash = general.fadeTeleport = general.theLastFadeOut = go.AddComponent<ScreenFXController>();
            general.transitionAnimator = Hidden("Transition", at).AddComponent<Animator>();
            general.thirdPhaseSwitchable = Hidden("ThirdPhase", at).AddComponent<Switchable>();
            general.finalSwitchable = Hidden("Final", at).AddComponent<Switchable>();
            general.mapSwitchable = Hidden("Map", at).AddComponent<Switchable>();
            general.deactivateWhenLastHit = new GameObject[0];
            general.timeForTransition = 1f;
            general.timeForDeathAnimation = 1f;

            GameObject headRoot = Hidden("Head", at, go.transform);
            general.head = headRoot.transform;
            GameObject unhidden = Build.Object("UnHidden", headRoot.transform);
            var head = unhidden.AddComponent<AI_Boss_GeneralHead>();
            head.body = KinematicBody(unhidden);
            head.mainSwitchable = Build.Object("HeadOn", unhidden.transform).AddComponent<Switchable>();
            Build.Set(head, "interactableSwitchable", Build.Object("HeadHittable", unhidden.transform).AddComponent<Switchable>());
            head.gunObject = Build.Object("Lasers", unhidden.transform);
            head.appearingVFX = Build.Object("AppearVFX", unhidden.transform).AddComponent<VFX>();
            head.animator = unhidden.AddComponent<Animator>();
            head.possibleTweenRect = general.spawnRectangle;
            head.circleTweenAwayFromPlayer = new Circle { center = at + new Vector2(0f, 0.5f), radius = 2f };
            head.movementEase = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            head.appearingDelaySeconds = 0.3f;
            head.appearingVFXTime = 0.1f;
            head.movementDuration = 0.2f;
            head.amountOfMovements = 1;
            head.amountOfAttacksGivenPerAppearence = 1;
            head.timeWhileMakingEnemies = 0.4f;
            head.enemiesCreated = 2;
            head.timeWhileShooting = 0.3f;
            head.wispPrefab = head.wispPrefabHard = PlayerLoop.CreatePrefab("Wisp").AddComponent<CreateWalkerOnCollision>();
            head.whereCreateThemFrom = Build.Object("Mouth", unhidden.transform).transform;
            return general;
        }
    }
}
