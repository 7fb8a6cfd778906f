/*
 * Builds small scenes from GameObjects and checks the game's shared behaviours: event relays, a
 * counting puzzle, timers, a pattern sequencer, toggles and switches, following, VFX, the object
 * pool and prefab spawning. Each test wires components through the private helpers below, then
 * advances simulated time with Frames or Seconds from the EngineTest base and asserts on object
 * state. Most objects are built inactive, configured, then activated, so their fields are in place
 * when Awake runs. Most tests finish by asserting that PlayerLoop.exceptions is empty, so a
 * behaviour that threw during an update fails the test even when the state checks pass.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Dandara.Tests
{
    public class SharedBehavioursTests : EngineTest
    {
        // Inactive, so that fields are set before Awake, as a scene loads them.
        private static GameObject Inactive(string name, Transform parent = null)
        {
            GameObject go = Build.Object(name, parent);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Builds an event with one persistent call, so invoking it calls the named method on
        /// target with the argument, the way an event set up in the editor would. The tests use it
        /// to open doors, call SetActive and call CountEvent.Tick.
        /// </summary>
        private static UnityEvent Wire(Object target, string method, object argument = null)
        {
            var e = new UnityEvent();
            e.AddPersistentCall(target, method, argument);
            return e;
        }

        /// <summary>
        /// Matches names exactly, so a clone is counted as "Name(Clone)" and not under the prefab's
        /// own name.
        /// </summary>
        private static int Count(string name) { return Object.FindObjectsOfType<Transform>().Count(t => t.name == name); }

        /// <summary>
        /// A VFX component is added only when vfxDuration is above zero, so the default call gives
        /// a prefab with just a SpriteRenderer.
        /// </summary>
        private static GameObject Prefab(string name, float vfxDuration = 0)
        {
            GameObject prefab = PlayerLoop.CreatePrefab(name);
            prefab.AddComponent<SpriteRenderer>();
            if (vfxDuration > 0) Build.Set(prefab.AddComponent<VFX>(), "duration", vfxDuration);
            return prefab;
        }

        /// <summary>
        /// Gravity is zero, so the player moves in a straight line along x at a constant speed. For
        /// example, from x=0 at speed 6 it is at x=3 after 0.5 s and at x=6 after 1 s. The "Player"
        /// tag is set for the triggers that react to the player.
        /// </summary>
        private static GameObject MovingPlayer(Vector2 from, float speed)
        {
            GameObject player = Build.Object("Player");
            player.tag = "Player";
            player.transform.position = from;
            player.AddComponent<BoxCollider2D>();
            Rigidbody2D body = player.AddComponent<Rigidbody2D>();
            body.gravityScale = 0;
            body.velocity = new Vector2(speed, 0);
            return player;
        }

        /// <summary>
        /// Returns the zone inactive with a trigger collider at (x, 0), so the caller can add
        /// relays before it wakes.
        /// </summary>
        private static GameObject Zone(string name, float x)
        {
            GameObject zone = Inactive(name);
            zone.transform.position = new Vector3(x, 0, 0);
            zone.AddComponent<BoxCollider2D>().isTrigger = true;
            return zone;
        }

        /// <summary>
        /// theEvent is set only when one is passed, so relays that the tests only watch through
        /// OnEventInvoked keep whatever default they have.
        /// </summary>
        private static T Relay<T>(GameObject go, UnityEvent theEvent = null) where T : GeneralUnityEvent
        {
            T relay = go.AddComponent<T>();
            if (theEvent != null) Build.Set(relay, "theEvent", theEvent);
            return relay;
        }

        /// <summary>
        /// The save icon is assigned while SaveManager is inactive, so it is already there when the
        /// manager wakes. Tests that read StoryManager through PersistentSingleton or save switch
        /// state call this first.
        /// </summary>
        private static void SaveAndStory()
        {
            GameObject saves = Inactive("SaveManager");
            saves.AddComponent<SaveManager>().icon = Build.Object("SaveIcon").AddComponent<Image>();
            saves.SetActive(true);
            Build.Object("StoryManager").AddComponent<StoryManager>();
        }

        #region event relays
        [Fact]
        public void TriggerRelaysOpenAndCloseTheDoorAsThePlayerPasses()
        {
            // Timing with default 1x1 boxes: the zone spans x 2.5 to 3.5. At 0.5 s the player's
            // center is at 3, inside the zone, so the enter relay activates the door. At 1 s it is
            // at 6, covering 5.5 to 6.5, past the zone, so the exit relay has deactivated it
            // again.
            GameObject door = Inactive("Door");
            GameObject zone = Zone("Zone", 3);
            Relay<OnTriggerEnterEvent>(zone, Wire(door, "SetActive", true));
            Relay<OnTriggerExitEvent>(zone, Wire(door, "SetActive", false));
            zone.SetActive(true);

            MovingPlayer(Vector2.zero, 6f);
            Seconds(0.5f);
            Assert.True(door.activeSelf);
            Seconds(0.5f);
            Assert.False(door.activeSelf);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void SceneChangeAndVisibilityRelaysFire()
        {
            // The camera starts at the origin with orthographic size 5, so the statue at x=30 is
            // out of view and the banner must stay off. Moving the camera to x=30 brings the
            // statue into view, and OnVisibleEvent then turns the banner on.
            Build.Object("ScreenTransitionManager").AddComponent<ScreenTransitionManager>();
            GameObject music = Inactive("Music");
            GameObject banner = Inactive("Banner");
            GameObject statue = Inactive("Statue");
            Relay<OnChangeSceneEvent>(statue, Wire(music, "SetActive", true));
            statue.transform.position = new Vector3(30, 0, 0);
            statue.AddComponent<SpriteRenderer>();
            Relay<OnVisibleEvent>(statue, Wire(banner, "SetActive", true));
            statue.SetActive(true);
            Camera cam = Build.Object("Camera").AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 5;

            Frames(2);
            Assert.False(banner.activeSelf);
            cam.transform.position = new Vector3(30, 0, -10);
            Frames(2);
            Assert.True(banner.activeSelf);

            // The music object is checked straight after this call, so OnChangeSceneEvent has to
            // run its event during BlackScreenHappened, not on a later frame.
            ScreenTransitionManager.instance.BlackScreenHappened("Room2");
            Assert.True(music.activeSelf);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void RelaysAreBlockedByAStoryFlagAndUnlockTheirOwnOnlyOnce()
        {
            // The two relays add different amounts so one total shows which fired. The blocked
            // relay would add 10, but its blocking flag is unlocked before any call. The once
            // relay adds 1 on its first call and unlocks its own flag, and with
            // dontInvokeWhenUnlocked its second call does nothing. A total of exactly 1 proves
            // both rules, and the unlocked chest flag proves the unlock.
            SaveAndStory();
            GameObject relays = Inactive("Relays");
            OnVisibleEvent blocked = Relay<OnVisibleEvent>(relays);
            blocked.eventThatBlocks = StoryEvent.OpenedEldarDoor;
            OnVisibleEvent once = Relay<OnVisibleEvent>(relays);
            once.eventToUnlock = StoryEvent.OpenedFirstWeaponChest;
            once.dontInvokeWhenUnlocked = true;
            int fired = 0;
            blocked.OnEventInvoked += () => fired += 10;
            once.OnEventInvoked += () => fired++;
            relays.SetActive(true);
            StoryManager story = PersistentSingleton<StoryManager>.instance;
            story.UnlockEvent(StoryEvent.OpenedEldarDoor);

            blocked.InvokeEvent();
            once.InvokeEvent();
            once.InvokeEvent();
            Assert.Equal(1, fired);
            Assert.True(story.GetEvent(StoryEvent.OpenedFirstWeaponChest));
            Assert.Empty(PlayerLoop.exceptions);
        }
        #endregion

        #region counting puzzle
        [Fact]
        public void CountEventOpensTheGateOnlyWhenTheSwitchesAreHitInOrder()
        {
            // Switches sit at x = 2, 4 and 6, and each calls Tick with its own transform, which is
            // compared with orderOfTicks. The first run starts at x=3 at speed 8 and reaches x=7.8
            // after 0.6 s, so its ticks do not start with Switch0 and the gate stays shut. After a
            // reset to x=0, one second at speed 8 reaches x=8 and crosses all three switches in
            // order, which opens the gate.
            GameObject gate = Inactive("Gate");
            GameObject puzzle = Inactive("Puzzle");
            CountEvent count = Relay<CountEvent>(puzzle, Wire(gate, "SetActive", true));
            count.orderOfTicks = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject s = Zone("Switch" + i, 2 + 2 * i);
                count.orderOfTicks[i] = s.transform;
                Relay<OnTriggerEnterEvent>(s, Wire(count, "Tick", s.transform));
                s.SetActive(true);
            }
            puzzle.SetActive(true);

            GameObject player = MovingPlayer(new Vector2(3, 0), 8f);
            Seconds(0.6f);
            Assert.False(gate.activeSelf);
            player.transform.position = Vector3.zero;
            Seconds(1f);
            Assert.True(gate.activeSelf);
            Assert.Empty(PlayerLoop.exceptions);
        }
        #endregion

        #region timers
        [Fact]
        public void TimersFireAfterTheirDelayThenEveryPeriodUntilDisabled()
        {
            // Expected timing: the periodic timer starts on enable and waits 0.5 + 1 s before it
            // first fires, with the wait counted once, so it ticks at 0.5, 1.5, 2.5 and 3.5 s. The
            // one-shot timer starts on Start and first fires at 1 + 0.5 = 1.5 s, so there is
            // nothing at 1.4 s and one call at 1.6 s. It then repeats every second, at 2.5 and
            // 3.5, giving 3 calls by 3.6 s.
            GameObject trap = Inactive("Trap");
            TimerEvent timer = Relay<TimerEvent>(trap);
            PeriodicTimerEvent periodic = Relay<PeriodicTimerEvent>(Inactive("Spawner"));
            int fired = 0, ticks = 0;
            timer.OnEventInvoked += () => fired++;
            periodic.OnEventInvoked += () => ticks++;
            periodic.initiateOnEnable = true;
            Build.Set(periodic, "period", 1f);
            Build.Set(periodic, "extraSecondsOnFirstTime", 0.5f); // waited once: ticks at 0.5, 1.5, 2.5, 3.5
            periodic.gameObject.SetActive(true);
            // Checked straight after activation, so enabling the periodic timer must not fire it
            // at once.
            Assert.Equal(0, ticks);
            timer.initiateOnStart = true;
            timer.reinitiateAutomatically = true;
            Build.Set(timer, "secondsToInvoke", 1f);
            Build.Set(timer, "extraSecondsOnFirstTime", 0.5f);
            trap.SetActive(true);

            Seconds(1.4f);
            Assert.Equal(0, fired);
            Seconds(0.2f);
            Assert.Equal(1, fired);
            Seconds(2f);
            Assert.Equal(3, fired);
            Assert.Equal(4, ticks);
            // Disabling the trap must stop the repeating timer: two more seconds pass with the
            // count still at 3.
            trap.SetActive(false);
            Seconds(2f);
            Assert.Equal(3, fired);
            Assert.Empty(PlayerLoop.exceptions);
        }
        #endregion

        #region pattern sequencer
        /// <summary>
        /// Each pattern activates its attack object through an Enabler and fires one step event.
        /// whatToDo is set with Build.Set, not by plain assignment.
        /// </summary>
        private static DoPatterns.Pattern Pattern(GameObject attack, DoEvent step)
        {
            var pattern = new DoPatterns.Pattern();
            Build.Set(pattern, "whatToDo", new Enabler { gameObjectsToActivate = new[] { attack } });
            pattern.AddEvent(step);
            return pattern;
        }

        [Fact]
        public void PatternSequencerLoopsPatternsFiresStepsAndUndoesThemOnDisable()
        {
            // The step objects are children of the boss, so deactivating the boss also deactivates
            // them. The test relies on the spikes step's onDisable wiring to turn the alarm back
            // off.
            GameObject boss = Inactive("BossPatterns");
            GameObject laser = Inactive("Laser");
            GameObject spikes = Inactive("Spikes");
            GameObject alarm = Inactive("Alarm");
            DoEvent fireLaser = Relay<DoEvent>(Build.Object("FireLaser", boss.transform), Wire(alarm, "SetActive", true));
            DoUndoEvent raiseSpikes = Relay<DoUndoEvent>(Build.Object("RaiseSpikes", boss.transform), Wire(alarm, "SetActive", true));
            raiseSpikes.onDisable = Wire(alarm, "SetActive", false);
            DoPatterns patterns = boss.AddComponent<DoPatterns>();
            patterns.invokeCurrentOnEnable = true;
            var group = new DoPatterns.PatternGroup { style = DoPatterns.PatternGroup.PatternGroupStyle.Loop };
            group.patterns.Add(Pattern(laser, fireLaser));
            group.patterns.Add(Pattern(spikes, raiseSpikes));
            patterns.patternGroups.Add(group);

            // After activation with invokeCurrentOnEnable, the asserts expect the spikes pattern
            // to have run: spikes and alarm on, laser off. The next InvokeEvent must then loop
            // round to the laser pattern.
            boss.SetActive(true);
            Frames(1);
            Assert.True(spikes.activeSelf);
            Assert.True(!laser.activeSelf && alarm.activeSelf);
            ((IEvent)patterns).InvokeEvent();
            Assert.True(laser.activeSelf);
            boss.SetActive(false);
            Frames(1);
            Assert.False(laser.activeSelf || alarm.activeSelf);
            Assert.Empty(PlayerLoop.exceptions);
        }
        #endregion

        #region switches and toggles
        [Fact]
        public void ToggleActiveOnTriggerFlipsItsObjectsSpawnsAndRemovesItself()
        {
            // With OnAwake set, the toggle runs once when the plate wakes, so bridge and lamp glow
            // start off. Crossing the plate toggles them back on. The Dust prefab is spawned once
            // in all, and DELETE_SCRIPT removes the component after the trigger, so later contacts
            // do nothing.
            GameObject bridge = Build.Object("Bridge");
            GameObject wall = Build.Object("Wall");
            Animator glow = Build.Object("Lamp").AddComponent<Animator>();
            GameObject plate = Zone("PressurePlate", 3);
            ToggleActiveOnTrigger toggle = plate.AddComponent<ToggleActiveOnTrigger>();
            toggle.objectsToToggle = new[] { bridge, wall };
            toggle.behavioursToToggle = new Behaviour[] { glow };
            toggle.OnAwake = true;
            toggle.instantiateOnToggle.prefabs = new[] { Prefab("Dust") };
            toggle.afterTrigger = ToggleActive.AfterwardsStyle.DELETE_SCRIPT;
            plate.SetActive(true);

            Frames(1);
            Assert.False(bridge.activeSelf || glow.enabled);
            MovingPlayer(Vector2.zero, 6f);
            Seconds(1f);
            Assert.True(bridge.activeSelf && wall.activeSelf && glow.enabled);
            Assert.Equal(1, Count("Dust(Clone)"));
            Assert.Null(plate.GetComponent<ToggleActiveOnTrigger>());
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void EnablerWhileTriggeringLightsTheLampWhilePlayerIsInsideAndSavesIt()
        {
            // The switch stays on only while a body with a Rigidbody2D is in the zone: on at 0.5 s
            // when the player is at x=3, off at 1 s when it has passed.
            SaveAndStory();
            GameObject beam = Build.Object("Beam");
            GameObject lamp = Inactive("Lamp");
            Switchable lampSwitch = lamp.AddComponent<Switchable>();
            lampSwitch.activatedWhenOn = new[] { beam };
            lampSwitch.uniqueSaveID = "Room1.Lamp";
            GameObject zone = Zone("Zone", 3);
            EnablerWhileTriggering enabler = zone.AddComponent<EnablerWhileTriggering>();
            enabler.switchablesWhileTriggering = new[] { lampSwitch };
            enabler.checkForRigidbodyInTrigger = true;
            lamp.SetActive(true);
            zone.SetActive(true);

            Frames(1);
            Assert.False(beam.activeSelf);
            MovingPlayer(Vector2.zero, 6f);
            Seconds(0.5f);
            Assert.True(beam.activeSelf);
            Seconds(0.5f);
            Assert.False(beam.activeSelf);

            // A second Switchable built with the same uniqueSaveID reads as on, so turning the
            // first one on must store its state under that ID through the save manager that
            // SaveAndStory set up.
            lampSwitch.TurnOn();
            Switchable again = Inactive("LampAgain").AddComponent<Switchable>();
            again.uniqueSaveID = "Room1.Lamp";
            again.gameObject.SetActive(true);
            Assert.True(again.IsOn());
            Assert.Empty(PlayerLoop.exceptions);
        }

        /// <summary>
        /// Runs once for each build flag. The cheat panel's active state must match the flag after
        /// one frame.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OnlyActiveInDevBuildShowsItsObjectsInDevBuildsOnly(bool devBuild)
        {
            Debug.isDebugBuild = devBuild;
            GameObject cheats = Build.Object("CheatPanel");
            OnlyActiveInDevBuild devOnly = Build.Object("DevOnly").AddComponent<OnlyActiveInDevBuild>();
            devOnly.enabledOnDevBuild.gameObjectsToActivate = new[] { cheats };

            Frames(1);
            Assert.Equal(devBuild, cheats.activeSelf);
        }
        #endregion

        #region follow
        [Fact]
        public void HaloFollowsAndTurretLooksAtThePlayerUntilItIsGone()
        {
            // The player is placed at (4, 0, 0). With ignoreY the halo copies only x and keeps its
            // own y of -5, giving (4, -5, 0). The turret's up axis is expected to point along +x,
            // toward the player, to three decimal places.
            GameScenes.DefineInput();
            SaveAndStory();
            Build.Object("GameManager").AddComponent<GameManager>();
            PlayerController player = GameScenes.BuildPlayer(new Vector2(1, 2));
            GameObject halo = Inactive("Halo");
            halo.transform.position = Vector3.down * 5;
            FollowTransform follow = halo.AddComponent<FollowTransform>();
            follow.ignoreY = true;
            bool lost = false;
            follow.OnLostFollowee += () => lost = true;
            halo.SetActive(true);
            Transform turret = Build.Object("Turret").AddComponent<LookAtPlayer>().transform;

            player.transform.position = new Vector3(4, 0, 0);
            Frames(2);
            Assert.Equal(new Vector3(4, -5, 0), halo.transform.position);
            Assert.Equal(1f, turret.up.x, 3);
            // When the followed player is destroyed, FollowTransform must raise OnLostFollowee and
            // disable itself within two frames.
            Object.Destroy(player.gameObject);
            Frames(2);
            Assert.True(lost && !follow.enabled);
            Assert.Empty(PlayerLoop.exceptions);
        }
        #endregion

        #region VFX
        [Fact]
        public void VFXSystemPlaysEntriesWithDelaysAndReusesThemAndVFXManagerPlaysByType()
        {
            // Burst appears at once and Smoke after 0.3 s, each lasting 0.5 s. Burst is checked
            // straight after Play, at the system's position (2, 3, 0).
            GameObject explosion = Inactive("Explosion");
            explosion.transform.position = new Vector3(2, 3, 0);
            VFXSystem system = explosion.AddComponent<VFXSystem>();
            system.vfxs = new[]
            {
                new VFXSystem.VFXandTimes { vfxPrefab = Prefab("Burst", 0.5f), sfx = new SoundEffect() },
                new VFXSystem.VFXandTimes { vfxPrefab = Prefab("Smoke", 0.5f), timeToAppear = 0.3f, sfx = new SoundEffect() },
            };
            int finished = 0;
            system.OnFinish += () => finished++;
            explosion.SetActive(true);
            // With a 0.2 s duration the flash has finished by 0.4 s. The test expects it to have
            // fired its VFXEvents listener once and to be inactive by then.
            GameObject flash = Inactive("Flash"); // a VFX whose own VFXEvents hears it finish
            Build.Set(flash.AddComponent<VFX>(), "duration", 0.2f);
            var flashEvents = flash.AddComponent<VFXEvents>();
            flashEvents.whereToGetFrom = flash.transform;
            int flashed = 0;
            flashEvents.onFinishVFX.AddListener(() => flashed++);
            flash.SetActive(true);

            system.Play();
            Assert.Equal(new Vector3(2, 3, 0), GameObject.Find("Burst(Clone)").transform.position);
            Seconds(0.4f);
            Assert.Equal(1, Count("Smoke(Clone)"));
            Assert.Equal((1, 1, false), (finished, flashed, flash.activeSelf));
            Seconds(1f);
            // By now both clones have finished. The second Play must reuse them, so each name is
            // still counted once while OnFinish reaches 2.
            system.Play();
            Seconds(0.4f);
            Assert.Equal(1, Count("Burst(Clone)"));
            Assert.Equal(1, Count("Smoke(Clone)"));
            Assert.Equal(2, finished);

            // VFXDiePlay with playOnEnabled asks the effect managers for the Radius2 effect when
            // the enemy is enabled. The clone is checked straight after activation, at the enemy's
            // position.
            GameScenes.BuildEffectManagers();
            GameObject enemy = Inactive("Enemy");
            enemy.transform.position = new Vector3(-4, 1, 0);
            VFXDiePlay onDie = enemy.AddComponent<VFXDiePlay>();
            onDie.type = VFXManager.VFXType.Radius2;
            onDie.positionTransform = enemy.transform;
            onDie.playOnEnabled = true;
            enemy.SetActive(true);
            Assert.Equal(new Vector3(-4, 1, 0), GameObject.Find("VFX_Radius2(Clone)").transform.position);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void CollisionEffectsSpreadTheirParticlesOverTheEdgeThatWasHit()
        {
            // The 4 by 1 platform at the origin has its top edge at y=0.5. The ball of radius
            // 0.25, dropped from y=3, falls 3 - 0.25 - 0.5 = 2.25 units under default gravity,
            // about 0.68 s, well within the 1.5 s waited. The dust is then expected at the middle
            // of that edge, facing up along its normal, as a single-sided edge whose radius is the
            // platform's width of 4.
            GameObject platform = Inactive("Platform");
            platform.AddComponent<BoxCollider2D>().size = new Vector2(4, 1);
            ParticleSystem dust = Build.Object("Dust", platform.transform).AddComponent<ParticleSystem>();
            CollisionEffects effects = platform.AddComponent<CollisionEffects>();
            effects.particles = dust;
            platform.SetActive(true);
            GameObject ball = Build.Object("Ball");
            ball.transform.position = new Vector3(1, 3, 0);
            ball.AddComponent<CircleCollider2D>().radius = 0.25f;
            ball.AddComponent<Rigidbody2D>();

            Seconds(1.5f);
            Assert.True(dust.isPlaying);
            Assert.Equal(new Vector3(0, 0.5f, 0), dust.transform.position);
            Assert.Equal(Vector3.up, dust.transform.up);
            Assert.Equal(ParticleSystemShapeType.SingleSidedEdge, dust.shape.shapeType);
            Assert.Equal(4f, dust.shape.radius, 3);
            Assert.Empty(PlayerLoop.exceptions);
        }
        #endregion

        #region object pool
        [Fact]
        public void ObjectPoolFollowsReusesFinishedInstancesAndCleansOnSceneChange()
        {
            // The pool's children are its instances. Each VFXPoolFollower takes one, so two
            // torches give two children. The flame lasts 0.5 s, so after one second the first
            // torch's instance has finished. Re-enabling that torch must replay a finished
            // instance and keep two children, not add a third.
            Transform pool = Build.Object("ObjectPoolingManager").AddComponent<ObjectPoolingManager>().transform;
            Build.Object("ScreenTransitionManager").AddComponent<ScreenTransitionManager>();
            GameObject flame = Prefab("Flame", 0.5f);
            GameObject torch = Inactive("Torch");
            VFXPoolFollower follower = torch.AddComponent<VFXPoolFollower>();
            follower.vfx = flame;
            torch.SetActive(true);

            torch.transform.position = new Vector3(5, 1, 0);
            Frames(1);
            Assert.Equal(new Vector3(5, 1, 0), pool.GetChild(0).position);
            GameObject other = Inactive("OtherTorch");
            other.AddComponent<VFXPoolFollower>().vfx = flame;
            other.SetActive(true);
            Assert.Equal(2, pool.childCount);
            Seconds(1f);
            torch.SetActive(false);
            torch.SetActive(true);
            Assert.Equal(2, pool.childCount);
            Assert.True(follower.instance.IsPlaying());

            // A scene change clears the pool. The count is read a frame later because destroyed
            // objects are removed at the end of the frame. Re-enabling a follower afterwards fills
            // the pool again with one instance.
            ScreenTransitionManager.instance.BlackScreenHappened("Room2");
            Frames(1);
            Assert.Equal(0, pool.childCount);
            other.SetActive(false);
            other.SetActive(true);
            Assert.Equal(1, pool.childCount);
            Assert.Empty(PlayerLoop.exceptions);
        }
        #endregion

        #region spawning
        [Fact]
        public void InstantiatePrefabsSpawnsAtItsPointAndOnEnableByChance()
        {
            GameObject coin = Prefab("Coin");
            // globalChance is static, so setting it to 0 affects every spawner that has
            // useGlobalChance. The "Never" spawner therefore never makes a coin, while the
            // "Always" spawner makes one each time it is enabled: 1 coin after the first
            // activation and 2 after both are toggled once.
            InstantiatePrefabOnEnable sure = Inactive("Always").AddComponent<InstantiatePrefabOnEnable>();
            InstantiatePrefabOnEnable never = Inactive("Never").AddComponent<InstantiatePrefabOnEnable>();
            sure.toInstantiate.prefabs = never.toInstantiate.prefabs = new[] { coin };
            never.useGlobalChance = true;
            InstantiatePrefabOnEnable.globalChance = 0;
            GameObject spot = Build.Object("Spot");
            spot.transform.position = new Vector3(4, 5, 0);
            GameObject spawner = Inactive("Spawner");
            InstantiatePrefabs spawn = spawner.AddComponent<InstantiatePrefabs>();
            // setAsChild puts the spark under the spot, which is why the test finds it through
            // spot.transform.Find. With onStart the first spark appears after a frame, and the
            // manual Instantiate call adds a second.
            spawn.toInstantiate = new InstantiatePrefabsHelper { prefabs = new[] { Prefab("Spark") }, setAsChild = true };
            spawn.where = spot.transform;
            spawn.onStart = true;
            foreach (Component c in new Component[] { spawn, sure, never }) c.gameObject.SetActive(true);

            Frames(1);
            Assert.Equal(new Vector3(4, 5, 0), spot.transform.Find("Spark(Clone)").position);
            spawn.Instantiate();
            Assert.Equal(2, Count("Spark(Clone)"));
            Assert.Equal(1, Count("Coin(Clone)"));
            foreach (Component c in new Component[] { sure, never }) { c.gameObject.SetActive(false); c.gameObject.SetActive(true); }
            Assert.Equal(2, Count("Coin(Clone)"));
            Assert.Empty(PlayerLoop.exceptions);
        }
        #endregion
    }
}
