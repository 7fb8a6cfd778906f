/*
 * Builds small game scenes in code and drives Dandara through simulated axes and buttons, checking
 * jumping, shooting, money, interaction, locking, flasks, the shield, reactive platforms, the jump
 * boost area and the health HUD. PlayerTests builds one room per test in its constructor: input
 * definitions, the room managers, a floor whose top is at y=0, a ceiling whose underside is at
 * y=6, and the player just above the floor. PlayerRoomTests instead assembles the save,
 * transition, game and map managers around a registered scene, so the death flow reloads a real
 * room. Both clear the static list of health containers so that one test's containers do not reach
 * the next.
 */
using Host;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using A = RewiredConsts.Action;

namespace Dandara.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the constructor rebuilds the room every time.
    /// </summary>
    public class PlayerTests : EngineTest
    {
        /// <summary>
        /// The player built by the constructor; her Jumper is cached beside her because most tests
        /// query it.
        /// </summary>
        private readonly PlayerController _player;
        private readonly Jumper _jumper;

        // A room of the game scene: the managers the player talks to, a floor at y=0, a ceiling at y=6, and Dandara on the floor.
        public PlayerTests()
        {
            GameScenes.DefineInput();
            GameScenes.BuildRoomManagers();
            // The floor is centred at y=-0.25 and is 0.5 tall, so it spans -0.5 to 0 and its
            // surface is at y=0. The ceiling at 6.25 spans 6 to 6.5, which puts its underside at
            // y=6, the height the aim tests expect.
            GameScenes.BuildPlatform("Floor", new Vector2(0f, -0.25f), new Vector2(20f, 0.5f));
            GameScenes.BuildPlatform("Ceiling", new Vector2(0f, 6.25f), new Vector2(20f, 0.5f));
            // She is placed 0.05 above the floor surface; after the two frames below, the first
            // test expects her grounded at y≈0.
            _player = GameScenes.BuildPlayer(new Vector2(0f, 0.05f));
            _jumper = _player.GetComponent<Jumper>();
            Frames(2);
        }

        public override void Dispose()
        {
            // The health container list is static and outlives the test, so it is cleared before
            // base disposal to keep this test's player health out of the next test.
            HealthContainer.allHealthContainers.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Sets both axes of one stick for player 0. The values stay until the next call, so
        /// Aim(..., 0, 0) is how a test lets go of the stick.
        /// </summary>
        private static void Aim(int horizontal, int vertical, float x, float y)
        {
            ReInput.SetAxis(0, horizontal, x);
            ReInput.SetAxis(0, vertical, y);
        }

        [Fact]
        public void AimShowsTargetAndReleaseJumpsToTheSurface()
        {
            Assert.True(_jumper.IsGrounded());
            Assert.Equal(0f, _player.transform.position.y, 2);

            // Aiming straight up puts the target on the ceiling's underside at y=6.
            Aim(A.JumpAimHorizontal, A.JumpAimVertical, 0f, 1f);
            Frames(2);
            Assert.True(_jumper.IsAiming());
            Assert.True(_jumper.IsJumpTargeted());
            Assert.Equal(6f, _jumper.JumpTarget.position.y, 1);

            // Letting go of the aim stick performs the jump. After 60 frames she is on the ceiling
            // upside down, so her up vector points to -y.
            Aim(A.JumpAimHorizontal, A.JumpAimVertical, 0f, 0f);
            Frames(60);
            Assert.True(_jumper.IsGrounded());
            Assert.False(_jumper.IsMoving());
            Assert.Equal(6f, _player.transform.position.y, 1);
            Assert.Equal(-1f, _player.transform.up.y, 2);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void NoTargetNoJump()
        {
            Aim(A.JumpAimHorizontal, A.JumpAimVertical, 0.966f, 0.259f); // the ceiling is out of reach this low
            Frames(2);
            Assert.True(_jumper.IsAiming());
            Assert.False(_jumper.IsJumpTargeted());
            // Releasing with no target must not move her: she stays grounded at x=0.
            Aim(A.JumpAimHorizontal, A.JumpAimVertical, 0f, 0f);
            Frames(30);
            Assert.True(_jumper.IsGrounded());
            Assert.Equal(0f, _player.transform.position.x, 2);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void FluctuateKnocksHerOffAndSheCanStillJumpBackToASurface()
        {
            var area = new GameObject("Fluctuate");
            // The trigger sits at the origin, overlapping her, for three frames before it is
            // destroyed.
            area.AddComponent<BoxCollider2D>().isTrigger = true;
            area.AddComponent<FluctuateOnTrigger>();
            Frames(3);
            Object.Destroy(area);
            Frames(10);
            // Ten frames after the area is gone she is airborne and above y=0.5.
            Assert.False(_jumper.IsGrounded());
            Assert.True(_player.transform.position.y > 0.5f);
            Seconds(3f); // she neither falls nor drifts away
            Assert.InRange(_player.transform.position.y, 0.5f, 3f);

            // Aiming down while airborne still finds the floor, and releasing lands her back at
            // y=0.
            Aim(A.JumpAimHorizontal, A.JumpAimVertical, 0f, -1f);
            Frames(2);
            Aim(A.JumpAimHorizontal, A.JumpAimVertical, 0f, 0f);
            Frames(60);
            Assert.True(_jumper.IsGrounded());
            Assert.Equal(0f, _player.transform.position.y, 1);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void MoneyIsSpentOnlyWhenThereIsEnoughAndIsSaved()
        {
            int shown = -1;
            _player.OnMoneyChange += m => shown = m;
            // AddMoney returns the total after adding.
            Assert.Equal(30, _player.AddMoney(30));
            // 31 is more than the 30 she holds, so nothing is spent. Spending 10 then leaves 20,
            // which both the change event and the saved player state report.
            Assert.False(_player.SpendMoney(31));
            Assert.True(_player.SpendMoney(10));
            Assert.Equal(20, shown);
            Assert.Equal(20, ((PlayerController.PlayerState)SaveManager.instance.Get(PlayerController.SAVE_ID_PLAYER_STATE)).money);
        }

        [Fact]
        public void GunFiresWhereThePlayerAimsAndTheTapShotSpendsAmmo()
        {
            // Holding the shoot stick to the right fires one primary projectile with an aim
            // direction of +x.
            Aim(A.ShootAimHorizontal, A.ShootAimVertical, 1f, 0f);
            Frames(2);
            Assert.True(_player.Gun.IsFiring());
            Assert.Equal(1f, _player.Gun.AimDirection.x, 2);
            Assert.Single(Object.FindObjectsOfType<Projectile>()); // her primary shot
            // Centring the stick stops the firing.
            Aim(A.ShootAimHorizontal, A.ShootAimVertical, 0f, 0f);
            Frames(2);
            Assert.False(_player.Gun.IsFiring());

            int shots = 0;
            _player.Gun.OnSecondaryShot += g => shots++;
            // One tap of the secondary button gives one secondary shot within 20 frames and leaves
            // the gun at 9 ammo; the bullet it spawns is found past x=1.
            ReInput.TapButton(0, A.ShootSecondary);
            Frames(20);
            Assert.Equal(1, shots);
            Assert.Equal(9f, _player.Gun.ammo, 2);
            var bullet = Object.FindObjectOfType<ShootableRigidbody>();
            Assert.NotNull(bullet);
            Assert.True(bullet.transform.position.x > 1f);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void TapShotWithoutEnoughAmmoFails()
        {
            // Two ammo is not enough for a secondary shot, so the tap raises the not-enough-ammo
            // event once, spends nothing and spawns no bullet.
            _player.Gun.ammo = 2f;
            int failed = 0;
            _player.Gun.OnNotEnoughAmmo += g => failed++;
            ReInput.TapButton(0, A.ShootSecondary);
            Frames(2);
            Assert.Equal(1, failed);
            Assert.Equal(2f, _player.Gun.ammo, 2);
            Assert.Null(Object.FindObjectOfType<ShootableRigidbody>());
        }

        [Fact]
        public void InReachTheIconShowsAndTheInteractActionInteracts()
        {
            var chestGo = new GameObject("Chest");
            // The object stays inactive while its components are added and configured, so Unity
            // defers their Awake and OnEnable until SetActive(true), when interactStyle and the
            // listeners are already set. Later objects in these tests are built the same way.
            chestGo.SetActive(false);
            chestGo.transform.position = new Vector3(3f, 0.5f, 0f);
            chestGo.AddComponent<BoxCollider2D>().isTrigger = true;
            var chest = chestGo.AddComponent<Interactable>();
            chest.interactStyle = IInteractFeedbackStyle.SitDown;
            int opened = 0, touched = 0;
            chest.onInteract.AddListener(() => opened++);
            chest.onTouched.AddListener(() => touched++);
            chestGo.SetActive(true);
            var icon = _player.GetComponentInChildren<DandaraInteractFeedback>(true);
            var anim = _player.GetComponentInChildren<DandaraFeedback>().GetComponent<Animator>();

            // At x=3 the chest is out of reach: Interact does nothing and the icon stays hidden.
            ReInput.TapButton(0, A.Interact);
            Frames(2);
            Assert.Equal(0, opened);
            Assert.False(icon.gameObject.activeSelf);

            // Moved to x=0.2, the chest overlaps her: onTouched fires once, it becomes her current
            // interactable and the icon shows. Interact then opens it and sets the SitDown
            // animator flag that matches its interact style.
            chestGo.transform.position = new Vector3(0.2f, 0.5f, 0f);
            Frames(3);
            Assert.Equal(1, touched);
            Assert.Same(chest, _player.GetInteractable());
            Assert.True(icon.gameObject.activeSelf);
            ReInput.TapButton(0, A.Interact);
            Frames(2);
            Assert.Equal(1, opened);
            Assert.True(anim.GetBool("SitDown"));

            // Disabling the chest clears her current interactable and hides the icon.
            chestGo.SetActive(false);
            Frames(2);
            Assert.Null(_player.GetInteractable());
            Assert.False(icon.gameObject.activeSelf);

            // A fresh powerup chest: she turns her back to open it, though opening uses it up.
            GameScenes.BuildPowerupManager(new[] { 100 }, (StoryEvent.PU_Health, 2, true, false));
            var boxGo = new GameObject("PowerupChest");
            boxGo.SetActive(false);
            boxGo.transform.position = new Vector3(0.2f, 0.5f, 0f);
            boxGo.AddComponent<BoxCollider2D>().isTrigger = true;
            boxGo.AddComponent<DramaticZoomController>();
            // This chest saves PU_Health, the same story event just given to the powerup manager.
            boxGo.AddComponent<ZoomAndFunctionChest>().savingStoryEvent = StoryEvent.PU_Health;
            boxGo.SetActive(true);
            Frames(3);
            ReInput.TapButton(0, A.Interact);
            Frames(2);
            Assert.True(anim.GetBool("TurnBack"));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void LockedPlayerIgnoresInputAndUnlockRaisesItsEvents()
        {
            // The proxy locks under its own id, Cutscene, while the direct lock below uses
            // Dialogue.
            var proxy = new GameObject("Proxy").AddComponent<PlayerProxy>();
            proxy.lockID = "Cutscene";
            var onUnlock = new GameObject("OnUnlock").AddComponent<OnPlayerUnlock>();
            int unlocked = 0;
            onUnlock.AddListenerToEvent(() => unlocked++);
            string lockedBy = null;
            _player.OnLock += id => lockedBy = id;
            Frames(1);

            // She is locked twice through the proxy and once directly. OnLock reports the direct
            // lock's id, and the held aim is ignored while she is locked.
            proxy.LockPlayer();
            proxy.LockPlayer();
            _player.Lock("Dialogue", true, true);
            Assert.Equal("Dialogue", lockedBy);
            Aim(A.JumpAimHorizontal, A.JumpAimVertical, 0f, 1f);
            Frames(2);
            Assert.False(_jumper.IsAiming());

            // Removing the proxy's lock is not enough while the Dialogue lock remains: she is
            // still locked and no unlock event fires.
            proxy.UnlockPlayer();
            Frames(2);
            Assert.True(_player.IsLocked());
            Assert.Equal(0, unlocked);
            // The second Unlock of the same id raises no second event, so the count stays at 1.
            // The proxy's two locks were cleared by one unlock, so repeated locks under one id do
            // not stack. The aim still held from earlier takes effect once she is free.
            _player.Unlock("Dialogue");
            _player.Unlock("Dialogue");
            Frames(2);
            Assert.False(_player.IsLocked());
            Assert.Equal(1, unlocked);
            Assert.True(_jumper.IsAiming());
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void AnimatorFollowsTheJumperState()
        {
            var anim = _player.GetComponentInChildren<DandaraFeedback>().GetComponent<Animator>();
            // Aiming up sets Aiming and JumpTargeted. Releasing starts the jump, which sets Moving
            // and clears Aiming; after landing, Moving clears and Grounded is set.
            Aim(A.JumpAimHorizontal, A.JumpAimVertical, 0f, 1f);
            Frames(2);
            Assert.True(anim.GetBool("Aiming"));
            Assert.True(anim.GetBool("JumpTargeted"));
            Aim(A.JumpAimHorizontal, A.JumpAimVertical, 0f, 0f);
            Frames(2);
            Assert.True(anim.GetBool("Moving"));
            Assert.False(anim.GetBool("Aiming"));
            Frames(60);
            Assert.False(anim.GetBool("Moving"));
            Assert.True(anim.GetBool("Grounded"));
            // Aiming the gun left gives PushX a non-zero value.
            Aim(A.ShootAimHorizontal, A.ShootAimVertical, -1f, 0f);
            Frames(2);
            Assert.NotEqual(0f, anim.GetFloat("PushX"));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void FlaskHealsCountsDownAndRefillsToMax()
        {
            // Damage of 3 leaves 2, so she starts at 5 health.
            var flask = _player.inventoryManager.GetItem(StoryEvent.PU_HealthFlask);
            _player.Health.Change(3, HealthEffectType.UnparriableDamage);
            Assert.Equal(2, _player.Health.GetCurrentHealth());

            // Drinking locks her. A second later she is free with 4 health (2 + 2) and one health
            // flask left.
            ReInput.TapButton(0, A.HealthFlask);
            Frames(2);
            Assert.True(_player.IsLocked());
            Seconds(1f);
            Assert.False(_player.IsLocked());
            Assert.Equal(4, _player.Health.GetCurrentHealth());
            Assert.Equal(1, flask.ItemCount());

            // From zero ammo, a mana flask refills the gun to 12. Using a second one leaves none,
            // so she started with two.
            _player.Gun.ammo = 0f;
            ReInput.TapButton(0, A.ManaFlask);
            Seconds(1f);
            Assert.Equal(12f, _player.Gun.ammo, 2);
            ReInput.TapButton(0, A.ManaFlask);
            Seconds(1f);
            Assert.Equal(0, _player.inventoryManager.GetItem(StoryEvent.PU_ManaFlask).ItemCount());

            // RestoreStatus refills the health flasks to two and her health to 5.
            new GameObject("Proxy").AddComponent<PlayerProxy>().RestoreStatus();
            Assert.Equal(2, flask.ItemCount());
            Assert.Equal(5, _player.Health.GetCurrentHealth());
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void HoldingTheShieldParriesDamageAndSpendsAmmo()
        {
            var shield = _player.GetComponent<ShieldController>();
            // Holding the shield with ammo makes her defend and parry-locks her. A 2-point hit is
            // then parried: health stays at 5 and some ammo is spent.
            ReInput.SetButton(0, A.Shield, true);
            Frames(2);
            Assert.True(shield.IsDefending);
            Assert.True(_player.GetComponent<ParryController>().IsParryLocked());
            _player.Health.Change(2, HealthEffectType.Damage);
            Frames(1);
            Assert.Equal(5, _player.Health.GetCurrentHealth());
            Assert.True(_player.Gun.ammo < 11.1f);
            // After release and the invincibility window, the same 2-point hit lands: 5 - 2 = 3.
            ReInput.SetButton(0, A.Shield, false);
            Seconds(1.1f); // the invincibility after a hit
            Assert.False(shield.IsDefending);
            _player.Health.Change(2, HealthEffectType.Damage);
            Assert.Equal(3, _player.Health.GetCurrentHealth());

            // With no ammo, holding the shield does not defend.
            _player.Gun.ammo = 0f;
            ReInput.SetButton(0, A.Shield, true);
            Frames(2);
            Assert.False(shield.IsDefending);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void LandingOnAReactivePlatformPushesIt()
        {
            // Centred at y=3 and 0.5 tall, the block's underside is at 2.75, below the ceiling at
            // 6, so a straight-up jump lands under it.
            var block = GameScenes.BuildPlatform("Block", new Vector2(0f, 3f), new Vector2(3f, 0.5f));
            block.gameObject.SetActive(false);
            var body = block.gameObject.AddComponent<Rigidbody2D>();
            // With no gravity on the body, any upward velocity comes from her landing.
            body.gravityScale = 0f;
            block.gameObject.AddComponent<RigidbodyReactivePlatform>().platformRigidbody = body;
            block.gameObject.SetActive(true);

            Aim(A.JumpAimHorizontal, A.JumpAimVertical, 0f, 1f);
            Frames(2);
            Aim(A.JumpAimHorizontal, A.JumpAimVertical, 0f, 0f);
            Frames(30);
            // Her current platform is the block, and its body moves upward from the landing push.
            Assert.Same(block, _jumper.currentPlatform);
            Assert.True(body.velocity.y > 0f);

            // a rotater pushed hard at its edge turns by its move amount, a half turn to 180 degrees each time
            var rotaterGo = GameScenes.BuildPlatform("Rotater", new Vector2(10f, 0f), new Vector2(3f, 0.5f)).gameObject;
            rotaterGo.SetActive(false);
            var rotater = rotaterGo.AddComponent<RotaterPlatform>();
            rotater.toRotateMove = rotater.toRotateBump = rotaterGo.transform;
            rotater.moveAmount = 180f;
            rotaterGo.SetActive(true);
            // The platform spans x=8.5 to 11.5, so a downward force at x=11.5 presses its edge.
            // After 30 frames it has turned 180 degrees. A second push turns it another 180, to
            // 360, which DeltaAngle reads as 0.
            rotater.ApplyForce(new Vector2(0f, -100f), new Vector2(11.5f, 0f));
            Frames(30);
            Assert.Equal(180f, rotaterGo.transform.localRotation.eulerAngles.z, 3);
            rotater.ApplyForce(new Vector2(0f, -100f), new Vector2(11.5f, 0f));
            Frames(30);
            Assert.Equal(0f, Mathf.DeltaAngle(0f, rotaterGo.transform.localRotation.eulerAngles.z), 3);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void StoneOfCreationAreaBoostsTheJumpOnceItsStoneIsFound()
        {
            // Holds the PU_Stone_Creation event that is unlocked partway through the test.
            new GameObject("StoryManager").AddComponent<StoryManager>();
            GameScenes.BuildPlatform("Wall", new Vector2(14f, 1.5f), new Vector2(0.5f, 4f)); // 13 away: only a boosted jump reaches
            var areaGo = new GameObject("StoneOfCreation");
            areaGo.SetActive(false);
            areaGo.AddComponent<BoxCollider2D>().isTrigger = true;
            // A 4 by 4 trigger at the origin, so she starts inside it.
            areaGo.GetComponent<BoxCollider2D>().size = new Vector2(4f, 4f);
            areaGo.AddComponent<StoneOfCreationArea>();
            areaGo.SetActive(true);
            Frames(2);
            // Before the event is unlocked, aiming toward the wall finds no target.
            Aim(A.JumpAimHorizontal, A.JumpAimVertical, 0.978f, 0.208f);
            Frames(2);
            Assert.False(_jumper.IsJumpTargeted());
            Aim(A.JumpAimHorizontal, A.JumpAimVertical, 0f, 0f);
            Frames(2);

            StoryManager.instance.UnlockEvent(StoryEvent.PU_Stone_Creation);
            // The area is moved out and back so she enters it again after the unlock. Her maximum
            // jump distance is then the boosted one, and the wall becomes a target.
            areaGo.transform.position = new Vector3(50f, 0f, 0f); // walk out and back in
            Frames(2);
            areaGo.transform.position = Vector3.zero;
            Frames(2);
            Assert.Equal(_jumper.maxJumpDistanceBoosted, _jumper.GetMaximumDistance());
            Aim(A.JumpAimHorizontal, A.JumpAimVertical, 0.978f, 0.208f);
            Frames(2);
            Assert.True(_jumper.IsJumpTargeted());
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void HealthHudShowsOneOnIconPerHealthPoint()
        {
            // The HUD is kept inactive until its icon prefab field is set.
            var icon = PlayerLoop.CreatePrefab("HealthIcon").AddComponent<Switchable>();
            var hudGo = new GameObject("HUDHealth");
            hudGo.SetActive(false);
            hudGo.AddComponent<HUDHealth>().healthImgPrefab = icon;
            hudGo.SetActive(true);
            Frames(2);
            // There is one icon per health point, so 5 at full health. After 2 damage the first
            // three icons are on and the last two are off.
            var icons = hudGo.GetComponentsInChildren<Switchable>();
            Assert.Equal(5, icons.Length);
            _player.Health.Change(2, HealthEffectType.UnparriableDamage);
            Frames(2);
            Assert.Equal(new[] { true, true, true, false, false }, System.Array.ConvertAll(icons, x => x.IsOn(true)));
            Assert.Empty(PlayerLoop.exceptions);
        }
    }
}

namespace Dandara.Tests
{
    // The game scene with its rooms: GameManager starts the saved room through the transitions and the map, the player
    // spawns at the room's camp; dying goes through the same flow.
    public class PlayerRoomTests : EngineTest
    {
        /// <summary>
        /// Set by StartInRoom, which every test here calls first.
        /// </summary>
        private PlayerController _player;

        /// <summary>
        /// Lives and money go into the saved player state before the GameManager is created; the
        /// one-second wait at the end lets the game start Room1.
        /// </summary>
        private void StartInRoom(int lives, int money)
        {
            // Cleared first because the list is static and a previous test may have left
            // containers in it.
            HealthContainer.allHealthContainers.Clear();
            GameScenes.DefineInput();
            // This callback builds Room1 whenever the scene loads: a floor at y=0 and a camp spawn
            // point at x=3, where the player is expected to appear.
            SceneManager.RegisterScene("Room1", () =>
            {
                GameScenes.BuildPlatform("Floor", new Vector2(0f, -0.25f), new Vector2(20f, 0.5f));
                var camp = new GameObject("Camp").AddComponent<SpawnPoint>();
                camp.spawnID = SpawnID.Camp;
                camp.transform.position = new Vector3(3f, 0.05f, 0f);
            });

            var save = new GameObject("SaveManager");
            // Kept inactive until the icon is set, like the managers built after it.
            save.SetActive(false);
            save.AddComponent<SaveManager>().icon = new GameObject("SaveIcon").AddComponent<Image>();
            save.SetActive(true);
            SaveManager.instance.Set(PlayerController.SAVE_ID_PLAYER_STATE, new PlayerController.PlayerState { lives = lives, money = money });

            var transitions = new GameObject("ScreenTransitionManager");
            transitions.SetActive(false);
            var manager = transitions.AddComponent<ScreenTransitionManager>();
            // Four transitions, one per style, each with its own black screen and assigned to the
            // manager's field of the same name. Each takes 0.1 s to fade in, 0.1 s on black and
            // 0.1 s to fade out, 0.3 s in all, well inside the one-second waits of the tests.
            foreach (string style in new[] { "_gameOverTransition", "_doorTransition", "_deadTransition", "_sleepTransition" })
            {
                var t = transitions.AddComponent<Transition>();
                Build.Set(t, "_blackScreen", new GameObject("Black" + style).AddComponent<CanvasGroup>());
                Build.Set(t, "_fadeInTime", 0.1f);
                Build.Set(t, "_timeOnBlack", 0.1f);
                Build.Set(t, "_fadeOutTime", 0.1f);
                Build.Set(manager, style, t);
            }
            transitions.SetActive(true);

            new GameObject("ObjectPoolingManager").AddComponent<ObjectPoolingManager>();
            new GameObject("AnalyticsManager").AddComponent<Dandara.Analytics.AnalyticsManager>();
            new GameObject("GameManager").AddComponent<GameManager>();
            // She is built at x=0; the later x=3 shows she was moved to the camp.
            _player = GameScenes.BuildPlayer(new Vector2(0f, 0.05f));

            var mapGo = new GameObject("MapManager", typeof(RectTransform));
            mapGo.SetActive(false);
            mapGo.AddComponent<Switchable>();
            var mapManager = mapGo.AddComponent<MapManager>();
            mapManager.scrollRect = new GameObject("Scroll", typeof(RectTransform)).AddComponent<ScrollRect>();
            // The map has a single room whose main scene is Room1 and which is also the initial
            // room, so starting the game leads into Room1.
            var map = Build.Object("Map", mapGo.transform, typeof(RectTransform)).AddComponent<Map>();
            map.changeOrderContainer = (RectTransform)map.transform;
            map.mapContent = (RectTransform)Build.Object("Content", map.transform, typeof(RectTransform)).transform;
            var room = Build.Object("Room1", map.transform, typeof(RectTransform)).AddComponent<MapRoom>();
            Build.Set(room, "_mainScene", "Room1");
            map.initialRoom = room;
            mapGo.SetActive(true);
            // One second for the game to load Room1 and place her.
            Seconds(1f);
        }

        [Fact]
        public void DyingWithALifeConsumesItAndReloadsTheRoom()
        {
            StartInRoom(1, 50);
            Assert.Equal("Room1", SceneManager.GetActiveScene().name);
            Assert.Equal(3f, _player.transform.position.x, 1);
            Assert.False(_player.IsLocked());

            // Damage far above her health kills her. Two frames later she is locked for the death
            // flow; a second later Room1 has been loaded again and she is free at full health.
            _player.Health.Change(100, HealthEffectType.UnparriableDamage);
            Frames(2);
            Assert.True(_player.IsLocked());
            Seconds(1f);
            Assert.Equal("Room1", SceneManager.GetActiveScene().name);
            Assert.False(_player.IsLocked());
            Assert.Equal(_player.Health.GetMaxHealth(), _player.Health.GetCurrentHealth());
            // Her 50 money is gone, and the saved lives dropped from 1 to 0.
            Assert.Equal(0, _player.GetCurrentMoney());
            var state = (PlayerController.PlayerState)SaveManager.instance.Get(PlayerController.SAVE_ID_PLAYER_STATE);
            Assert.Equal(0, state.lives);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void DyingWithoutLivesIsGameOverAndLosesTheMoney()
        {
            StartInRoom(0, 50);
            int gameOvers = 0;
            GameManager.instance.OnGameOverBlackScreen += () => gameOvers++;
            Assert.Equal(50, _player.GetCurrentMoney());

            // With no lives, death ends in one game-over black screen and a reload of Room1 at the
            // camp, with the 50 money lost.
            _player.Health.Change(100, HealthEffectType.UnparriableDamage);
            Seconds(1f);
            Assert.Equal(1, gameOvers);
            Assert.Equal("Room1", SceneManager.GetActiveScene().name);
            Assert.Equal(3f, _player.transform.position.x, 1);
            Assert.Equal(0, _player.GetCurrentMoney());
            Assert.False(_player.IsLocked());
            Assert.Empty(PlayerLoop.exceptions);
        }
    }
}
