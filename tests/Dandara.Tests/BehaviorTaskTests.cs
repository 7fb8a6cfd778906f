/*
 * Runs sensor components and Behavior Designer tasks against a real player built by GameScenes,
 * advances frames or seconds, then asserts on sensor state, task statuses and scene objects. The
 * constructor clears the static health container list, defines input and creates the SaveManager,
 * GameManager and ObjectPoolingManager objects. It then builds the player at (10, 0) and runs one
 * frame. Helpers create switched-off objects so components can be set up before they activate,
 * wrap counting callbacks as UnityEvents, and add task lists to trees. Each test ends with Clean,
 * which asserts the player loop recorded no exceptions.
 */
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Host;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using CB = BehaviorDesigner.Runtime.Tasks.JalviVia.CheckBounds;
using G = BehaviorDesigner.Runtime.Tasks.JalviVia.Gun;
using H = BehaviorDesigner.Runtime.Tasks.JalviVia.Health;
using JV = BehaviorDesigner.Runtime.Tasks.JalviVia;
using RB = BehaviorDesigner.Runtime.Tasks.JalviVia.RigidBody2D;
using Rb = BehaviorDesigner.Runtime.Tasks.JalviVia.Rigidbody2D;
using Should = CheckBoundsColliderForPlatformer.Should;
using Sw = BehaviorDesigner.Runtime.Tasks.JalviVia.Switchable;

namespace Dandara.Tests;

// Sensors and Behavior Designer tasks, run by BehaviorTrees against the real player.
public class BehaviorTaskTests : EngineTest
{
    /// <summary>
    /// xUnit makes a new instance for each fact, so every test gets its own player and health
    /// container.
    /// </summary>
    private readonly PlayerController _player;
    private readonly HealthContainer _health;

    public BehaviorTaskTests()
    {
        // The list is static, so it is emptied first or containers from earlier tests would remain
        // in it.
        HealthContainer.allHealthContainers.Clear();
        GameScenes.DefineInput();
        // The SaveManager object stays off until its icon is assigned, then it is switched on.
        var save = Inactive("SaveManager").AddComponent<SaveManager>();
        save.icon = Build.Object("SaveIcon").AddComponent<UnityEngine.UI.Image>();
        save.gameObject.SetActive(true);
        Build.Object("GameManager").AddComponent<GameManager>();
        Build.Object("ObjectPoolingManager").AddComponent<ObjectPoolingManager>();
        _player = GameScenes.BuildPlayer(new Vector2(10f, 0f));
        _health = _player.GetComponent<HealthContainer>();
        // One frame lets the new objects run their start-up before any test body starts.
        Frames(1);
    }

    /// <summary>
    /// Returns a switched-off object at (x, y), so callers can add and configure components before
    /// activation.
    /// </summary>
    private static GameObject Inactive(string name, float x = 0f, float y = 0f)
    {
        GameObject go = Build.Object(name);
        go.SetActive(false);
        go.transform.position = new Vector3(x, y);
        return go;
    }

    /// <summary>
    /// Fails the test if the player loop caught any exception during the frames run so far.
    /// </summary>
    private static void Clean() { Assert.Empty(PlayerLoop.exceptions); }

    // Puts her body's centre (what sensors see) at (x, y), then runs frames.
    private void At(float x, float y, int frames = 2)
    {
        // The health target may sit above or below the transform, so the transform y is shifted by
        // their difference. Example: with the transform at y 0 and the target at y 0.8, asking for
        // y 3 puts the transform at 2.2 and the target at 3. Only y is corrected, so x goes to the
        // transform unchanged.
        _player.transform.position = new Vector3(x, y + _player.transform.position.y - _health.GetTargetPosition().y);
        Frames(frames);
    }

    /// <summary>
    /// The variable holds only a name and is bound later through the tree's SetVariable.
    /// </summary>
    private static T Shared<T>(string name) where T : SharedVariable, new() { return new T { IsShared = true, Name = name }; }

    /// <summary>
    /// Wraps one callback in a new UnityEvent; the tests pass closures that bump a local counter.
    /// </summary>
    private static UnityEvent Count(UnityAction call)
    {
        var e = new UnityEvent();
        e.AddListener(call);
        return e;
    }

    // The designer's tree: its tasks, run once or over and over.
    private static BehaviorTree Tree(GameObject enemy, bool repeat, params Task[] tasks)
    {
        // Tasks are added in argument order. With repeat set, the tree restarts after each pass,
        // so LastSequenceStatus follows the latest pass.
        var tree = enemy.AddComponent<BehaviorTree>();
        tree.RestartWhenComplete = repeat;
        foreach (Task t in tasks) tree.AddTask(t);
        return tree;
    }

    private static BehaviorTree Run(params Task[] tasks)
    {
        // Builds a one-shot tree on a fresh object and switches it on only after every task is
        // added.
        BehaviorTree tree = Tree(Inactive("Tree"), false, tasks);
        tree.gameObject.SetActive(true);
        return tree;
    }

    private static CheckBoundsDistanceUpdate Sensor(GameObject enemy, float radius)
    {
        // checkDistance is the detection radius: a radius 3 sensor at the origin sees her at x -1
        // but not at x 10.
        var sensor = enemy.AddComponent<CheckBoundsDistanceUpdate>();
        sensor.checkDistance = radius;
        return sensor;
    }

    // A gun whose style fires every 0.2 s while the trigger is held.
    private static Gun EnemyGun(GameObject enemy, UnityAction onShot)
    {
        // The style goes on the gun's own object. Its sound is set to null and its event replaced,
        // so each shot calls onShot.
        var style = enemy.AddComponent<Gun>().gameObject.AddComponent<RepeatEventStyle>();
        style.delayBetweenEvents = 0.2f;
        style.whatToDo.sounds.sfx = null;
        style.whatToDo.events.onHappen = Count(onShot);
        return enemy.GetComponent<Gun>();
    }

    private static Switchable Door(string name, out GameObject lamp)
    {
        var door = Inactive(name).AddComponent<Switchable>();
        // The lamp is the door's one object to activate, so tests read lamp.activeSelf as the
        // door's on state.
        door.activatedWhenOn = new[] { lamp = Build.Object(name + "Lamp") };
        door.gameObject.SetActive(true);
        return door;
    }

    [Fact]
    public void SensorsSeeHerComeAndGoAndListenersReact()
    {
        GameObject watcher = Inactive("Watcher");
        CheckBoundsDistanceUpdate near = Sensor(watcher, 3f);
        GameObject alert = Build.Object("Alert", watcher.transform);
        // The alert child is what the distance sensor turns on while it detects her.
        near.whenDetecting.gameObjectsToActivate = new[] { alert };
        Transform sprite = Build.Object("Sprite", watcher.transform).transform;
        var flip = watcher.AddComponent<CheckBoundsFeedback>();
        // The test expects the sprite's x scale to be -1 while she is left of the watcher and not
        // after she moves on.
        flip.flipping.whenToFlip = CheckBoundsFeedback.FlipData.WhenToFlip.FlipWhenChanges;
        flip.flipping.toFlip.flippingBodiesX = new[] { sprite };
        int seen = 0, turns = 0;
        // Build.Set writes the private theEvent field; seen counts the event's firings over the
        // whole walk.
        Build.Set(watcher.AddComponent<OnCheckBoundsEvent>(), "theEvent", Count(() => seen++));
        GameObject zone = Inactive("Zone", 20f, 0f);
        zone.AddComponent<BoxCollider2D>().isTrigger = true;
        // The zone is a trigger box at x 20 with a collider-stay sensor and a turn component that
        // rotates the zone itself; turns counts finished turns.
        var inZone = zone.AddComponent<CheckBoundsColliderStay>();
        var turn = zone.AddComponent<TurnOnCheckBoundsEvent>();
        turn.toDirect = zone.transform;
        turn.onFinishTurn.sounds.sfx = turn.onTurn.sounds.sfx = null;
        turn.onFinishTurn.events.onHappen = Count(() => turns++);
        var eye = Inactive("Eye", 30f, -3f).AddComponent<CheckBoundsRaycast>();
        // The eye sits 3 below her path and tests only the player layer.
        eye.layerToTestWith = 1 << GameScenes.PlayerLayer;
        var turret = Inactive("Turret", 40f, 0f).AddComponent<CheckBoundsPointingToTarget>();
        CheckBoundsColliderForPlatformer Ledge(Should grounded)
        {
            GameObject go = Inactive("Ledge", 60f, 0f);
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            var ledge = go.AddComponent<CheckBoundsColliderForPlatformer>();
            ledge.shouldBeGrounded = grounded;
            return ledge;
        }
        // The array order fixes the digit positions in inside(): near, zone, eye, turret, always,
        // ledge wanting not grounded, ledge wanting grounded.
        CheckBounds[] sensors = { near, inZone, eye, turret, Inactive("Boss", 50f, 0f).AddComponent<CheckBoundsAlways>(),
            Ledge(Should.False), Ledge(Should.True) };
        foreach (CheckBounds s in sensors) s.gameObject.SetActive(true);
        System.Func<string> inside = () => string.Concat(sensors.Select(s => s.InBounds ? "1" : "0"));

        Frames(2);
        // From her start at (10, 0), only the always sensor, the fifth digit, reports her.
        Assert.True(inside() == "0000100" && !alert.activeSelf);
        // At 1 from the watcher she is inside radius 3, so the alert is on and the sprite is
        // flipped.
        At(-1f, 0f);
        Assert.Equal("1000100", inside());
        Assert.True(alert.activeSelf && sprite.localScale.x == -1f);
        // Inside the zone trigger and far from the watcher, so the alert is off and the sprite is
        // unflipped; no turn has finished yet.
        At(20f, 0f);
        Assert.Equal("0100100", inside());
        Assert.False(alert.activeSelf || sprite.localScale.x == -1f || turns > 0);
        // By now the zone has finished one turn, with its up axis pointing toward her along +x.
        At(30f, 0f);
        Assert.Equal("0010100", inside());
        Assert.True(turns == 1 && zone.transform.up.x > 0.999f);
        // The turret reports her 3 straight above it, but not 3 to its side.
        At(40f, 3f);
        Assert.Equal("0001100", inside());
        At(43f, 0f);
        Assert.Equal("0000100", inside());
        // Of the two ledges at the same spot, only the one with Should.False reports her.
        At(60f, 0f);
        Assert.Equal("0000110", inside());
        Assert.Equal(1, seen);
        Clean();
    }

    [Fact]
    public void CheckBoundsQueriesSucceedWhileSheIsInRange()
    {
        GameObject enemy = Inactive("Enemy");
        CheckBoundsDistanceUpdate sensor = Sensor(enemy, 3f);
        // The range task succeeds only for distances from 1 to 2: 1.5 passes, 0.5 fails.
        var range = new CB.CheckBoundsDistance { checkBounds = sensor, successMinDistance = 1f, successMaxDistance = 2f };
        var direction = new CB.GetDistanceToTarget { boundsChecker = sensor, normalized = true };
        var position = new CB.GetTargetPosition { boundsChecker = sensor };
        BehaviorTree tree = Tree(enemy, true, new CB.CheckBoundsInBounds { checkBounds = sensor },
            new CB.IsInBounds { boundsChecker = sensor }, range, direction, position);
        enemy.SetActive(true);

        Frames(3);
        // At her start, 10 away, she is outside radius 3 and the pass fails.
        Assert.Equal(TaskStatus.Failure, tree.LastSequenceStatus);
        // At (0, -1.5) she is 1.5 below the enemy, so the pass succeeds. The normalized direction
        // is (0, -1) and the stored position has y -1.5.
        At(0f, -1.5f, 3);
        Assert.Equal(TaskStatus.Success, tree.LastSequenceStatus);
        Assert.Equal(-1f, direction.targetDirection.Value.y, 4);
        Assert.Equal(-1.5f, position.targetPosition.Value.y, 4);
        // At 0.5 she is still inside the radius but nearer than the minimum of 1, so only the
        // range task fails.
        At(0.5f, 0f, 3);
        Assert.Equal(TaskStatus.Failure, tree.GetLastStatus(range));
        Clean();
    }

    [Fact]
    public void GunAimTasksPointTheGun()
    {
        GameObject a = Inactive("AimAtPlayer"), b = Inactive("AimUp", 0f, 5f), c = Inactive("AimAway", 5f, 0f);
        Gun atPlayer = a.AddComponent<Gun>(), up = b.AddComponent<Gun>(), away = c.AddComponent<Gun>();
        Tree(a, false, new G.AimToTarget { gun = atPlayer, target = _player.transform });
        // Right rotated by a 90 degree offset points straight up.
        Tree(b, false, new G.AimToDirection { gun = up, direction = Vector3.right, directionOffset = 90f });
        // This tree aims at the sensor's target, then turns the aim by 180 degrees.
        BehaviorTree awayTree = Tree(c, true, new G.AimToCheckBoundsTarget { gun = away, checkBounds = Sensor(c, 4f) },
            new G.RotateAim { gun = away, rotateAmount = 180f });
        foreach (GameObject go in new[] { a, b, c }) go.SetActive(true);

        Frames(2);
        Assert.Equal(Vector2.right, atPlayer.AimDirection);
        Assert.Equal(1f, up.AimDirection.y, 4);
        // She is 5 away, outside radius 4, so the first task fails and the aim stays zero.
        Assert.True(away.AimDirection == Vector2.zero && awayTree.LastSequenceStatus == TaskStatus.Failure);
        // At (7, 0) she is 2 to the right of the gun at x 5. The aim points +x, and the 180 degree
        // turn makes it -x.
        At(7f, 0f, 3);
        Assert.Equal(-1f, away.AimDirection.x, 4);
        Clean();
    }

    [Fact]
    public void GunFireTasksShootOnceForAWhileAndUntilStopped()
    {
        GameObject once = Inactive("Once"), held = Inactive("Held"), burst = Inactive("Burst"), sniper = Inactive("Sniper", 4f, 0f);
        int onceShots = 0, heldShots = 0, burstShots = 0;
        Gun onceGun = EnemyGun(once, () => onceShots++), heldGun = EnemyGun(held, () => heldShots++), burstGun = EnemyGun(burst, () => burstShots++);
        Tree(once, false, new G.ShootOnce { gun = onceGun });
        GameObject flash = Build.Object("Flash", held.transform);
        // The held gun starts shooting, keeps the flash on for 0.5 s, then stops.
        Tree(held, false, new G.StartShooting { gun = heldGun },
            new JV.TurnOnGameObjectForAWhile { objectToTurnOn = flash, amountOfTime = 0.5f }, new G.StopShooting { gun = heldGun });
        Tree(burst, false, new G.ShootForAWhile { gun = burstGun, amountOfTime = 0.5f });
        GameObject bullet = PlayerLoop.CreatePrefab("EnemyBullet");
        // The bullet prefab has no gravity and gets an impulse of 5 when shot.
        bullet.AddComponent<Rigidbody2D>().gravityScale = 0f;
        bullet.AddComponent<ShootableRigidbody>().initialImpulseOnShoot = 5f;
        Gun sniperGun = sniper.AddComponent<Gun>();
        // The sniper at x 4 aims at her at x 10, then spawns that one bullet.
        Tree(sniper, false, new G.AimToTarget { gun = sniperGun, target = _player.transform },
            new G.ShootOnceASpecificProjectile { gun = sniperGun, projectileToSpawn = bullet });
        foreach (GameObject go in new[] { once, held, burst, sniper }) go.SetActive(true);

        Seconds(0.3f);
        // At 0.3 s, the once gun has fired one shot and is no longer shooting, while both 0.5 s
        // guns are still firing.
        Assert.True(onceShots == 1 && !onceGun.IsShooting);
        Assert.True(heldGun.IsShooting && flash.activeSelf && burstGun.IsShooting);
        // One bullet exists, and it has travelled past x 5 toward her.
        Assert.True(Object.FindObjectsOfType<ShootableRigidbody>().Single().transform.position.x > 5f);
        // At 0.8 s both 0.5 s windows have ended, so both guns have stopped and the flash is off.
        Seconds(0.5f);
        Assert.False(heldGun.IsShooting || flash.activeSelf || burstGun.IsShooting);
        int held1 = heldShots, burst1 = burstShots;
        // With a 0.2 s delay, each gun fired more than once inside its window.
        Assert.True(held1 > 1 && burst1 > 1);
        Seconds(1f);
        // Another second adds no shot from any gun, which shows they all stopped.
        Assert.Equal(new[] { 1, held1, burst1 }, new[] { onceShots, heldShots, burstShots });
        Clean();
    }

    [Fact]
    public void HealthTasksTestDamageReadParryAndKill()
    {
        GameObject boss = Inactive("Boss"), minion = Inactive("Minion", 3f, 0f);
        var read = new H.GetHealthAmount { health = _health, useRatioInsteadOfFixedAmount = true };
        // The repeating tree tests for health above 3, deals 2 damage, reads the health ratio and
        // turns parry on.
        BehaviorTree tree = Tree(boss, true, new H.TestHealth { health = _health, howToCompare = H.TestHealth.Operation.MoreThan, amount = 3f },
            new H.DoDamage { health = _health, amountOfDamage = 2 }, read, new H.ChangeParry { health = _health, changeToParry = true });
        HealthContainer minionHealth = minion.AddComponent<HealthContainer>();
        // The minion's maximum is set through the private _maxHealth field.
        Build.Set(minionHealth, "_maxHealth", 3);
        // A second tree on the same boss object kills the minion.
        Tree(boss, false, new H.Kill { health = minionHealth });
        minion.SetActive(true);
        boss.SetActive(true);

        Frames(4);
        // The first pass passes the test and damage brings her to 3. The next pass fails the test,
        // since 3 is not more than 3, so damage stops there.
        Assert.Equal(3, _health.GetCurrentHealth());
        Assert.Equal(0.6f, read.result.Value, 4);
        // A destroyed minion compares equal to null through Unity's overloaded equality.
        Assert.True(_health.IsParrying() && tree.LastSequenceStatus == TaskStatus.Failure && minion == null);
        Clean();
    }

    [Fact]
    public void Rigidbody2DTasksPushTurnAndPullTowardsHer()
    {
        Rigidbody2D Body(float y)
        {
            var body = Inactive("Body", 0f, y).AddComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            return body;
        }
        // The target is fixed at her position, (10, 0), when the tasks are built.
        Vector3 target = _player.transform.position;
        Rigidbody2D pushed = Body(0f), turned = Body(5f), selfPushed = Body(-5f), follower = Body(10f), drifter = Body(-10f);
        Tree(pushed.gameObject, false, new RB.ImpulseRelativeToTarget { objectToMove = pushed, targetPosition = target, impulseTowards = 2f });
        // The body at (0, 5) sees her along (10, -5); the -90 offset makes its up axis follow that
        // direction.
        Tree(turned.gameObject, false, new Rb.LookAtTarget { objectToMove = turned, targetPosition = target, agleOffset = -90f });
        Tree(selfPushed.gameObject, false, new RB.ImpulseRelativeToSelf { objectToMove = selfPushed, impulseUp = 3f });
        // The follower starts about 14.1 from her and succeeds once it is 8 away.
        BehaviorTree followTree = Tree(follower.gameObject, false, new Rb.FollowKeepDistance
            { objectToMove = follower, targetPosition = target, distanceToKeep = 8f, successWhenReachedDistance = true });
        BehaviorTree driftTree = Tree(drifter.gameObject, false,
            new Rb.ForceRelativeToTarget { objectToMove = drifter, targetPosition = target, forceTowards = 5f });
        foreach (var b in new[] { pushed, turned, selfPushed, follower, drifter }) b.gameObject.SetActive(true);

        Frames(3);
        // An impulse of 2 on a default-mass body gives a velocity of 2 toward her along +x.
        Assert.Equal(2f, pushed.velocity.x, 3);
        Assert.Equal(new Vector2(10f, -5f).normalized.y, turned.transform.up.y, 3);
        Assert.Equal(3f, selfPushed.velocity.y, 3);
        Seconds(4f);
        // Four seconds of force move the drifter past x 1, still heading +x.
        Assert.True(drifter.position.x > 1f && drifter.velocity.x > 0f);
        // The force task keeps running, while the follower has already reached its distance and
        // succeeded.
        Assert.True(driftTree.ExecutionStatus == TaskStatus.Running && followTree.ExecutionStatus == TaskStatus.Success);
        Clean();
    }

    [Fact]
    public void SwitchableAndEnablerTasksToggleAndTest()
    {
        Switchable door = Door("Door", out GameObject lamp), gate = Door("Gate", out GameObject gateLamp);
        GameObject alarm = Build.Object("Alarm");
        var alarms = new Enabler { gameObjectsToActivate = new[] { alarm } };
        // Trace: the door turns on and tests on, the gate toggles on, the alarm is enabled and
        // tests on. Then the door is switched off, so the second IsSwitchableOn fails. The tree
        // fails, and TurnOffSwitchable never runs, which leaves the gate on.
        BehaviorTree tree = Run(new Sw.TurnOnSwitchable { switchable = door }, new Sw.IsSwitchableOn { switchable = door },
            new Sw.ToggleSwitchable { switchable = gate }, new Sw.SetEnabler { enabler = alarms, value = true },
            new Sw.IsEnablerOn { enabler = alarms }, new Sw.ManipulateSwitchable { switchable = door, turnOn = false },
            new Sw.IsSwitchableOn { switchable = door }, new Sw.TurnOffSwitchable { switchable = gate });

        Frames(2);
        Assert.False(tree.ExecutionStatus == TaskStatus.Success || door.IsOn() || lamp.activeSelf);
        Assert.True(gate.IsOn() && gateLamp.activeSelf && alarms.Enabled && alarm.activeSelf);
        Clean();
    }

    [Fact]
    public void ForAWhileTasksKeepThingsOnForTheirTime()
    {
        GameObject shield = Build.Object("Shield"), alarm = Build.Object("Alarm");
        Switchable door = Door("Door", out GameObject lamp);
        // The three timed tasks run one after another for 0.3 s each: shield, then door lamp, then
        // alarm.
        BehaviorTree tree = Run(new JV.TurnOnGameObjectForAWhile { objectToTurnOn = shield, amountOfTime = 0.3f },
            new Sw.TurnOnSwitchableForAWhile { switchable = door, amountOfTime = 0.3f },
            new Sw.TurnOnEnablerForAWhile { enabler = new Enabler { gameObjectsToActivate = new[] { alarm } }, amountOfTime = 0.3f });
        System.Func<string> on = () => string.Concat(new[] { shield, lamp, alarm }.Select(g => g.activeSelf ? "1" : "0"));

        // Checks at 0.15, 0.45, 0.75 and 1.05 s each fall in the middle of one window, and the
        // last comes after all three have ended.
        Seconds(0.15f);
        Assert.Equal("100", on());
        Seconds(0.3f);
        Assert.Equal("010", on());
        Seconds(0.3f);
        Assert.Equal("001", on());
        Seconds(0.3f);
        Assert.Equal("000", on());
        Assert.Equal(TaskStatus.Success, tree.ExecutionStatus);
        Clean();
    }

    [Fact]
    public void GameObjectAndEventTasks()
    {
        GameObject wall = Build.Object("Wall"), trap = Inactive("Trap");
        int fired = 0;
        Build.Set(trap.AddComponent<OnTriggerEnterEvent>(), "theEvent", Count(() => fired++));
        Build.Set(trap.AddComponent<OnTriggerExitEvent>(), "theEvent", Count(() => fired += 10));
        trap.SetActive(true);
        // SetActive switches the active wall off. DoEvent fires both trap events, 1 + 10 = 11. The
        // DoEvent with no object fails the tree.
        BehaviorTree tree = Run(new JV.SetActive { objectWithIEvent = wall }, new JV.DoEvent { objectWithIEvent = trap }, new JV.DoEvent());

        Frames(2);
        Assert.True(!wall.activeSelf && fired == 11 && tree.ExecutionStatus == TaskStatus.Failure);
        Clean();
    }

    [Fact]
    public void CounterLetsTheThirdRunThrough()
    {
        GameObject wall = Build.Object("Wall"), guard = Inactive("Guard");
        var counter = new JV.Utils.Counter();
        // The passes where the count is below 3 stop at the comparison; at 3 the pass reaches
        // SetActive and switches the wall off.
        BehaviorTree tree = Tree(guard, true, counter, new JV.Utils.CounterComparison
            { counterTask = counter, operation = JV.Utils.CounterComparison.Operation.GreaterThanOrEqualTo, compareToWhat = 3 },
            new JV.SetActive { objectWithIEvent = wall });
        guard.SetActive(true);

        // After two frames the wall is still on and the last pass failed; after the third frame
        // the count is 3 and the wall is off.
        Frames(2);
        Assert.True(wall.activeSelf && tree.LastSequenceStatus == TaskStatus.Failure);
        Frames(1);
        Assert.True(counter.CountValue == 3 && !wall.activeSelf);
        Clean();
    }

    [Fact]
    public void SharedVariableTypesAreSharedByName()
    {
        GameObject enemy = Inactive("Enemy");
        Gun gun = enemy.AddComponent<Gun>();
        var alive = new H.TestHealth { health = Shared<SharedHealthContainer>("Health") };
        // Target links GetTargetPosition's output to AimToPosition's input through the shared
        // name.
        BehaviorTree tree = Tree(enemy, true, alive, new CB.GetTargetPosition
            { boundsChecker = Shared<SharedCheckBounds>("Sensor"), targetPosition = Shared<SharedVector3>("Target") },
            new G.AimToPosition { gun = Shared<SharedGun>("Gun"), target = Shared<SharedVector3>("Target") });
        // The casts convert each object to its shared variable type before SetVariable binds it by
        // name.
        tree.SetVariable("Sensor", (SharedCheckBounds)Sensor(enemy, 20f));
        tree.SetVariable("Gun", (SharedGun)gun);
        tree.SetVariable("Health", (SharedHealthContainer)_health);
        enemy.SetActive(true);

        // At (0, 10) she is inside the radius 20, straight above the enemy, so the gun aims up.
        At(0f, 10f);
        Assert.Equal(Vector2.up, gun.AimDirection);
        Assert.Equal(TaskStatus.Success, tree.GetLastStatus(alive));
        Clean();
    }

    [Fact]
    public void SensorsAlertTheirGroupHoldTheirMinimumTimeAndLock()
    {
        CheckBoundsDistanceUpdate scout = Sensor(Inactive("Scout"), 3f);
        var sentry = Inactive("Sentry", 6f, 0f).AddComponent<CheckBoundsDistanceFixedUpdate>();
        // Both sensors are within the group distance 10 of each other, 6 apart.
        scout.checkBoundsTogetherDistance = sentry.checkBoundsTogetherDistance = 10f;
        scout.minimumTimeInside = 0.5f;
        sentry.checkDistance = 1f;
        sentry.lockInside = true;
        scout.gameObject.SetActive(true);
        sentry.gameObject.SetActive(true);
        // At (1, 0) the scout sees her directly, and the sentry, 5 away with radius 1, is in
        // bounds through its group.
        At(1f, 0f);
        Assert.True(scout.InBounds && sentry.InBounds);
        // Zero frames moves her far away without running a frame before the timed waits.
        At(30f, 0f, 0);
        Seconds(0.3f);
        // At 0.3 s the scout is held by its 0.5 s minimum, and the sentry stays locked inside.
        Assert.True(scout.InBounds && sentry.InBounds);
        Seconds(0.3f);
        // At 0.6 s the scout's minimum has run out, so it lets go, while the locked sentry stays
        // in.
        Assert.True(!scout.InBounds && sentry.InBounds);
        Clean();
    }

    [Fact]
    public void TasksFailWithoutTheirObjectAndCompareEachWay()
    {
        CheckBoundsDistanceUpdate sensor = Sensor(Inactive("Enemy"), 50f);
        sensor.gameObject.SetActive(true);
        // Expected outcomes in order: no sensor fails; minimum 5 against her 10 succeeds; minimum
        // 5 above maximum 2 fails; ratio at most 1 succeeds; Different from 5 fails because her
        // health equals 5; each task with no object fails.
        BehaviorTree[] trees =
        {
            Run(new CB.CheckBoundsInBounds()), Run(new CB.CheckBoundsDistance { checkBounds = sensor, successMinDistance = 5f }),
            Run(new CB.CheckBoundsDistance { checkBounds = sensor, successMinDistance = 5f, successMaxDistance = 2f }),
            Run(new H.TestHealth { health = _health, howToCompare = H.TestHealth.Operation.LessThanOrEqual, amount = 1f, useRatioInsteadOfFixedAmount = true }),
            Run(new H.TestHealth { health = _health, howToCompare = H.TestHealth.Operation.Different, amount = 5f }), Run(new H.DoDamage()), Run(new Sw.IsSwitchableOn()),
            Run(new RB.ImpulseRelativeToSelf()), Run(new JV.SetActive()),
        };

        Frames(2);
        // Each tree contributes the first letter of its status, F or S.
        Assert.Equal("FSFSFFFFF", string.Concat(trees.Select(t => t.ExecutionStatus.ToString()[0])));
        Clean();
    }
}
