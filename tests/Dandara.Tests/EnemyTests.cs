/*
 * Drives enemy, mover, spawner and boss components in a small arena and checks, frame by frame,
 * where they go, what they spawn and what they do to the player's health. The constructor clears
 * the static health and projectile registries, defines input, builds the arena and steps two
 * frames. Dispose clears the registries again. Each test builds inactive objects with Go and Body,
 * configures their components, activates them, then advances time with Frames or Seconds. Each
 * test ends with Clean, which fails if any engine callback threw during the run.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static Xunit.Assert;
using A = RewiredConsts.Action;

namespace Dandara.Tests;

/// <summary>
/// xUnit creates a new instance for each test, so the arena and the player are rebuilt every time.
/// </summary>
public class EnemyTests : EngineTest
{
    /// <summary>
    /// The arena's player returned by BuildArena; Dist and the health and position asserts read her
    /// through this field.
    /// </summary>
    private readonly PlayerController _player;

    // The host's arena: managers, a floor at y=0, a ceiling at y=6, walls at x=±10, Dandara on the floor at x=0.
    public EnemyTests()
    {
        // Both registries are static lists, so entries left by an earlier test would otherwise
        // still be counted here.
        ClearLists();
        GameScenes.DefineInput();
        _player = GameScenes.BuildArena();
        // Two frames let the newly built arena run its first updates before a test touches it.
        Frames(2);
    }

    public override void Dispose() { ClearLists(); base.Dispose(); }

    private static void ClearLists() { HealthContainer.allHealthContainers.Clear(); Projectile.allProjectiles.Clear(); }

    private static GameObject Go(string name, float x, float y, float rotation = 0f)
    {
        var go = new GameObject(name);
        // Created inactive so that components added afterwards are configured before their Awake
        // and OnEnable run; callers must call SetActive(true) themselves.
        go.SetActive(false);
        go.transform.position = new Vector2(x, y);
        // Rotation is about z only: 180 turns the object's up vector to point down.
        go.transform.rotation = Quaternion.Euler(0f, 0f, rotation);
        return go;
    }

    private static Rigidbody2D Body(GameObject go, bool kinematic, float drag = 0f)
    {
        var body = go.AddComponent<Rigidbody2D>();
        body.isKinematic = kinematic;
        // Gravity is off for every body made here, so an object moves only when its own component
        // or a set velocity moves it; drag slows a set velocity toward zero.
        body.gravityScale = 0f;
        body.drag = drag;
        return body;
    }

    private static Vector3 Pos(GameObject go) => go.transform.position;

    /// <summary>
    /// Vector2 distance, so the z of either transform is ignored.
    /// </summary>
    private float Dist(GameObject go) => Vector2.Distance(Pos(go), _player.transform.position);

    /// <summary>
    /// Matches by prefix, so clones such as "Spit(Clone)" count under their prefab's name;
    /// FindObjectsOfType skips inactive objects.
    /// </summary>
    private static int Count(string prefix) => Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith(prefix));

    // Her shot: a damage trigger over `at` for a frame.
    private static void Hit(Vector3 at, int amount)
    {
        GameObject bolt = Go("Bolt", at.x, at.y);
        Body(bolt, true);
        bolt.AddComponent<CircleCollider2D>().isTrigger = true;
        var changer = bolt.AddComponent<HealthChanger>();
        Build.Set(changer, "_amount", amount);
        // Allied to the player, so the trigger damages the enemy it overlaps, as the boss test
        // relies on.
        Build.Set(changer, "_alliedToPlayer", true);
        bolt.SetActive(true);
        // Two frames give the trigger contact time to register and apply its amount; one more
        // follows because Destroy takes effect only at the end of the frame.
        Frames(2); Object.Destroy(bolt); Frames(1);
    }

    private static void Prefs()
    {
        var prefs = Go("PlayerPrefsManager", 0f, 0f);
        // The manager gets an Image on its own object as its icon; the camera-building tests call
        // this first.
        prefs.AddComponent<PlayerPrefsManager>().icon = prefs.AddComponent<UnityEngine.UI.Image>();
        prefs.SetActive(true);
    }

    /// <summary>
    /// Fails with the list of exceptions the engine loop collected, if there are any.
    /// </summary>
    private static void Clean() => Empty(PlayerLoop.exceptions);

    /// <summary>
    /// Holds the vertical jump aim for two frames, then releases it; callers must wait themselves
    /// for the jump to play out.
    /// </summary>
    private static void JumpUp() { ReInput.SetAxis(0, A.JumpAimVertical, 1f); Frames(2); ReInput.SetAxis(0, A.JumpAimVertical, 0f); }

    [Fact]
    public void JumperEnemyAimsAtThePlayerAndJumpsToHerSurface()
    {
        // She is placed upside down on the ceiling at y=6, 3 to the right, so the jumper starting
        // on the floor at x=-3 has to jump up across the room to reach her surface.
        _player.GetComponent<Jumper>().Teleport(new Vector3(3f, 5.95f), Quaternion.Euler(0f, 0f, 180f));
        GameObject go = Go("Jumper", -3f, 0.05f);
        JumperEnemy jumper = GameScenes.AddJumperEnemy(go);
        var ai = go.AddComponent<AIJ_Follower>();
        // Limits of ±80° on both the grounded and floating angles let it aim anywhere within 80°
        // of its up vector, which includes the upward diagonal toward her.
        ai.groundedMinAngle = ai.floatingMinAngle = -80f;
        ai.groundedMaxAngle = ai.floatingMaxAngle = 80f;
        go.SetActive(true);

        // It aims at her, jumps to her surface and stays there a moment.
        int frames = 0;
        while (!(jumper.IsGrounded() && !jumper.IsMoving() && Pos(go).y > 3f) && frames++ < 240) Frames(1);
        // The loop above waits at most 240 frames for the jumper to be grounded, still and above
        // y=3; if it hits the cap, the asserts here fail. The AI must have chosen her as its
        // followee.
        Equal(_player.transform, ai.followee.transform);
        // Standing on the ceiling means y just under 6 and an up vector that points down, with y
        // below -0.99.
        True(Pos(go).y > 5.9f && go.transform.up.y < -0.99f);
        InRange(Pos(go).x, 1.5f, 4.5f);
        Clean();
    }

    [Fact]
    public void WalkerPatrolsBackAndForthAndWispsCreateWalkers()
    {
        GameObject go = Go("Walker", 0f, 0.2f);
        Walker walker = GameScenes.AddWalker(go);
        var ai = go.AddComponent<AIW_BackNForth>();
        // It walks 1 s in one direction, then stops 0.25 s before turning.
        ai.switchDirTime = 1f; ai.timeStopped = 0.25f;
        go.SetActive(true);

        Seconds(1f);
        // Created at y=0.2, it has to settle on the floor at y=0.
        True(walker.IsGrounded() && Pos(go).y < 0.05f);
        float right = Pos(go).x;
        // After 1 s it is 1.5 to 2.2 to the right, so its first direction is right and its speed
        // is roughly 2 per second.
        InRange(right, 1.5f, 2.2f);
        Seconds(0.5f);
        // By 1.5 s it has paused, turned and walked at least 0.7 back toward the left.
        Equal(Walker.Movement.LEFT, walker.movingState);
        True(Pos(go).x < right - 0.7f);

        // A wisp falls on the floor: a walker is born there.
        GameObject wisp = Go("Wisp", 5f, 3f);
        // The wisp falls because of this set velocity of 10 per second, since gravity is off.
        Body(wisp, false).velocity = new Vector2(0f, -10f);
        wisp.AddComponent<CircleCollider2D>().radius = 0.2f;
        var create = wisp.AddComponent<CreateWalkerOnCollision>();
        create.walkerPrefabs = new[] { GameScenes.AddWalker(PlayerLoop.CreatePrefab("WalkerPrefab")) };
        // destroySelf removes the wisp once it has created its walker; the wisp's null check below
        // relies on Unity's null comparison for destroyed objects.
        create.destroySelf = true;
        wisp.SetActive(true);
        Seconds(1f);
        True(wisp == null);
        // Single requires exactly one walker besides the patroller, so the wisp must create
        // exactly one.
        Walker born = Object.FindObjectsOfType<Walker>().Single(w => w != walker);
        True(born.IsGrounded() && born.transform.position.y < 0.05f);
        // The new walker appears near the wisp's x of 5; the upper bound of 7 leaves room for it
        // to walk after landing.
        InRange(born.transform.position.x, 4.8f, 7f);
        Clean();
    }

    [Fact]
    public void HopperHopsWhenThePlayerJumps()
    {
        GameObject go = Go("Hopper", -6f, 0.05f);
        Body(go, true);
        GameObject spots = Build.Object("Destinations");
        // Two destinations: Far sits at the hopper's own start, -6, and Near sits at 1.5, beside
        // her.
        Build.Object("Far", spots.transform).transform.position = new Vector3(-6f, 0.05f);
        Build.Object("Near", spots.transform).transform.position = new Vector3(1.5f, 0.05f);
        var hopper = go.AddComponent<Hopper>();
        hopper.getDestinationsFromChildren = spots.transform;
        hopper.parameters.hopSpeed = 20f;
        go.AddComponent<AIH_HopWhenPlatformerJumps>().checker = go.AddComponent<CheckBoundsAlways>();
        go.SetActive(true);
        Seconds(0.5f);
        // Before she jumps, it stays on its starting destination.
        Equal(-6f, Pos(go).x, 1);

        // Her jump straight up takes her to the ceiling at y=6 within 1.5 s, and the hopper
        // meanwhile lands on the Near destination.
        JumpUp();
        Seconds(1.5f);
        Equal(6f, _player.transform.position.y, 1);
        True(Vector3.Distance(new Vector3(1.5f, 0.05f), Pos(go)) < 0.05f);
        Clean();
    }

    [Fact]
    public void FloatersFollowTurnRamAndAttackThePlayer()
    {
        GameObject floater = Go("Floater", -6f, 3f);
        // Drag 1 damps the velocity its follow component builds up.
        Body(floater, false, 1f);
        var follow = floater.AddComponent<AIA_FollowPlayer_Float>();
        // Float speed 10 and 360° per second of turning; the heading check below allows 15° of
        // error.
        follow._floatingVelocity = 10f; follow.rotationSpeed = 360f;
        floater.SetActive(true);

        GameObject idle = Go("FarFloater", -9f, 3f);
        // Only the detection distance is set. At (-9,3) it is about 9.5 from her at (0,0.05),
        // beyond 5, so it must not move at all.
        Body(idle, false).gameObject.AddComponent<AIA_FollowPlayer_Float>().detectionDistance = 5f;
        idle.SetActive(true);

        // A diver holds 3 above her and attacks every second.
        GameObject diver = Go("Diver", 4f, 5f, 180f); // its up looks down at her
        Body(diver, false);
        var aim = diver.AddComponent<AIA_AimToPlayerAndAttack>();
        // It keeps 3 away along its up axis, attacks once a second, and may travel at most 10
        // along that axis.
        aim.idealDistance = 3f; aim.timeToAttack = 1f; aim.maxDistanceCoveredOnUpVector = 10f;
        var attack = diver.AddComponent<AI_Single_InstantiatePrefab>();
        // The attack starts disabled; the aiming component turns it on to attack and gets control
        // back afterwards, as the enabled checks later show.
        attack.enabled = false;
        attack.toInstantiate = new InstantiatePrefabsHelper { prefabs = new[] { PlayerLoop.CreatePrefab("Spit") } };
        aim.attack = attack;
        diver.SetActive(true);

        GameObject rammer = Go("Rammer", -6f, 0.5f);
        var body = Body(rammer, false);
        var ram = rammer.AddComponent<AIA_FollowPlayer_Ram>();
        // It waits 0.2 s, charges at 8, brakes for 0.3 s and rests for 0.5 s. With no rotation,
        // the charge stays along x toward her.
        ram.chargeDelay = 0.2f; ram.chargeInitialVelocity = 8f; ram.postChargeDelay = 0.5f; ram.brakeDelay = 0.3f; ram.doesItRotate = false;
        rammer.SetActive(true);

        float before = Dist(floater);
        Seconds(0.3f);
        // At 0.3 s the 0.2 s delay has passed and the charge still runs above 7.
        True(body.velocity.x > 7f && ram.ramFeedback.Charging);
        Seconds(0.6f);
        // At 0.9 s braking is done: it has stopped between x=-4 and -1, having covered about 2 to
        // 5 units.
        True(body.velocity.magnitude < 0.5f);
        InRange(Pos(rammer).x, -4f, -1f);
        True(Dist(floater) < before - 1f);
        True(Vector2.Angle(floater.transform.up, _player.transform.position - Pos(floater)) < 15f);
        // Exact equality: the idle floater has not moved at all.
        Equal(new Vector3(-9f, 3f), Pos(idle));
        // No spit yet at 0.9 s, because the first attack waits the full second.
        Equal(0, Count("Spit"));
        // The diver has come down from (4,5) to about 3 above her, y near 3.3, and drifted left
        // past x=2.2.
        True(Pos(diver).x < 2.2f && Mathf.Abs(Pos(diver).y - 3.3f) < 0.9f);

        Seconds(1.2f);
        // By 2.1 s two attack cycles have run, each creating one Spit, and control is back with
        // the aim.
        Equal(2, Count("Spit"));
        True(aim.enabled && !attack.enabled);

        // A shooter floating above her, away from the origin, shoots down at her.
        _player.transform.position = new Vector3(6f, 0.05f);
        GameObject shooter = Go("Shooter", 6f, 4f);
        Body(shooter, false);
        GameObject bullet = PlayerLoop.CreatePrefab("ShooterBullet");
        Body(bullet, true);
        bullet.AddComponent<CircleCollider2D>().isTrigger = true;
        bullet.AddComponent<HealthChanger>();
        // A floating speed of 0 keeps the shooter in place 4 above her; its Gun fires a bullet
        // every 0.5 s, and the line after sets the bullet speed to 15.
        var shoot = shooter.AddComponent<AIA_FollowPlayer_Float_And_Shoot>();
        (shoot.gun, shoot.projectilePrefab, shoot.timeBetweenShots, shoot._floatingVelocity) = (shooter.AddComponent<Gun>(), bullet.AddComponent<Projectile>(), 0.5f, 0f);
        shoot.projectilePrefab.speed = 15f;
        shooter.SetActive(true);
        Seconds(1f);
        // She has lost one point of health: she starts at 5, as the turret test shows.
        Equal(4, _player.Health.GetCurrentHealth());
        Clean();
    }

    [Fact]
    public void KinematicChaserFollowsAndRammerChargesAlongItsAxis()
    {
        GameObject chaser = Go("Chaser", -6f, 3f);
        Body(chaser, true);
        var follow = chaser.AddComponent<AIK_FollowPlayer>();
        follow.bounds = chaser.AddComponent<CheckBoundsAlways>();
        // Worked example: with acceleration 10 and a cap of 3, it reaches full speed after 0.3 s.
        // In 1 s it covers about 0.45 + 0.7 × 3 = 2.55, inside the expected 1.2 to 3.1.
        follow.acceleration = 10f; follow.maxVelocity = 3f;
        chaser.SetActive(true);

        GameObject rammer = Go("Rammer", -6f, 0.6f);
        Body(rammer, true);
        var ram = rammer.AddComponent<AIK_RamTarget>();
        ram.bounds = rammer.AddComponent<CheckBoundsAlways>();
        ram.speed = 6f; ram.delayAfterDecideRam = 0.3f;
        // There are two candidate axes, right and up, and each RamInformation gets all four of its
        // events, so none of them is null.
        Build.Set(ram, "possibleRamDirections", new[] { Vector2.right, Vector2.up }.Select(axis => new AIK_RamTarget.RamInformation
            { direction = axis, whenRamPositive = new(), whenRamNegative = new(), whenRamPositivePre = new(), whenRamNegativePre = new() }).ToArray());
        Vector2 rammed = Vector2.zero;
        // Keeps the direction of the last ram it announced.
        ram.OnRam += d => rammed = d;
        rammer.SetActive(true);

        float before = Dist(chaser);
        Seconds(0.25f);
        // At 0.25 s the 0.3 s decision delay has not yet passed, so it is still at x=-6.
        Equal(-6f, Pos(rammer).x, 2);
        Seconds(0.75f);
        InRange(before - Dist(chaser), 1.2f, 3.1f);
        // She is to its right, so it chose the positive right axis: x near 1 and y exactly 0.
        True(rammed.x > 0.9f && rammed.y == 0f);
        // It then travels at speed 6 for part of the remaining time and ends between -4.5 and -2.
        InRange(Pos(rammer).x, -4.5f, -2f);
        Clean();
    }

    [Fact]
    public void PathFollowerWalksItsNodesInACircle()
    {
        GameObject path = Build.Object("Path");
        // Three nodes make a triangle; after the last node the follower returns to the first.
        Vector3[] nodes = { new Vector3(0f, 3f), new Vector3(3f, 3f), new Vector3(3f, 5f) };
        foreach (Vector3 n in nodes) Build.Object("Node", path.transform).transform.position = n;
        GameObject go = Go("Patroller", -5f, 3f);
        var follower = go.AddComponent<AIT_FollowPath>();
        follower.rb = Body(go, true);
        follower.getPathFromChildren = path.transform;
        // Each leg takes 0.5 s.
        follower.tweenDuration = 0.5f;
        follower.rotationStyle = AIT_FollowPath.RotationStyle.NoRotation;
        // The listener counts end-of-path events on a UnityEvent created here and assigned to the
        // feedback field.
        int laps = 0;
        (follower.feedback.onTheEndOfPath = new UnityEvent()).AddListener(() => laps++);
        go.SetActive(true);

        Frames(1);
        // In the first frame it is put on node 0, although it was created at (-5,3).
        Equal(nodes[0], Pos(go));
        Seconds(0.55f);
        // At 0.55 s the first leg is done, at (3,3).
        Equal(3f, Pos(go).x, 1);
        Seconds(0.5f);
        // At 1.05 s the second leg is done, at (3,5).
        Equal(5f, Pos(go).y, 1);
        Seconds(0.5f);
        // At 1.55 s the leg back to node 0 is done and one lap event has fired.
        True(Vector3.Distance(nodes[0], Pos(go)) < 0.1f);
        Equal(1, laps);
        Clean();
    }

    [Fact]
    public void TurretAimsAtThePlayerInRangeAndShootsHer()
    {
        GameObject go = Go("Turret", -5f, 0.6f);
        GameScenes.AddTurret(go, 4f);
        go.SetActive(true);

        var health = _player.GetComponent<HealthContainer>();
        Seconds(1f);
        // From x=-5 it fires nothing for a full second and her health stays at 5.
        Empty(Projectile.allProjectiles);
        Equal(5, health.GetCurrentHealth());

        // Moved 2 closer, it fires within 0.5 s and she loses one point.
        go.transform.position = new Vector3(-3f, 0.6f);
        Seconds(0.5f);
        NotEmpty(Object.FindObjectsOfType<Projectile>());
        Equal(4, health.GetCurrentHealth());
        Clean();
    }

    [Fact]
    public void KeepAroundRadiusCallsItsAttackWhichCreatesWalkersAndHandsBack()
    {
        GameObject go = Go("Mother", -2f, 3f);
        Body(go, false, 2f);
        var keep = go.AddComponent<AIA_Float_KeepAroundRadius>();
        keep.boundsChecker = go.AddComponent<CheckBoundsAlways>();
        // It floats to keep 3 from her, using force 10 per unit of error capped at 20. It hands
        // over to its attack after 0.5 s while she is within 10.
        keep.radiusTarget = 3f; keep.forceMultipler = 10f; keep.maxForce = 20f; keep.timeToAttack = 0.5f; keep.radiusMaxToCount = 10f;
        var create = go.AddComponent<AI_Single_CreateWalkers>();
        create.enabled = false;
        create.prefab = GameScenes.AddWalker(PlayerLoop.CreatePrefab("SpawnedWalker"), 6f);
        // The attack waits 0.3 s before creating walkers and 0.3 s after.
        create.beforeDelay = 0.3f; create.afterDelay = 0.3f;
        create.sfxOnAttack = new SoundEffect[0];
        (create.leftWalkerPosition = Build.Object("Left", go.transform).transform).localPosition = new Vector3(-1f, 0f);
        (create.rightWalkerPosition = Build.Object("Right", go.transform).transform).localPosition = new Vector3(1f, 0f);
        keep.attack = create;
        go.SetActive(true);

        Seconds(0.6f);
        // At 0.6 s the 0.5 s timer has fired: the attack runs and the keeper is disabled.
        True(create.enabled && !keep.enabled);
        Seconds(0.4f);
        // At 1.0 s the 0.3 s pre-delay has passed and both walkers exist.
        Walker[] born = Object.FindObjectsOfType<Walker>();
        Equal(2, born.Length);
        Seconds(0.4f);
        // At 1.4 s the 0.3 s post-delay has passed and control is back with the keeper.
        True(keep.enabled && !create.enabled);
        Seconds(1f); // they fell and walk apart
        All(born, w => True(w.IsGrounded()));
        // Sorted by x, the left walker heads left and the right one heads right.
        Equal(new[] { Walker.Movement.LEFT, Walker.Movement.RIGHT }, born.OrderBy(w => w.transform.position.x).Select(w => w.movingState));
        // The keeper has brought the mother back near its radius of 3.
        InRange(Dist(go), 2f, 4.5f);
        Clean();
    }

    [Fact]
    public void SpawnerCreatesAnEnemyEveryPeriod()
    {
        GameObject prefab = PlayerLoop.CreatePrefab("Grunt");
        GameObject go = Go("Spawner", 2f, 3f);
        var spawner = go.AddComponent<TransformEnemySpawner>();
        spawner.enemyToCreate = prefab.AddComponent<HealthContainer>();
        spawner.timeBetweenGenerations = 1f;
        go.SetActive(true);

        // With a 1 s period, three grunts within 2.5 s means one spawn at activation, one at 1 s
        // and one at 2 s, all at the spawner's position.
        Seconds(2.5f);
        HealthContainer[] grunts = Object.FindObjectsOfType<HealthContainer>().Where(h => h.name.StartsWith("Grunt")).ToArray();
        Equal(3, grunts.Length);
        All(grunts, g => Equal(new Vector3(2f, 3f), g.transform.position));

        // While deactivated, it spawns nothing in 2 s.
        spawner.Deactivate();
        Seconds(2f);
        Equal(3, Count("Grunt"));

        // at its maximum it spawns again only when one of its enemies dies
        spawner.maxMonsters = 3;
        // With the cap of 3 already reached, activating it again spawns nothing.
        spawner.Activate();
        Seconds(2f);
        Equal(3, Count("Grunt"));
        grunts[0].Die(HealthEffectType.Damage);
        Seconds(1f);
        Equal(3, Count("Grunt"));
        Clean();
    }

    [Fact]
    public void MoversTweenThereAndBackAndLoop()
    {
        GameObject door = Go("Door", 0f, 3f);
        var mover = door.AddComponent<MovementRotation>();
        mover.toMove = door.transform;
        mover.destinationPos = new Vector3(0f, 5f);
        // A linear 1 s tween to y=5 that starts by itself at start.
        mover.timeToMove = 1f; mover.easingFunction = DG.Tweening.Ease.Linear; mover.doItAtStart = true;
        door.SetActive(true);
        Seconds(1.2f);
        // 1.2 s leaves a margin past the 1 s tween.
        Equal(5f, Pos(door).y, 2);
        mover.ReturnToOriginalPosition();
        Seconds(1.2f);
        Equal(3f, Pos(door).y, 2);

        // a lamp beside the door keeps its place beside it, tweened or set at once
        GameObject lamp = Go("Lamp", 2f, 3f);
        lamp.SetActive(true);
        // The lamp at x=2 now moves along with the door and keeps its offset.
        mover.toDoTheSameMovement = new[] { lamp.transform };
        mover.DoTheMovement();
        Seconds(1.2f);
        Equal(2f, Pos(lamp).x, 2);
        Equal(5f, Pos(lamp).y, 2);
        // The immediate turn-off puts the lamp back at y=3 in the same frame, with no tween.
        mover.TurnOffImmediate();
        Equal(3f, Pos(lamp).y, 2);
        mover.TurnOnImmediate();
        // On at once, then a tweened return: 1.2 s later the lamp is back at its start, still at
        // x=2.
        mover.ReturnToOriginalPosition();
        Seconds(1.2f);
        Equal(2f, Pos(lamp).x, 2);
        Equal(3f, Pos(lamp).y, 2);

        // a move shorter than the snap time ends at once, telling its listeners which way it went
        var ends = new List<bool>();
        mover.OnEndMovementEvent += ends.Add;
        // The 1 s tween is shorter than the 2 s snap time, so both moves end at once: going out
        // reports false and returning reports true.
        mover.timeToSnap = 2f;
        mover.DoTheMovement();
        mover.ReturnToOriginalPosition();
        Equal(new[] { false, true }, ends);

        // A conveyor: its child rides to the end at 2 u/s and starts over.
        GameObject belt = Go("Belt", -4f, 2f);
        // End is at (0,2); the box starts at the belt's own (-4,2).
        Transform end = Build.Object("End", belt.transform).transform, box = Build.Object("Box", belt.transform).transform;
        end.position = new Vector3(0f, 2f);
        var loop = belt.AddComponent<MovementRotationInfinite>();
        loop.origin = belt.transform; loop.destination = end; loop.toMove = new List<Transform>();
        belt.SetActive(true);
        Seconds(1f);
        // Trace: the box crosses -4 to 0 in 2 s, at 2 per second, so at 1 s it is at -2. At 2.5 s
        // it has wrapped at 2 s and gone 0.5 further, to -3.
        Equal(-2f, box.position.x, 1);
        Seconds(1.5f);
        Equal(-3f, box.position.x, 1);
        Clean();
    }

    [Fact]
    public void FakeParallaxFollowsTheCameraByItsMultiplier()
    {
        Prefs();
        CameraMovement cam = GameScenes.BuildCamera();
        Frames(2);
        GameObject layer = Go("FarHills", 0f, 0f);
        var parallax = layer.AddComponent<FakeParallax>();
        // The reference point is the camera's position when the layer starts.
        parallax.initialCameraPositionRelative = cam.transform.position;
        // Half of the camera's x and y movement, nothing on z.
        parallax.movementMultiplier = new Vector3(0.5f, 0.5f, 0f);
        layer.SetActive(true);
        Vector3 cam0 = cam.transform.position, layer0 = Pos(layer);

        // Her jump to the ceiling makes the camera rise more than 1.
        JumpUp();
        Seconds(2f);
        Vector3 moved = cam.transform.position - cam0;
        True(moved.y > 1f);
        // Worked example: if the camera rises 2, the layer rises 1.
        Equal(layer0.y + moved.y * 0.5f, Pos(layer).y, 2);
        Equal(layer0.x + moved.x * 0.5f, Pos(layer).x, 2);
        Clean();
    }

    [Fact]
    public void StateControllerRunsTimedStatesAndTheAnimatorMovesIt()
    {
        GameObject go = Go("Totem", 0f, 0f);
        var animator = go.AddComponent<Animator>();
        animator.DeclareState("Idle");
        // The Attack clip lasts 0.3 s, then the animator goes back to Idle; on exit, its behaviour
        // sets the controller to Rest.
        Animator.State attackClip = animator.DeclareState("Attack", 0.3f);
        attackClip.next = "Idle";
        attackClip.AddBehaviour<SMB_SetStateController>().onExitSetState = "Rest";
        var controller = go.AddComponent<StateController>();
        controller.animatorToSetParams = animator;
        var entered = new List<string>();
        controller.states = new List<State>();
        // Idle lasts 0.5 s, then goes to Attack. Attack has no duration or next state and fires
        // the Attack trigger. Rest lasts 0.5 s, then goes to Idle. Each state sets a bool named
        // after it plus "On".
        foreach (var (name, duration, next, trigger) in new[] { ("Idle", 0.5f, "Attack", ""), ("Attack", 0f, "", "Attack"), ("Rest", 0.5f, "Idle", "") })
        {
            var state = new State { stateName = name, stateDuration = duration, nextStateName = next, animatorTrigger = trigger, animatorBool = name + "On",
                onStateEnter = new UnityEvent(), onStateLeave = new UnityEvent() };
            state.onStateEnter.AddListener(() => entered.Add(name));
            controller.states.Add(state);
        }
        go.SetActive(true);

        // Timeline: Idle from 0 to 0.5 s, Attack from 0.5 s, Rest when the 0.3 s clip ends, then
        // Idle again 0.5 s later.
        Seconds(0.4f);
        Equal(new[] { "Idle" }, entered);
        True(animator.GetBool("IdleOn"));
        Seconds(0.2f);
        Equal(new[] { "Idle", "Attack" }, entered);
        // The trigger made the animator play Attack, and IdleOn was cleared when Idle was left.
        True(animator.GetCurrentAnimatorStateInfo(0).IsName("Attack") && !animator.GetBool("IdleOn"));
        Seconds(0.4f); // the clip ends: its behaviour sets Rest
        Equal(new[] { "Idle", "Attack", "Rest" }, entered);
        Seconds(0.5f);
        Equal(new[] { "Idle", "Attack", "Rest", "Idle" }, entered);
        Clean();
    }

    [Fact]
    public void GeneralFightsInPhasesAndItsDeathUnlocksTheStory()
    {
        Prefs();
        GameScenes.BuildCamera();
        new GameObject("StoryManager").AddComponent<StoryManager>();
        // The HUD's boss bar, which shows the boss health ratio.
        HUDBossInfo bar = GameScenes.BuildHud().bossHealthInfo;
        // A bystander with health; the phase change must destroy it.
        GameObject grunt = Go("Grunt", 6f, 1f);
        grunt.AddComponent<HealthContainer>();
        grunt.SetActive(true);

        // The first story event is checked at the finale; the second is checked once the boss
        // object is gone.
        AI_Boss_General general = GameScenes.BuildGeneral(new Vector2(0f, 3f), StoryEvent.Boss_Kill_1, StoryEvent.Boss_Kill_2);
        GameObject go = general.gameObject;
        go.SetActive(true);

        Seconds(0.6f); // the intro clip's event ends the intro
        // After the intro, the boss goes straight to the second phase and its head is active.
        Equal(AI_Boss_General.GeneralPhase.SECOND, general.currentPhase);
        True(general.head.gameObject.activeSelf);

        // A hand slams; the head comes, shows the boss bar and screams wisps.
        int frames = 0;
        while (general.currentAttack != AI_Boss_General.SecondPhaseAttack.Head && frames++ < 600) Frames(1);
        // The loop above waits up to 600 frames for the head attack.
        Equal(AI_Boss_General.SecondPhaseAttack.Head, general.currentAttack);
        Seconds(1.5f);
        True(bar.IsOn());
        Equal(1f, bar.fillBar.GetCurrentShownRate(), 2);
        True(Count("Wisp") >= 2);

        Hit(Pos(go), 2);
        Seconds(0.5f);
        // Worked example: the bar shows 7/9 after 2 damage, so the boss had 9 and is left with 7.
        Equal(7f / 9f, bar.fillBar.GetCurrentShownRate(), 2);

        // Below a third: all but player and boss die, Dandara floats, the last phase begins.
        Hit(Pos(go), 5);
        // Five more damage leaves 2 of 9, below a third (3), and the third phase starts in that
        // same call. The grunt is destroyed and she leaves the ground.
        Equal(AI_Boss_General.GeneralPhase.THIRD, general.currentPhase);
        True(grunt == null);
        False(_player.GetComponent<Jumper>().IsGrounded());
        Seconds(1.2f);
        // After 1.2 s the third-phase switchable is on and the first-phase object is hidden.
        True(general.thirdPhaseSwitchable.IsOn());
        False(general.theFirstPhase.activeSelf);

        Hit(Pos(go), 2);
        // The last 2 damage bring it to 0 and the finale, which sets the first event and hides the
        // bar.
        Equal(AI_Boss_General.GeneralPhase.FINALE, general.currentPhase);
        StoryManager story = PersistentSingleton<StoryManager>.instance;
        True(story.GetEvent(StoryEvent.Boss_Kill_1));
        False(bar.IsOn());
        Seconds(1.2f);
        // 1.2 s later the boss object is destroyed and the second event is set.
        True(go == null);
        True(story.GetEvent(StoryEvent.Boss_Kill_2));
        True(general.finalSwitchable.IsOn() && general.mapSwitchable.IsOn());
        Clean();
    }

    [Fact]
    public void EnemiesWithoutReachOrTargetStayPut()
    {
        GameObject go = Go("ShortJumper", -3f, 0.05f);
        JumperEnemy jumper = GameScenes.AddJumperEnemy(go);
        jumper.maxJumpDistance = 3f; // it aims up, at the ceiling 6 away
        var ai = go.AddComponent<AIJ_Random>();
        ai.groundedMaxAngle = ai.floatingMaxAngle = 0f;
        GameObject floater = Go("Floater", -6f, 3f);
        Rigidbody2D body = Body(floater, false);
        floater.AddComponent<AIA_FollowPlayer_Float>();
        go.SetActive(true);
        floater.SetActive(true);
        Seconds(1.5f);
        // In 1.5 s it neither moves nor takes a target, and it stays exactly where it started.
        False(jumper.IsMoving() || jumper.IsJumpTargeted());
        Equal(new Vector3(-3f, 0.05f), Pos(go));

        Object.Destroy(_player.gameObject); // she is gone: no more pull, no exceptions
        Frames(2);
        // The speed is read two frames after she is destroyed. With no gravity or drag, a body
        // that gets no more force keeps its velocity, so the speed must match to three places 1 s
        // later.
        float speed = body.velocity.magnitude;
        Seconds(1f);
        Equal(speed, body.velocity.magnitude, 3);
        Clean();
    }
}
