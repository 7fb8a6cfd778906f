/*
 * Tests health rules and the components around them on hand-built objects instead of the game's
 * scenes. The helpers create inactive GameObjects with a collider plus a HealthContainer, or a
 * trigger HealthChanger on a kinematic body, and set their private serialized fields by name
 * through Build.Set before activation, so Awake sees editor-like values. Contact then happens
 * through the physics step as frames run. The static allHealthContainers registry, which
 * containers join when they wake and which lives for the whole process, is cleared around each
 * test. All but the last test finish by asserting that the player loop caught no exceptions.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

namespace Dandara.Tests
{
    public class HealthTests : EngineTest
    {
        public HealthTests() { HealthContainer.allHealthContainers.Clear(); }

        /// <summary>
        /// The registry is cleared before the base teardown resets the loop, so containers left by
        /// this test are not counted by the next.
        /// </summary>
        public override void Dispose()
        {
            HealthContainer.allHealthContainers.Clear();
            base.Dispose();
        }

        // An inactive object: components get their fields set as the editor would before Awake runs on SetActive(true).
        private static GameObject Obj(string name, float x, string tag = null)
        {
            // Kept inactive so that Awake and OnEnable wait until the caller has set the fields. A
            // tag is set only when one is given.
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = new Vector3(x, 0f, 0f);
            if (tag != null) go.tag = tag;
            return go;
        }

        /// <summary>
        /// The collider is what hazards and shots overlap. invincible is the window in seconds
        /// after each damage. With destroyOnDie true the object is destroyed on death, so a later
        /// == null check passes.
        /// </summary>
        private static HealthContainer Container(GameObject go, int max, bool allied = false, float invincible = 0f, bool destroyOnDie = true)
        {
            go.AddComponent<BoxCollider2D>();
            var health = go.AddComponent<HealthContainer>();
            Build.Set(health, "_maxHealth", max);
            Build.Set(health, "_alliedToPlayer", allied);
            Build.Set(health, "_invincibleTimeAfterDamage", invincible);
            Build.Set(health, "_destroyOnDie", destroyOnDie);
            return health;
        }

        /// <summary>
        /// A trigger on a kinematic body moves only by the given velocity and passes through what
        /// it hits. whileTouching makes it apply again while the overlap lasts.
        /// </summary>
        private static HealthChanger Changer(GameObject go, int amount, HealthEffectType type = HealthEffectType.Damage,
            bool allied = false, bool whileTouching = false, Vector2 velocity = default(Vector2))
        {
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            var body = go.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            body.velocity = velocity;
            var changer = go.AddComponent<HealthChanger>();
            Build.Set(changer, "_amount", amount);
            Build.Set(changer, "_type", type);
            Build.Set(changer, "_alliedToPlayer", allied);
            Build.Set(changer, "_changeWhileTouching", whileTouching);
            return changer;
        }

        /// <summary>
        /// Each call of the event appends the entry, so the log records which events fired and in
        /// what order.
        /// </summary>
        private static UnityEvent Counter(List<string> log, string entry)
        {
            var e = new UnityEvent();
            e.AddListener(() => log.Add(entry));
            return e;
        }

        [Fact]
        public void HazardHurtsThroughPhysicsSparesDuringTheInvincibleWindowAndKills()
        {
            // The spikes at x 0.5 overlap her collider at x 0 from the first physics step.
            GameObject player = Obj("Player", 0f, "Player");
            HealthContainer health = Container(player, 3, allied: true, invincible: 0.5f);
            int deaths = 0;
            health.OnDie += (type, h) => deaths++;
            GameObject spikes = Obj("Spikes", 0.5f);
            Changer(spikes, 1, whileTouching: true);
            player.SetActive(true);
            spikes.SetActive(true);

            // 3 drops to 2 at once. 0.3 s later the 0.5 s window still protects her. At 0.65 s the
            // second hit leaves 1 (1/3). At 1.25 s the third kills her: health 0, one OnDie, and
            // the object destroyed.
            Frames(2);
            Assert.Equal(2, health.GetCurrentHealth());
            Assert.True(health.IsInvincible());

            Seconds(0.3f);
            Assert.Equal(2, health.GetCurrentHealth());

            Seconds(0.35f);
            Assert.Equal(1, health.GetCurrentHealth());
            Assert.Equal(1f / 3f, health.GetHealthPercentage(), 3);

            Seconds(0.6f);
            Assert.True(health.IsDead);
            Assert.Equal(0, health.GetCurrentHealth());
            Assert.Equal(1, deaths);
            Assert.True(player == null);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void ProjectileHurtsTheEnemyItFliesIntoButSparesAlliesAndIgnoredObjects()
        {
            // The shot starts at 0 and flies right at 10 units a second past the ally at 2, the
            // ignored shooter at 4 and the enemy at 6. Being allied, it spares the ally. Its 2
            // damage takes the enemy from 3 to 1.
            HealthContainer ally = Container(Obj("Ally", 2f), 3, allied: true);
            HealthContainer shooter = Container(Obj("Shooter", 4f), 3);
            HealthContainer enemy = Container(Obj("Enemy", 6f), 3);
            GameObject shot = Obj("Shot", 0f);
            HealthChanger changer = Changer(shot, 2, allied: true, velocity: new Vector2(10f, 0f));
            var log = new List<string>();
            var events = shot.AddComponent<HealthChangerEvents>();
            events.eventOnHit = Counter(log, "hit");
            events.eventOnParried = Counter(log, "parried");
            var anim = shot.AddComponent<Animator>();
            anim.DeclareState("Fly");
            anim.DeclareState("Hit");
            var hitFeedback = shot.AddComponent<HealthChangerFeedbackAnimator>();
            hitFeedback.animator = anim;
            changer.AddObjectsToIgnore(new[] { shooter.gameObject });
            foreach (var h in new[] { ally, shooter, enemy }) h.gameObject.SetActive(true);
            shot.SetActive(true);

            // After a second the shot is past x 8, so the hit did not stop or destroy it. Only
            // "hit" was logged, and its animator moved to Hit.
            Seconds(1f);
            Assert.True(shot.transform.position.x > 8f);
            Assert.Equal(3, ally.GetCurrentHealth());
            Assert.Equal(3, shooter.GetCurrentHealth());
            Assert.Equal(1, enemy.GetCurrentHealth());
            Assert.Equal(new[] { "hit" }, log);
            Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Hit"));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void ParryAbsorbsParriableHitsAndTellsBothSidesButNotUnparriableOnes()
        {
            GameObject dandara = Obj("Dandara", 0f);
            HealthContainer health = Container(dandara, 3, allied: true);
            var log = new List<string>();
            var events = dandara.AddComponent<HealthContainerEvents>();
            events.OnTakeDamage = Counter(log, "damage");
            events.OnParry = Counter(log, "parry");
            // The remaining event fields get empty events, so every event on the component is set
            // when the container raises it.
            foreach (string f in new[] { "OnHeal", "OnMaxHealthChange", "OnDie", "OnStartInvincible", "OnFinishInvincible" })
                Build.Set(events, f, new UnityEvent());
            // The bullet flies left from x 3 into her. With parry on, her health stays 3, and her
            // parry event fires before the bullet's parried event.
            GameObject bullet = Obj("Bullet", 3f);
            Changer(bullet, 1, velocity: new Vector2(-10f, 0f));
            var bulletEvents = bullet.AddComponent<HealthChangerEvents>();
            bulletEvents.eventOnHit = Counter(log, "bullet hit");
            bulletEvents.eventOnParried = Counter(log, "bullet parried");
            // The laser is unparriable and comes from x -3 once activated. It takes 1 health
            // despite the parry, and logs "damage" as the third entry.
            GameObject laser = Obj("Laser", -3f);
            Changer(laser, 1, HealthEffectType.UnparriableDamage, velocity: new Vector2(10f, 0f));
            dandara.SetActive(true);
            health.SetParry(true);
            bullet.SetActive(true);

            Seconds(0.5f);
            Assert.Equal(3, health.GetCurrentHealth());
            Assert.Equal(new[] { "parry", "bullet parried" }, log);

            laser.SetActive(true);
            Seconds(0.5f);
            Assert.Equal(2, health.GetCurrentHealth());
            Assert.Equal("damage", log[2]);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void DamageFeedbackFlashesTriggersBlinksWhileInvincibleAndFiresTheThresholdOnce()
        {
            GameObject enemy = Obj("Enemy", 0f);
            HealthContainer health = Container(enemy, 4, invincible: 0.5f);
            var sprite = enemy.AddComponent<SpriteRenderer>();
            sprite.color = Color.white;
            var color = enemy.AddComponent<ColorOnDamage>();
            color.feedbacks = new[] { sprite };
            color.shakeStrength = 0f;
            var blink = enemy.AddComponent<BlinkingOnInvincible>();
            blink.feedbacks = new[] { sprite };
            blink.flickerTime = 5;
            var anim = enemy.AddComponent<Animator>();
            anim.DeclareState("Idle");
            anim.DeclareState("Damage");
            enemy.AddComponent<AnimatorOnDamage>().animator = anim;
            var animFeedback = enemy.AddComponent<HealthContainerFeedbackAnimator>();
            animFeedback.animator = anim;
            animFeedback.invincibleBool = "Invincible";
            var log = new List<string>();
            var events = enemy.AddComponent<HealthContainerEvents>();
            foreach (string f in new[] { "OnTakeDamage", "OnHeal", "OnMaxHealthChange", "OnDie", "OnStartInvincible", "OnFinishInvincible", "OnParry" })
                Build.Set(events, f, new UnityEvent());
            // The threshold fires when health drops below half of max. The first hit leaves 3/4,
            // so nothing is logged yet.
            events.onLessThanEvents = new[] { new HealthContainerEvents.HealthAmountEvent
            {
                whenLessHp = Counter(log, "below half"), happenOnLessThan = 0.5f,
                typeOfCheck = HealthContainerEvents.HealthAmountEvent.KindOfAmount.Ratio,
            } };
            GameObject spikes = Obj("Spikes", 0.5f);
            Changer(spikes, 1, allied: true, whileTouching: true);
            enemy.SetActive(true);
            spikes.SetActive(true);

            // Two frames in, the sprite flashes red, the animator plays Damage and the Invincible
            // bool is set.
            Frames(2);
            Assert.Equal(3, health.GetCurrentHealth());
            Assert.True(sprite.color.r > 0.99f && sprite.color.g < 0.1f);
            Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Damage"));
            Assert.True(anim.GetBool("Invincible"));
            Assert.Empty(log);

            var seen = new HashSet<bool>();
            // Over 20 frames of the 0.5 s window the sprite is seen both enabled and disabled, and
            // its colour is already fading back toward white.
            for (int i = 0; i < 20; i++) { Frames(1); seen.Add(sprite.enabled); }
            Assert.Equal(2, seen.Count);
            Assert.True(sprite.color.g > 0.5f);

            // Two more hits, each after a window, leave 1/4, which crosses below half. The log
            // still holds one entry, since 2/4 is not below 0.5.
            Seconds(0.8f);
            Assert.Equal(1, health.GetCurrentHealth());
            Assert.Equal(new[] { "below half" }, log);
            // With the spikes off and the window over, the sprite is enabled and white again and
            // Invincible is cleared, and the threshold has not fired again.
            spikes.SetActive(false);
            Seconds(0.6f);
            Assert.True(sprite.enabled);
            Assert.False(anim.GetBool("Invincible"));
            Assert.Equal(Color.white, sprite.color);
            Assert.Equal(new[] { "below half" }, log);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void KillAllSparesTheGivenTagsAndTheAllDeadEventFiresOnce()
        {
            // Player and boss keep their objects on death, and the two enemies are destroyed. The
            // room's OnKillEvent waits on both enemies.
            HealthContainer player = Container(Obj("Player", 0f, "Player"), 3, allied: true, destroyOnDie: false);
            HealthContainer boss = Container(Obj("Boss", 5f, "Boss"), 30, destroyOnDie: false);
            HealthContainer a = Container(Obj("A", 10f, "Enemy"), 2);
            HealthContainer b = Container(Obj("B", 15f, "Enemy"), 2);
            GameObject room = Obj("Room", 0f);
            var log = new List<string>();
            var onKill = room.AddComponent<OnKillEvent>();
            onKill.enemiesToKill = new[] { a, b };
            onKill.whatToHappen = Counter(log, "room cleared");
            foreach (var h in new[] { player, boss, a, b }) h.gameObject.SetActive(true);
            room.SetActive(true);
            Frames(1);
            Assert.Equal(4, HealthContainer.allHealthContainers.Count);

            // The Player and Boss tags are spared. Both enemies die, the room event fires once
            // after the second, and the registry shrinks from 4 to 2.
            HealthContainer.KillAllHealthContainers(new[] { "Player", "Boss" });
            Frames(1);
            Assert.False(player.IsDead);
            Assert.False(boss.IsDead);
            Assert.True(a == null && b == null);
            Assert.Equal(new[] { "room cleared" }, log);
            Assert.Equal(2, HealthContainer.allHealthContainers.Count);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void KilledEnemyWithASaverStaysDeadWhenTheRoomReloads()
        {
            // The scene builder runs on every load of "Room", so each load starts with a fresh
            // enemy unless its Saver records a death.
            SceneManager.RegisterScene("Room", () =>
            {
                GameObject enemy = Obj("Enemy", 0f);
                HealthContainer health = Container(enemy, 1);
                var saver = enemy.AddComponent<Saver>();
                saver.link = health;
                saver.saveOnContainerDeath = true;
                saver.temporary = false;
                Build.Set(saver, "_customSaveID", "");
                enemy.SetActive(true);
            });
            // A SaveManager object with an icon is created by hand and given a current save name,
            // because the Saver writes through it.
            GameObject saves = Obj("SaveManager", 0f);
            saves.AddComponent<SaveManager>().icon = new GameObject("SaveIcon").AddComponent<UnityEngine.UI.Image>();
            saves.SetActive(true);
            SaveManager.SetCurrentSaveName("slot1");
            SceneManager.LoadScene("Room");
            Frames(1);
            Assert.NotNull(GameObject.Find("Enemy"));

            GameObject shot = Obj("Shot", -3f);
            Changer(shot, 1, allied: true, velocity: new Vector2(10f, 0f));
            shot.SetActive(true);
            // One allied point of damage kills the 1-health enemy. Its death is stored under a key
            // made of the scene name followed by the object's name: "Room" and "Enemy" give
            // "RoomEnemy".
            Seconds(0.5f);
            Assert.Null(GameObject.Find("Enemy"));
            Assert.True(PersistentSingleton<SaveManager>.instance.Has("RoomEnemy"));

            // Reloading the room runs the builder again, yet no enemy is left after two frames,
            // because the stored death removes it.
            SceneManager.LoadScene("Room");
            Frames(2);
            Assert.Equal("Room", SceneManager.GetActiveScene().name);
            Assert.Null(GameObject.Find("Enemy"));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void BlastExplodesThePlatformItTouches()
        {
            // The rock at x 4 has a 2 by 2 box that spans x 3 to 5. The blast flying at 10 units a
            // second from x 0 reaches it well within 0.5 s.
            GameObject rock = Obj("Rock", 4f);
            rock.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
            GameObject cracks = new GameObject("Cracks");
            cracks.transform.SetParent(rock.transform, false);
            GameObject solid = new GameObject("Solid");
            solid.transform.SetParent(rock.transform, false);
            GameObject debris = PlayerLoop.CreatePrefab("Debris");
            var platform = rock.AddComponent<ExplodablePlatform>();
            platform.objectsToDestroy = new[] { cracks };
            platform.objectsToDeactivate = new[] { solid };
            platform.behavioursToDeactivate = new Behaviour[0];
            platform.toInstantiate = new InstantiatePrefabsHelper { prefabs = new[] { debris } };
            int lost = 0;
            platform.OnPlatformBeingDestroyed += () => lost++;
            GameObject blast = Obj("Blast", 0f);
            blast.AddComponent<BoxCollider2D>().isTrigger = true;
            var body = blast.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            body.velocity = new Vector2(10f, 0f);
            blast.AddComponent<ExplodePlatformOnTrigger>();
            rock.SetActive(true);
            blast.SetActive(true);

            // On contact the cracks are destroyed, the solid part is only deactivated, one debris
            // copy appears at the rock's x of 4, and the destroy event fires once.
            Seconds(0.5f);
            Assert.True(cracks == null);
            Assert.False(solid.activeSelf);
            GameObject piece = GameObject.Find("Debris(Clone)");
            Assert.NotNull(piece);
            Assert.Equal(4f, piece.transform.position.x, 3);
            Assert.Equal(1, lost);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void RulesRefuseDamageWhileInvincibleCapHealingAtMaxAndDieOnlyOnce()
        {
            GameObject go = Obj("Dandara", 0f);
            HealthContainer health = Container(go, 3, allied: true, invincible: 1f, destroyOnDie: false);
            var changes = new List<HealthEffectType>();
            int deaths = 0;
            health.OnHealthChange += (type, amount, h, origin) => changes.Add(type);
            health.OnDie += (type, h) => deaths++;
            go.SetActive(true);

            // Change returns whether the effect was applied. After the first damage the 1 s window
            // refuses both damage types, leaving 2.
            Assert.True(health.Change(1));
            Assert.False(health.Change(1));
            Assert.False(health.Change(1, HealthEffectType.UnparriableDamage));
            Assert.Equal(2, health.GetCurrentHealth());

            // Healing 10 stops at max 3. Healing at full health is refused.
            Assert.True(health.Change(10, HealthEffectType.Heal));
            Assert.Equal(3, health.GetCurrentHealth());
            Assert.False(health.Change(1, HealthEffectType.Heal));

            // With force, max health rises to 4 and current health fills up to it.
            health.IncreaseMaxHealth(force: true);
            Assert.Equal(4, health.GetMaxHealth());
            Assert.Equal(4, health.GetCurrentHealth());

            // After 1.2 s the timed window has ended, yet instant death is refused while
            // invincible forever is on.
            health.SetInvincibleForever(true);
            Seconds(1.2f);
            Assert.False(health.IsInvincible());
            Assert.False(health.Change(9, HealthEffectType.InstantDeath));
            health.SetInvincibleForever(false);

            // Once the flag is off, instant death applies. Die and Kill after that add no second
            // OnDie. A dead container refuses healing and is no longer in the registry.
            Assert.True(health.Change(9, HealthEffectType.InstantDeath));
            health.Die(HealthEffectType.Damage);
            health.Kill();
            Assert.Equal(1, deaths);
            Assert.False(health.Change(1, HealthEffectType.Heal));
            Assert.Empty(HealthContainer.allHealthContainers);

            // ResetState revives her at max health 4 and puts her back in the registry.
            health.ResetState();
            Assert.False(health.IsDead);
            Assert.Equal(4, health.GetCurrentHealth());
            Assert.Single(HealthContainer.allHealthContainers);
            // The change log holds exactly these five entries in order, so none of the refused
            // calls added one.
            Assert.Equal(new[] { HealthEffectType.Damage, HealthEffectType.Heal, HealthEffectType.MaxHealthChange,
                HealthEffectType.InstantDeath, HealthEffectType.Heal }, changes);
        }
    }
}
