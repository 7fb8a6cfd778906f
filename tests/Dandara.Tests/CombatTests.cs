/*
 * Tests of Dandara's gun and everything it feeds: fire styles, projectiles and pooling, damage,
 * drops and pickups, money, the weapon menu and wheel, the powerup shop, secondary shots, gun
 * feedback, lasers, the health HUD and auto-aim locking. Each test builds on the constructor's
 * room and adds pieces through Make, which sets a component up while its object is inactive and
 * then turns it on. Shots are driven by the ShootAim axes or the ShootSecondary button, and time
 * passes by frames or seconds. Dispose clears the static lists and then fails the test if the
 * player loop raised any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using A = RewiredConsts.Action;
using Object = UnityEngine.Object;

namespace Dandara.Tests;

// Combat in a room of the game scene: its managers, a floor at y=0, Dandara at the origin (gun at y=0.65).
public class CombatTests : EngineTest
{
    /// <summary>
    /// Built once in the constructor. Gun reads her gun through her on each use.
    /// </summary>
    private readonly PlayerController _player;
    private AmmoGun Gun => _player.Gun;

    public CombatTests()
    {
        GameScenes.DefineInput();
        // Make sets the icon before SaveManager enables.
        Make<SaveManager>("SaveManager", s => s.icon = new GameObject("I").AddComponent<Image>());
        new GameObject("GameManager").AddComponent<GameManager>();
        new GameObject("StoryManager").AddComponent<StoryManager>();
        GameScenes.BuildEffectManagers();
        // Two empty objects are handed in as the touch and mouse screen controllers.
        Make<Dandara.Input.InputModeManager>("InputMode", m => { m.touchScreenController = new GameObject("T"); m.mouseScreenController = new GameObject("M"); });
        // Width 40 spans x -20 to 20, with the top at y=0 as in the room's description.
        GameScenes.BuildPlatform("Floor", new Vector2(0f, -0.25f), new Vector2(40f, 0.5f));
        _player = GameScenes.BuildPlayer(new Vector2(0f, 0.05f));
        // Turns off the gun's built-in repeater, so the only pattern firing is the one each test
        // adds with Mod.
        _player.Gun.GetComponentInChildren<RepeaterStyle>().gameObject.SetActive(false); // each job fires its own pattern
        // Two frames let the freshly enabled managers and player settle before a test starts.
        Frames(2);
    }

    public override void Dispose() // each job runs clean
    {
        // Copied before the base teardown. The assert comes last, so teardown still completes when
        // a test has thrown.
        var exceptions = PlayerLoop.exceptions.ToList();
        HealthContainer.allHealthContainers.Clear();
        Projectile.allProjectiles.Clear();
        base.Dispose();
        Assert.Empty(exceptions);
    }

    // Set up while inactive (as the editor would), then turned on.
    private static T Make<T>(string name, Action<T> setup, Transform parent = null, Vector2 at = default) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        // With no parent, at is a world position. With a parent, the object sits at the parent's
        // local origin and at is ignored.
        if (parent == null) go.transform.position = at;
        T c = go.AddComponent<T>();
        // Setup runs while the object is inactive, so the component's Awake and OnEnable see the
        // finished setup when activation follows.
        setup(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// Adds a modifier as a child of the gun, named after its type, so the gun picks it up as a
    /// fire style.
    /// </summary>
    private T Mod<T>(Action<T> setup) where T : Component => Make(typeof(T).Name, setup, Gun.transform);

    /// <summary>
    /// A helper that instantiates the one named prefab, used for blasts, sparks and smoke.
    /// </summary>
    private static InstantiatePrefabsHelper Spawns(string name) => new InstantiatePrefabsHelper { prefabs = new[] { Prefab(name) } };
    private static GameObject Prefab(string name, params Type[] types)
    {
        // Extra component types are added to the prefab, so every instance carries them.
        GameObject go = PlayerLoop.CreatePrefab(name);
        foreach (Type t in types) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Unless given, range is 0 and lifetime is 5 s.
    /// </summary>
    private static Projectile Bullet(string name, float speed, float range = 0f, float life = 5f) => GameScenes.BuildPlayerProjectile<Projectile>(name, speed, range, life);

    private static HealthContainer Enemy(string name, float x, float y, int max, Action<GameObject> setup = null) =>
        Make<HealthContainer>(name, h =>
        {
            h.gameObject.AddComponent<BoxCollider2D>();
            // Sets the private _maxHealth before the container enables. The optional setup then
            // adds layers or components while the object is still off.
            Build.Set(h, "_maxHealth", max);
            setup?.Invoke(h.gameObject);
        }, null, new Vector2(x, y));

    /// <summary>
    /// Sets both shoot-aim axes. Leaving them at 0,0 releases the aim and stops firing.
    /// </summary>
    private static void Aim(float x, float y) { ReInput.SetAxis(0, A.ShootAimHorizontal, x); ReInput.SetAxis(0, A.ShootAimVertical, y); }
    private static void Hold(float x, float y, int frames) { Aim(x, y); Frames(frames); }
    private static void Click(GameObject go) { EventSystem.current.Click(go); Frames(2); }
    /// <summary>
    /// Ten frames after the tap leave time for the secondary shot's delay and its spawn.
    /// </summary>
    private static void Tap() { ReInput.TapButton(0, A.ShootSecondary); Frames(10); }
    /// <summary>
    /// Only projectiles active in the hierarchy count. A pooled projectile waiting for reuse does
    /// not.
    /// </summary>
    private static List<Projectile> Live() => Object.FindObjectsOfType<Projectile>().Where(p => p.gameObject.activeInHierarchy).ToList();
    /// <summary>
    /// Counts spawned copies by the start of their names, such as Blast, Smoke, Spark or Coin.
    /// </summary>
    private static int Count(string prefix) => Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith(prefix));

    [Fact]
    public void AimFiresPooledShotsWithRecoil()
    {
        // Five shots a second, at speed 20 with range 4.
        Mod<RepeaterStyle>(r => { r.shotsPerSecond = 5f; r.projectilePrefab = Bullet("Bullet", 20f, 4f); });
        int shots = 0;
        Vector2 recoil = default;
        Gun.OnShoot += g => shots++;
        Gun.OnRecoil += f => recoil = f;

        Hold(1f, 0f, 6);
        // Six frames of aim give exactly one shot, already past x=1.
        Assert.Equal(1, shots);
        Assert.True(Live().Single().transform.position.x > 1f);
        // The recoil points opposite the rightward aim.
        Assert.True(recoil.x < 0f);
        Seconds(2f);
        // Two more seconds at 5 shots/s add about 10, so the total lands between 10 and 12.
        Assert.InRange(shots, 10, 12);
        // Range 4 at speed 20 is 0.2 s of flight, about one shot interval, so only one to three
        // projectiles are ever pooled and reused.
        Assert.InRange(Object.FindObjectOfType<ObjectPoolingManager>().GetComponentsInChildren<Projectile>(true).Length, 1, 3);
        Hold(0f, 0f, 2);
        Assert.False(Gun.IsFiring());
    }

    [Fact]
    public void ShotgunFansOutAndBurstStops()
    {
        // Three pellets spread over a 90° opening.
        Mod<ShotgunStyle>(s => { s.projectileToShoot = Bullet("Pellet", 10f, 3f); s.amountToShoot = 3; s.angleOpening = 90f; });
        Hold(0f, 1f, 3);
        Hold(0f, 0f, 3);
        // Aimed up, the pellets sit at -45°, 0° and 45°, and up.x = sin of each angle gives -0.71,
        // 0 and 0.71.
        Assert.Equal(new[] { -0.71f, 0f, 0.71f }, Live().Select(p => (float)Math.Round(p.transform.up.x, 2)).OrderBy(x => x));

        // An enemy's gun, its own modifier: a burst of 3 is 3 shots.
        var gun = Make<ProjectileGun>("Turret", g => { g.shotsPerSecond = 10f; g.amountOfShotsInBurst = 3; g.projectilePrefab = Bullet("T", 5f); }, null, new Vector2(0f, 5f));
        int shots = 0, bursts = 0;
        gun.OnShoot += g => shots++;
        // Both guns are aimed right and fired directly, with no player input.
        gun.SetAim(Vector2.right, 1f);
        gun.StartFiring();
        // A gun bursting 3 shots every 2 s, its feedback left at the defaults.
        var burster = Make<Gun>("Burster", g => { }, null, new Vector2(0f, 8f));
        Make<BurstRepeaterStyle>("Burst", b => { b.projectilePrefab = Bullet("B", 5f); b.enableInBurst = true; }, burster.transform);
        burster.OnShoot += g => bursts++;
        burster.SetAim(Vector2.right, 1f);
        burster.StartFiring();
        Seconds(2f);
        // In 2 s the turret fires one burst of 3 and the burster one burst of 3.
        Assert.Equal((3, 3), (shots, bursts));
    }

    [Fact]
    public void ShotDamagesAndDiesAtRangeOrLifetime()
    {
        HealthContainer enemy = Enemy("Enemy", 3f, 0.6f, 3);
        // Layer 11 is placed in the mask on the next line, so shots hit the statue without taking
        // its health.
        HealthContainer statue = Enemy("Statue", -3f, 0.6f, 3, go => go.layer = 11); // a layer that never takes damage
        GameManager.instance.objectsThatNeverTakeDamage = 1 << 11;
        var repeater = Mod<RepeaterStyle>(r => r.projectilePrefab = Bullet("Bullet", 12f, 6f));
        // The first shot goes right, into the enemy at x=3.
        Hold(1f, 0f, 20);
        Hold(-1f, 0f, 60); // the next shot, a second after the first
        // The enemy drops from 3 to 2, while the statue stays at 3.
        Assert.Equal((2, 3), (enemy.GetCurrentHealth(), statue.GetCurrentHealth()));
        Assert.Equal(5, _player.Health.GetCurrentHealth()); // her own shots spare her
        Hold(0f, 0f, 30);
        // Range 6 at speed 12 is 0.5 s of flight, after which the projectile is no longer live.
        Assert.Empty(Live()); // flew its 6 units back to the pool

        // At speed 0.5 with a lifetime of 1 s, the shot is ended by its lifetime and not by
        // distance.
        repeater.projectilePrefab = Bullet("Slow", 0.5f, 0f, 1f);
        Hold(0f, 1f, 3);
        Hold(0f, 0f, 30);
        Assert.Single(Live());
        Seconds(0.6f); // lifetime out
        // 0.6 s more takes the slow shot past its lifetime of 1 s.
        Assert.Empty(Live());
    }

    private static T Pickup<T>(float x, float y, Action<T> setup) where T : Pickup => Make<T>(typeof(T).Name, p =>
    {
        // Zero gravity keeps each pickup floating where it was placed.
        p.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0f;
        p.gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
        setup(p);
    }, null, new Vector2(x, y));

    [Fact]
    public void PickupsGiveAmmoHealthMoneyAttractAndFlickerAway()
    {
        Gun.ammo = 2f;
        // Her health goes from 5 to 3.
        _player.Health.Change(2, HealthEffectType.Damage);
        Seconds(1.5f);
        // The first three pickups overlap her at once. The money at x=6 only reaches her by being
        // attracted.
        var picks = new Pickup[]
        {
            Pickup<AmmoPickup>(0f, 0.5f, p => p.ammoRecovered = 5f),
            Pickup<HealthPickup>(0.1f, 0.5f, p => p.lifeHealed = 1),
            Pickup<MoneyPickup>(-0.1f, 0.5f, p => p.value = 7),
            Pickup<MoneyPickup>(6f, 0.6f, p => { p.value = 1; var a = p.gameObject.AddComponent<AttractedToPlayer>(); (a.minForce, a.maxForce) = (2f, 8f); })
        };
        Frames(3);
        // Ammo 2 + 5 = 7, health 3 + 1 = 4, and money 0 + 7 = 7.
        Assert.Equal((7f, 4, 7), (Gun.ammo, _player.Health.GetCurrentHealth(), _player.GetCurrentMoney()));
        // Collected pickups are destroyed, so they compare equal to null. The attracted one is
        // still on its way.
        Assert.Equal(new[] { true, true, true, false }, picks.Select(p => p == null));
        Seconds(3f); // the last one is drawn to her
        // Money 7 + 1 = 8.
        Assert.Equal(8, _player.GetCurrentMoney());

        SpriteRenderer sprite = null;
        // Out of reach at (30,10). It starts flickering at 1 s and is destroyed at 2 s.
        var far = Pickup<MoneyPickup>(30f, 10f, p =>
        {
            sprite = p.gameObject.AddComponent<SpriteRenderer>();
            var flicker = p.gameObject.AddComponent<FlickerColor>();
            (flicker.toChangeColor, flicker.weirdColor) = (new[] { sprite }, Color.red);
            var timeout = p.gameObject.AddComponent<FlickerTimeout>();
            (timeout.absoluteTimeToFlicker, timeout.absoluteTimeToDie) = (1f, 2f);
        });
        Seconds(1.3f);
        // At 1.3 s the flicker has changed the sprite colour away from white.
        Assert.NotEqual(Color.white, sprite.color);
        Seconds(1f);
        // At 2.3 s it is past its time to die.
        Assert.True(far == null);
    }

    [Fact]
    public void DeathDropsCoinsThatReachPlayerAndHud()
    {
        GameScenes.BuildMoneyManager();
        // One point of health each. The enemy drops 27 in coins, and the boss's 100 goes straight
        // to her.
        HealthContainer enemy = Enemy("Enemy", 4f, 1f, 1, go => go.AddComponent<MoneyDropRandom>().amount = 27);
        HealthContainer boss = Enemy("Boss", -4f, 1f, 1, go => go.AddComponent<MoneyDropInstantGet>().amount = 100);
        HUDScore score = GameScenes.BuildHud().GetComponentInChildren<HUDScore>();
        Frames(1);

        enemy.Change(1, HealthEffectType.Damage);
        Frames(2);
        // The dropped coins add up to the full 27.
        Assert.Equal(27, Object.FindObjectsOfType<MoneyPickup>().Sum(c => c.value));
        Seconds(5f);
        // The coins reach her within 5 s, and the HUD score shows the same total.
        Assert.Equal((27, "27"), (_player.GetCurrentMoney(), score.score.text));
        // Damage of 5 kills the boss at 1 max health. Its 100 is credited within two frames, with
        // no coins to travel.
        boss.Change(5, HealthEffectType.Damage);
        Frames(2);
        Assert.Equal(127, _player.GetCurrentMoney());
    }

    // Mana weapon; health (max 2) and ammo (max 3) count for the level: 100 and 200, then 10*l^2 + 60*l + 1150.
    private static PowerupManager Powerups()
    {
        // An EventSystem is needed for the clicks on the menu and shop buttons.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        return GameScenes.BuildPowerupManager(new[] { 100, 200 }, (StoryEvent.PU_ManaWeapon, 10, false, false), (StoryEvent.PU_Health, 2, true, false), (StoryEvent.PU_Ammo, 3, true, false));
    }

    [Fact]
    public void ChosenWeaponFiresItsPatternAndHudShowsIt()
    {
        PowerupManager powerups = Powerups();
        _player.Weapons.availableWeaponSet.weapons = new[] { (StoryEvent.Weapon_Missile, 1), (StoryEvent.Weapon_Bounce, 3) }.Select(w =>
            GameScenes.BuildWeapon<ShotgunStyle>(w.Item1, s => (s.projectileToShoot, s.amountToShoot, s.angleOpening, s.whenToShoot) = (Bullet("Shot", 10f, 3f), w.Item2, 60f, ShotgunStyle.When.Begin))).ToArray();
        HUDWeaponInformation info = GameScenes.BuildHud().GetComponentInChildren<HUDWeaponInformation>();

        // The menu lists the unlocked weapons; pressing one equips it.
        StoryManager.instance.UnlockEvent(StoryEvent.Weapon_Bounce);
        WeaponSelectionContainer menu = GameScenes.BuildWeaponMenu();
        Frames(2);
        WeaponSelectButton choice = menu.GetComponentsInChildren<WeaponSelectButton>().Single();
        Click(choice.gameObject);
        Assert.Equal(StoryEvent.Weapon_Bounce, _player.Weapons.CurrentEquippedWeaponStoryEvent);
        Assert.Same(choice.character.normalIcon, info.img.sprite);
        Assert.Equal(choice.character.characterName, info.title.text);
        // After equipping, the mana weapon powerup's count is 1.
        Assert.Equal(1, powerups.GetPowerup(StoryEvent.PU_ManaWeapon).CurrentCount());
        Hold(1f, 0f, 3);
        // The bounce's three shots.
        Assert.Equal(3, Live().Count);
        // Releasing for 30 frames lets the pellets, with range 3 at speed 10, leave before the
        // next count.
        Hold(0f, 0f, 30);

        // ChangeWeapon walks the HUD's wheel: next (wrapping) is the missile, previous the bounce.
        StoryManager.instance.UnlockEvent(StoryEvent.Weapon_Missile);
        GameScenes.BuildWeaponWheel(new GameObject("HUD").transform, _player.Weapons.availableWeaponSet.weapons);
        ReInput.TapButton(0, A.ChangeWeapon);
        Frames(2);
        Hold(1f, 0f, 3);
        // A single shot shows the missile is equipped.
        Assert.Single(Live());
        Assert.Equal("Weapon_MissileIcon", info.img.sprite.name);
        // A negative ChangeWeapon axis steps back to the previous weapon.
        ReInput.SetAxis(0, A.ChangeWeapon, -1f);
        Frames(2);
        Assert.Equal(StoryEvent.Weapon_Bounce, _player.Weapons.CurrentEquippedWeaponStoryEvent);
        Seconds(1f); // the HUD's ammo bar follows her gun
        // The HUD fill matches ammo / maxAmmo to two decimals.
        Assert.Equal(Gun.ammo / Gun.maxAmmo, info.ammoFill.GetCurrentShownRate(), 2);
    }

    [Fact]
    public void ShopSellsAtLevelPriceRefusesPoorOrMaxed()
    {
        PowerupManager manager = Powerups();
        var shown = new GameObject("ShownWithAmmo");
        // With no minimum set, this dependency turns its object on once the ammo powerup is found.
        Make<PowerupCountDependency>("AmmoDependency", d => { d.powerupEvent = StoryEvent.PU_Ammo; d.objs = new[] { shown }; });
        var bought = new GameObject("ShownWithHealth2");
        // This one needs a health count of at least 2.
        Make<PowerupCountDependency>("HealthDependency", d => { d.powerupEvent = StoryEvent.PU_Health; d.minPowerupCount = 2; d.objs = new[] { bought }; });
        // Nothing is found yet, so the ammo dependency keeps its object off.
        Assert.False(shown.activeSelf);
        PowerupShow show = GameScenes.BuildPowerupShow();
        GameObject buy = show.button.gameObject;
        Image fill = show.powerupBar.GetComponentInChildren<Image>();
        show.SetCharacter(manager.GetPowerup(StoryEvent.PU_Health).character);

        // Found once (level 1): the next costs 200; without money the buy fails and says so.
        Make<PowerupManagerProxy>("Proxy", p => p.toUnlock = StoryEvent.PU_Health).UnlockPowerup();
        Frames(1);
        // One of a maximum of 2 gives a fill of 0.5.
        Assert.Equal(0.5f, fill.fillAmount, 3);
        EventSystem.current.Click(buy);
        // 0.6 s lets the not-enough-money notice fade in.
        Seconds(0.6f);
        Assert.Equal(1, manager.GetPowerup(StoryEvent.PU_Health).CurrentCount());
        Assert.True(manager.notEnoughMoney.alpha > 0.5f);

        _player.AddMoney(250);
        Click(buy);
        // 250 - 200 = 50, and 2 of 2 fills the bar.
        Assert.Equal((50, 1f), (_player.GetCurrentMoney(), fill.fillAmount));
        // At the maximum, the maxed object shows and the purchasable one hides. The health
        // dependency's minimum of 2 is met.
        Assert.True(show.maxedObject.activeSelf && !show.canPurchaseObject.activeSelf && bought.activeSelf);
        // The new count is written to the save state.
        Assert.Equal(2, ((PowerupManager.State)SaveManager.instance.Get(PowerupManager.SAVE_STATE_ID)).powerupStates[StoryEvent.PU_Health].currentCount);
        _player.AddMoney(5000);
        Click(buy);
        // A maxed powerup is not sold, so the money stays at 5050.
        Assert.Equal(5050, _player.GetCurrentMoney());

        // Ammo found (level 3): the dependency turns on; the price is 10*1 + 60*1 + 1150.
        Make<PowerupManagerProxy>("Proxy", p => p.toUnlock = StoryEvent.PU_Ammo).UnlockPowerup();
        Frames(1);
        Assert.True(shown.activeSelf);
        show.SetCharacter(manager.GetPowerup(StoryEvent.PU_Ammo).character);
        Click(buy);
        // 5050 - 1220 = 3830.
        Assert.Equal(5050 - 1220, _player.GetCurrentMoney());
    }

    [Fact]
    public void TapMineDetonatesFreeAndFailsWithoutAmmo()
    {
        // The built-in secondary style is turned off so that only this test's mine style answers
        // the taps.
        Gun.GetComponentInChildren<SecondaryShotStyle>().gameObject.SetActive(false);
        // The mine does not move and lives 30 s. Firing the secondary again detonates it into a
        // Blast.
        Projectile mine = Bullet("Mine", 0f, 0f, 30f);
        mine.gameObject.AddComponent<InstantiateOnShootAgain>().toInstantiate = Spawns("Blast");
        Mod<SecondaryShotStyle>(s => { s.projectileToClone = mine; s.ammoCost = 5f; s.delayToWeapon = 0.1f; });
        int failed = 0;
        Gun.OnNotEnoughAmmo += g => failed++;

        Tap();
        // The first tap lays the mine at a cost of 5, leaving 7.
        Assert.Equal(7f, Gun.ammo, 2);
        Assert.Single(Live());
        // The second tap detonates it without spending ammo.
        Tap();
        Assert.Equal(7f, Gun.ammo, 2);
        Assert.Empty(Live());
        Assert.Equal(1, Count("Blast"));
        // The third tap lays a mine (7 to 2), the fourth detonates it, and the fifth fails because
        // 2 is under the cost of 5.
        Tap();
        Tap();
        Tap();
        Assert.Equal(1, failed);
        Assert.Equal(2f, Gun.ammo, 2);

        // Mine (5) and barrier (2) together take their sum once.
        Mod<ActivateObjectSecondaryStyle>(b => b.cost = 2f);
        Gun.ammo = 9f;
        Tap();
        // 9 - (5 + 2) = 2.
        Assert.Equal(2f, Gun.ammo, 2);
    }

    [Fact]
    public void ShotTurnsArmAnimatesAndFlashes()
    {
        Mod<RepeaterStyle>(r => { r.shotsPerSecond = 2f; r.projectilePrefab = Bullet("Bullet", 20f, 3f); });
        GameObject gun = Gun.gameObject;
        // The gun is off while its feedback components are added and wired, and is turned back on
        // with everything set.
        gun.SetActive(false);
        var feedback = gun.AddComponent<GunFeedback>();
        (feedback.transformToRotate, feedback.offsetZRotation) = (new GameObject("Arm").transform, -90f);
        Animator anim = feedback.animator = gun.AddComponent<Animator>();
        // Idle loops, while Shoot is a 0.1 s state.
        anim.DeclareState("Idle", 0f, true);
        anim.DeclareState("Shoot", 0.1f);
        anim.SetDefaultState("Idle");
        // The flash starts off, and its VFX lasts 0.25 s.
        GameObject flash = new GameObject("Flash");
        flash.SetActive(false);
        Build.Set(feedback.vfx = flash.AddComponent<VFX>(), "duration", 0.25f);
        gun.AddComponent<GunVFXFeedback>().vfxsToInstantiate = Spawns("Smoke");
        gun.SetActive(true);

        Hold(-1f, 0f, 3);
        // Aiming left is 180°, and with the -90° offset the arm lands at 90°.
        Assert.Equal(90f, feedback.transformToRotate.eulerAngles.z, 1);
        Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Shoot") && flash.activeSelf);
        // 0.3 s is past the flash's 0.25 s.
        Seconds(0.3f);
        Assert.False(flash.activeSelf);
        // At 2 shots/s, the second shot comes 0.5 s after the first and lights the flash again.
        Seconds(0.3f); // the second shot
        Assert.True(flash.activeSelf);
        // One Smoke per shot.
        Assert.Equal(2, Count("Smoke"));
    }

    [Fact]
    public void LaserStopsAtFirstWall()
    {
        // Centre x 5.25 with width 0.5 puts the wall's face at x=5, and height 6 spans y 0 to 6.
        GameScenes.BuildPlatform("Wall", new Vector2(5.25f, 3f), new Vector2(0.5f, 6f));
        var laser = Make<RaycastLaser>("Laser", l =>
        {
            l.transform.rotation = Quaternion.Euler(0f, 0f, -90f); // along the aim: right
            (l.collisionMask, l.maxRange, l.laserStartOffset) = (1 << GameScenes.PlatformLayer, 20f, 0f);
            (l.end, l.line, l.collider) = (new GameObject("End").transform, new GameObject("Line").transform, new GameObject("Hurt").transform);
            foreach (Transform t in new[] { l.end, l.line, l.collider }) t.SetParent(l.transform, false);
        }, Gun.transform);
        // The primary style turns the laser's object on while firing and off when firing stops.
        Mod<ActivateObjectPrimaryStyle>(s => Build.Set(s, "whatIsEnabled.gameObjectsToActivate", new[] { laser.gameObject }));
        Frames(2);
        Assert.False(laser.gameObject.activeSelf);

        Hold(1f, 0f, 3);
        Assert.True(laser.collider.gameObject.activeInHierarchy);
        // The laser starts at x=0 with no offset, so the line's length is the distance to the
        // wall's face at x=5.
        Assert.Equal(5f, laser.line.localScale.y, 1);
        Object.Destroy(GameObject.Find("Wall"));
        Frames(2);
        // With the wall gone, nothing in the mask is hit, and the line reaches its full 20.
        Assert.Equal(20f, laser.line.localScale.y, 1);
        Hold(0f, 0f, 2);
        Assert.False(laser.gameObject.activeSelf);
    }

    [Fact]
    public void DeathDropsLootAndLaunchesAHeart()
    {
        GameObject heart = Prefab("Heart", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(HealthPickup));
        // The heart floats, so the launch impulse alone carries it to her.
        heart.GetComponent<Rigidbody2D>().gravityScale = 0f;
        heart.GetComponent<HealthPickup>().lifeHealed = 1;
        var launcher = Make<RigidbodyLauncher>("Launcher", l =>
        {
            (l.prefabToLaunch, l.aim, l.impulse) = (heart.GetComponent<Rigidbody2D>(), new GameObject("Aim").transform, 6f);
            // Aimed at her gun height at the origin, from the launcher at (8,3).
            l.aim.position = new Vector3(0f, 0.6f, 0f); // toward the player
            l.gameObject.AddComponent<RigidbodyLauncherFeedback>().toInstantiate = Spawns("Spark");
        }, null, new Vector2(8f, 3f));
        HealthContainer enemy = Enemy("Enemy", 8f, 3f, 1, go =>
        {
            var drops = go.AddComponent<RandomDropsOnDie>();
            drops.randomStyle = RandomDropsOnDie.DropStyle.Always_One_Drop;
            // Chance 1 with always-one-drop means exactly one coin.
            drops.drops = new[] { new RandomDropsOnDie.DropInfo { chance = 1f, prefabToInstantiate = Prefab("Coin") } };
            // Death calls Launch on the launcher through a persistent event.
            go.AddComponent<HealthContainerEvents>().OnDie.AddPersistentCall(launcher, "Launch");
        });
        Mod<RepeaterStyle>(r => r.projectilePrefab = Bullet("Bullet", 20f, 12f));
        // Her health goes from 5 to 4, so the heart has something to heal.
        _player.Health.Change(1, HealthEffectType.Damage);
        // From the gun at (0,0.65) to the enemy at (8,3), the slope is 2.35/8 ≈ 0.294. That is the
        // same as 0.282/0.959, about 16.4°. Range 12 covers the 8.3 units.
        Hold(0.959f, 0.282f, 40);
        Aim(0f, 0f);
        Assert.True(enemy == null && Count("Spark") == 1 && Count("Coin") == 1);
        Seconds(3f); // the launched heart reaches her
        // The heart heals 1, from 4 back to 5.
        Assert.Equal(5, _player.Health.GetCurrentHealth());
    }

    [Fact]
    public void HudHeartPerMaxHealthLitToCurrent()
    {
        HUDHealth hud = GameScenes.BuildHud().GetComponentInChildren<HUDHealth>();
        Frames(2);
        // One heart per point of max health, all five lit at full health.
        Assert.Equal(5, hud.GetComponentsInChildren<Switchable>().Count(h => h.IsOn()));

        var spikes = Make<HealthChanger>("Spikes", c =>
        {
            // A trigger with a kinematic body, placed over her at (0,0.5) so they overlap.
            c.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
            c.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
            Build.Set(c, "_changeWhileTouching", true);
        }, null, new Vector2(0f, 0.5f));
        Seconds(1.5f); // twice
        Object.Destroy(spikes.gameObject);
        Frames(2);
        // Two hits take her from 5 to 3, leaving three hearts lit.
        Assert.Equal(new[] { true, true, true, false, false }, hud.GetComponentsInChildren<Switchable>().Select(h => h.IsOn()));
        _player.Health.IncreaseMaxHealth(force: true);
        Frames(2);
        // Raising max health adds a sixth heart.
        Assert.Equal(6, hud.GetComponentsInChildren<Switchable>().Length);
    }

    [Fact]
    public void LocksClosestVisibleEnemyAndShotHomes()
    {
        Make<PlayerPrefsManager>("PlayerPrefs", p => p.icon = new GameObject("I").AddComponent<Image>());
        GameScenes.BuildCamera();
        // The wall spans x 2.75 to 3.25 and y 0 to 2.
        GameScenes.BuildPlatform("Wall", new Vector2(3f, 1f), new Vector2(0.5f, 2f));
        Action<GameObject> layer = go => go.layer = 12;
        // Seen from the gun at (0,0.65), the line to Hidden is at y≈1.24 at x=2.75, so the wall
        // blocks it. The line to Far is at y≈2.37 there, above the wall's top.
        HealthContainer hidden = Enemy("Hidden", 7f, 2.15f, 3, layer), far = Enemy("Far", 4f, 3.15f, 3, layer); // 12 and 32 degrees off
        (Gun.autoAim, Gun.whatToAutoAimOn, Gun.obstaclesToAutoAim) = (true, 1 << 12, 1 << GameScenes.PlatformLayer);
        Gun.autoAimReticulePrefab = Prefab("Reticule", typeof(Animator)).GetComponent<Animator>();
        int locks = 0;
        Gun.OnLockTarget += t => locks++;
        Gun.GetComponentInChildren<SecondaryShotStyle>().gameObject.SetActive(false);
        var homing = GameScenes.BuildPlayerProjectile<LockHomingProjectile>("Homing", 8f, 0f, 0.7f);
        (homing.curveAmount, homing.maxCurveDistance) = (360f, 0f);
        // This secondary shot needs a lock to fire.
        Mod<SecondaryShotStyle>(s => { s.projectileToClone = homing; s.needAutoAim = true; });

        Hold(1f, 0f, 3);
        // Hidden is only 12° off the aim, but the wall blocks it, so the lock goes to Far.
        Assert.Same(far, Gun.LockTarget);
        Assert.Equal(1, locks);
        // The reticule is placed at the locked target's x of 4.
        Assert.Equal(4f, Object.FindObjectsOfType<Animator>().Single(a => a.name.StartsWith("Reticule")).transform.position.x, 1);
        Tap();
        Seconds(1.5f);
        // Fired on the lock, the shot curves up to Far and takes 1 health.
        Assert.Equal(2, far.GetCurrentHealth()); // shot rightward, it homed in
        Assert.Equal(3, hidden.GetCurrentHealth());
        far.Change(5, HealthEffectType.Damage);
        Frames(3);
        // Once the locked enemy dies, the lock is cleared.
        Assert.Null(Gun.LockTarget);
    }
}
