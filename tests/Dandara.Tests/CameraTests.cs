/*
 * Tests of the camera in a small built room. Each test builds a camera, moves Dandara with Rewired
 * axes or calls the camera's own methods, and advances the engine by frames or seconds. It then
 * checks the camera's 2D position and orthographic size against numbers traced from the setup. The
 * constructor's room is shared by every CameraTests test, and each of them ends by asserting that
 * PlayerLoop.exceptions is empty. CameraStartTests instead starts the whole game and checks the
 * camera in the first room.
 */
using System;
using Host;
using Rewired;
using UnityEngine;
using Xunit;
using A = RewiredConsts.Action;

namespace Dandara.Tests
{
    /// <summary>
    /// Each test gets a fresh room from the constructor, and Dispose tears it down before the next
    /// test.
    /// </summary>
    public class CameraTests : EngineTest
    {
        /// <summary>
        /// Set once in the constructor and read through the Dandara property, so every assertion
        /// sees her current position.
        /// </summary>
        private readonly PlayerController _player;

        // A room: the managers the player talks to, a floor at y=0 from x=-12 to 12, a wall at x=12, Dandara at the origin.
        public CameraTests()
        {
            GameScenes.DefineInput();
            // The prefs object is inactive while its component is added, so the icon is in place
            // before the component's Awake and OnEnable run on activation.
            var prefs = new GameObject("PlayerPrefsManager");
            prefs.SetActive(false);
            prefs.AddComponent<PlayerPrefsManager>().icon = new GameObject("PrefsIcon").AddComponent<UnityEngine.UI.Image>();
            prefs.SetActive(true);
            GameScenes.BuildRoomManagers();
            // Centre y -0.25 with height 0.5 puts the floor's top at y=0, and width 24 spans x -12
            // to 12.
            GameScenes.BuildPlatform("Floor", new Vector2(0f, -0.25f), new Vector2(24f, 0.5f));
            // Centre x 12.25 with width 0.5 puts the wall's inner face at x=12, and height 20
            // around y=9 spans y -1 to 19.
            GameScenes.BuildPlatform("RightWall", new Vector2(12.25f, 9f), new Vector2(0.5f, 20f));
            // y=0.05 starts her just above the floor's top.
            _player = GameScenes.BuildPlayer(new Vector2(0f, 0.05f));
        }

        public override void Dispose()
        {
            // The list is static, so it would otherwise keep this test's health containers into
            // the next test.
            HealthContainer.allHealthContainers.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Holds the jump aim for two frames and then neutralises it, so the rest of the wait runs
        /// with no aim input.
        /// </summary>
        private static void Jump(float x, float y, float seconds)
        {
            ReInput.SetAxis(0, A.JumpAimHorizontal, x);
            ReInput.SetAxis(0, A.JumpAimVertical, y);
            Frames(2);
            ReInput.SetAxis(0, A.JumpAimHorizontal, 0f);
            ReInput.SetAxis(0, A.JumpAimVertical, 0f);
            Seconds(seconds);
        }

        /// <summary>
        /// A bare transform used as a camera view point or a teleport target.
        /// </summary>
        private static Transform Point(string name, float x, float y)
        {
            var t = new GameObject(name).transform;
            t.position = new Vector3(x, y, 0f);
            return t;
        }

        /// <summary>
        /// Defaults give no view point, a ratio of 0, an inner collider radius of 1 and an empty
        /// restriction. With ratio 1 in the area test, the camera settles on the point itself.
        /// </summary>
        private static CameraParameters Parameters(float size, Transform point = null, float ratio = 0f)
        {
            return new CameraParameters
            {
                positionAndOrientation = point, followeeToChangerRatio = ratio, innerColliderRadius = 1f,
                orthogonalSize = size, cameraRestriction = new CameraRestriction()
            };
        }

        // A designer's changer object, left inactive (the editor would have it enabled or not).
        private static T Changer<T>(string name, CameraParameters parameters, bool priority = false, int priorityValue = 0) where T : CameraChanger
        {
            var go = new GameObject(name);
            // Left inactive so the caller can set more fields first. An OnEnable changer only acts
            // once the test turns it on.
            go.SetActive(false);
            var changer = go.AddComponent<T>();
            changer.cameraParameters = parameters;
            changer.hasPriority = priority;
            changer.priorityValue = priorityValue;
            return changer;
        }

        /// <summary>
        /// Drops z, so comparisons with the camera at z=-10 are made in the plane.
        /// </summary>
        private Vector2 Dandara { get { return _player.transform.position; } }

        private static void Size(float expected)
        {
            // Allows ±0.05 around the expected orthographic size.
            Assert.InRange(Camera.main.orthographicSize, expected - 0.05f, expected + 0.05f);
        }

        private static void Near(Vector2 expected, Vector3 actual, float tolerance)
        {
            // The Vector3 is compared as a Vector2, so the camera's z of -10 does not count toward
            // the distance.
            Assert.True(Vector2.Distance(expected, actual) <= tolerance, "expected " + expected + " got " + actual);
        }

        // the camera starts on Dandara and follows her jump, never letting her leave the follow box (30% x 50% of the screen).
        [Fact]
        public void CameraFollowsDandaraInsideTheFollowBox()
        {
            CameraMovement cam = GameScenes.BuildCamera();
            Frames(2);
            // After two frames the camera already sits on her, with no travel from its build
            // position.
            Near(Dandara, cam.transform.position, 0.01f);
            Assert.Equal(-10f, cam.transform.position.z);
            Size(8.25f);

            // 8.25 * aspect is half the screen width in world units. Scaling it by
            // followBoundaries.x gives the horizontal half of the follow box, and 0.05 is slack.
            float halfBox = 8.25f * Camera.main.aspect * cam.followBoundaries.x + 0.05f;
            ReInput.SetAxis(0, A.JumpAimHorizontal, 1f);
            Frames(2);
            ReInput.SetAxis(0, A.JumpAimHorizontal, 0f);
            float maxLag = 0f;
            // Sixty frames of the jump, recording the largest horizontal gap between her and the
            // camera.
            for (int i = 0; i < 60; i++)
            {
                Frames(1);
                maxLag = Mathf.Max(maxLag, Mathf.Abs(Dandara.x - cam.transform.position.x));
            }
            // Past x=11 she has crossed the room to the wall at x=12.
            Assert.True(Dandara.x > 11f);
            // A lag of at least 1 shows the camera trails her rather than being locked on. A lag
            // no larger than halfBox shows she never left the box.
            Assert.InRange(maxLag, 1f, halfBox);
            // Once she has stopped, 1.5 s lets the camera close the remaining gap.
            Seconds(1.5f);
            Near(Dandara, cam.transform.position, 0.05f);
            Assert.Empty(PlayerLoop.exceptions);
        }

        // an area's trigger hands the camera its point and size while Dandara is inside (through the physics pass);
        // leaving it gives the camera back to her. A crate falling through it changes nothing.
        [Fact]
        public void AreaTriggerTakesTheCameraWhileDandaraIsInside()
        {
            CameraMovement cam = GameScenes.BuildCamera();
            // Ratio 1 makes the camera settle on the view point (9,3) itself, at size 10.
            var area = Changer<CameraChangerTrigger>("Area", Parameters(10f, Point("AreaView", 9f, 3f), 1f));
            // An 8x12 box centred at (9,3) spans x 5 to 13 and y -3 to 9, so Dandara at the origin
            // starts outside it.
            area.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(8f, 12f);
            area.transform.position = new Vector3(9f, 3f, 0f);
            // Activated only after the collider exists, so the trigger is complete when it turns
            // on.
            area.gameObject.SetActive(true);
            var crate = new GameObject("Crate");
            // At x=9 the crate falls straight through the area's box from above.
            crate.transform.position = new Vector3(9f, 12f, 0f);
            crate.AddComponent<Rigidbody2D>();
            crate.AddComponent<BoxCollider2D>();
            Seconds(1.5f);
            // The crate has fallen below the area's centre, yet the camera is still on Dandara, so
            // only she moves the camera.
            Assert.True(crate.transform.position.y < 3f);
            Near(Dandara, cam.transform.position, 0.01f);

            Jump(1f, 0f, 3f);
            // x > 11 is inside the box's x range of 5 to 13.
            Assert.True(Dandara.x > 11f);
            Near(new Vector2(9f, 3f), cam.transform.position, 0.2f);
            Size(10f);

            Jump(-1f, 0f, 3f);
            // x < 4 is left of the box's edge at x=5, so she has left the area.
            Assert.True(Dandara.x < 4f);
            Near(Dandara, cam.transform.position, 0.2f);
            Assert.Empty(PlayerLoop.exceptions);
        }

        // a changer turned on pushes its parameters; a changer with priority wins over it while on; a rect restriction keeps
        // the view's centre inside the rect and a circle one on the circle, whatever Dandara does.
        [Fact]
        public void PriorityChangerWinsAndRestrictionsKeepTheViewInside()
        {
            CameraMovement cam = GameScenes.BuildCamera();
            CameraParameters rect = Parameters(8f, Point("RoomOrigin", 0f, 0f));
            // Rect(4,3,2,2) covers x 4 to 6 and y 3 to 5.
            rect.cameraRestriction.rectangle = new Rect(4f, 3f, 2f, 2f);
            var room = Changer<CameraChangerOnEnable>("Room", rect);
            CameraParameters circle = Parameters(7f, Point("ArenaOrigin", 0f, 0f));
            circle.cameraRestriction.usingCircle = true;
            circle.cameraRestriction.circle = new Circle { center = new Vector2(-6f, 2f), radius = 1f };
            // Priority with value 1, while the room has no priority.
            var arena = Changer<CameraChangerOnEnable>("Arena", circle, true, 1);
            Frames(2);

            room.gameObject.SetActive(true);
            Seconds(3f);
            // Dandara at (0,0.05) is clamped to the rect's nearest point, (4,3).
            Near(new Vector2(4f, 3f), cam.transform.position, 0.05f);
            Size(8f);

            arena.gameObject.SetActive(true);
            Seconds(3f);
            // One decimal of precision on the distance to the circle's centre: the view sits on
            // the circle of radius 1.
            Assert.Equal(1f, Vector2.Distance(new Vector2(-6f, 2f), cam.transform.position), 1);
            // The nearest point of the circle to Dandara, who is right of its centre, lies on its
            // right side.
            Assert.True(cam.transform.position.x > -6f);
            Size(7f);

            arena.gameObject.SetActive(false);
            Jump(1f, 0f, 3f);
            Assert.True(Dandara.x > 11f);
            // Turning the arena off gives the view back to the room. Dandara at x > 11 is clamped
            // to the rect's right edge x=6 and bottom y=3.
            Near(new Vector2(6f, 3f), cam.transform.position, 0.05f);
            Assert.Empty(PlayerLoop.exceptions);
        }

        // aiming moves the view towards the aim (capped by the global camera data) and zooms out; after the aim stops the
        // view waits, then comes back and zooms in again.
        [Fact]
        public void AimOffsetsAndZoomsOutThenComesBack()
        {
            CameraMovement cam = GameScenes.BuildCamera();
            // These global values set the cap, sensitivity, zoom and return delay that the
            // assertions below are built from.
            ScreenFXManager.CameraData data = PersistentSingleton<ScreenFXManager>.instance.GlobalCameraParameters;
            Frames(2);

            cam.SetAim(Dandara + new Vector2(10f, 0f));
            Seconds(3f);
            // An aim 10 units away is capped, so the offset equals cameraAimVectorMaxLength.
            Near(Dandara + new Vector2(data.cameraAimVectorMaxLength, 0f), cam.transform.position, 0.05f);
            Size(8.25f * data.cameraZoomMultiplier);

            cam.SetAim(Dandara + new Vector2(5.5f, 0f));
            Seconds(2f);
            // An aim 5.5 units away gives an offset of 5.5 * sensitivity, so this aim is taken to
            // be under the cap.
            Near(Dandara + new Vector2(5.5f * data.cameraAimVectorSensitivity, 0f), cam.transform.position, 0.05f);
            cam.StopAim(false);
            // Halfway through the back delay, the view has not yet come back.
            Seconds(data.cameraAimVectorBackDelay * 0.5f);
            Assert.True(cam.transform.position.x - Dandara.x > 2.5f);
            Seconds(3f);
            Near(Dandara, cam.transform.position, 0.05f);
            Size(8.25f);
            Assert.Empty(PlayerLoop.exceptions);
        }

        // the dramatic zoom takes the camera from CameraMovement, zooms into the target and gives it back when stopped.
        [Fact]
        public void DramaticZoomTakesOverAndGivesBack()
        {
            CameraMovement cam = GameScenes.BuildCamera();
            Frames(2);
            // Zooms toward a point at (2,1) in the Interact style.
            cam.StartDramaticZoom(ScreenFXManager.DramaticZoomStyle.Interact, Point("Chest", 2f, 1f));
            Seconds(2f);
            // The zoom drives the camera while it runs, so CameraMovement is disabled.
            Assert.False(cam.enabled);
            Near(new Vector2(2f, 1f), cam.transform.position, 0.01f);
            // 8.25 * 0.7 = 5.775.
            Size(8.25f * 0.7f);

            cam.StopDramaticZoom();
            Seconds(3f);
            // Stopping re-enables CameraMovement, which then brings the view back to Dandara and
            // to size 8.25.
            Assert.True(cam.enabled);
            Near(Dandara, cam.transform.position, 0.05f);
            Size(8.25f);
            Assert.Empty(PlayerLoop.exceptions);
        }

        // a screen shake jolts the view around its place for its duration, then it settles; a teleport with a dry cut puts
        // the camera on Dandara at once, one without lets it travel.
        [Fact]
        public void ScreenShakeSettlesAndDryCutJumpsAtOnce()
        {
            CameraMovement cam = GameScenes.BuildCamera();
            Frames(2);
            cam.ScreenShake(new Vector3(2f, 2f, 0f), 1f);
            float maxJolt = 0f;
            // Twenty frames of the one-second shake, recording the farthest the view strays from
            // Dandara.
            for (int i = 0; i < 20; i++)
            {
                Frames(1);
                maxJolt = Mathf.Max(maxJolt, Vector2.Distance(Dandara, cam.transform.position));
            }
            // A jolt of at least 0.1 shows the shake moved the view, and at most 1.42 bounds how
            // far.
            Assert.InRange(maxJolt, 0.1f, 1.42f);
            Seconds(1f);
            // Once the duration is over, the view settles back on her to within 0.001.
            Near(Dandara, cam.transform.position, 0.001f);

            var cut = new GameObject("DryCutTeleporter");
            // Inactive while configured, because teleportOnEnable fires on activation.
            cut.SetActive(false);
            var teleporter = cut.AddComponent<PlayerTeleporter>();
            teleporter.teleportTo = Point("Far", -8f, 0.05f);
            teleporter.teleportOnEnable = true;
            teleporter.cameraDryCut = true;
            cut.SetActive(true);
            // Checked with no frame advanced, so a dry cut moves the camera during the activation
            // itself.
            Near(new Vector2(-8f, 0.05f), cam.transform.position, 0.01f);

            var travel = new GameObject("Teleporter");
            travel.SetActive(false);
            teleporter = travel.AddComponent<PlayerTeleporter>();
            teleporter.teleportTo = Point("Back", 0f, 0.05f);
            teleporter.teleportOnEnable = true;
            travel.SetActive(true);
            Frames(1);
            // One frame after a teleport from x=-8 to x=0 without a dry cut, the camera is still
            // left of -3, so it is travelling.
            Assert.True(cam.transform.position.x < -3f);
            Assert.Empty(PlayerLoop.exceptions);
        }

        // free movement hands the camera to the stick (CameraMovement lets go) and back.
        [Fact]
        public void FreeMovementLetsTheStickMoveTheCamera()
        {
            CameraMovement cam = GameScenes.BuildCamera();
            // FreeCamera sits on the camera's own object and starts disabled.
            FreeCamera free = cam.GetComponent<FreeCamera>();
            Frames(2);
            Assert.False(free.enabled);

            cam.StartFreeMovement();
            ReInput.SetAxis(0, A.UIHorizontal, 1f);
            Seconds(1f);
            ReInput.SetAxis(0, A.UIHorizontal, 0f);
            Frames(1);
            Assert.False(cam.enabled);
            // Starting from x=0 with the stick held for 1 s, the camera moves about
            // movementVelocity * 1 s, checked within ±10%.
            Assert.InRange(cam.transform.position.x, free.movementVelocity * 0.9f, free.movementVelocity * 1.1f);
            // Only the horizontal axis was pushed, so y stays at her height to three decimals.
            Assert.Equal(Dandara.y, cam.transform.position.y, 3);

            cam.StopFreeMovement();
            Seconds(4f);
            Assert.True(cam.enabled);
            Near(Dandara, cam.transform.position, 0.05f);
            Assert.Empty(PlayerLoop.exceptions);
        }

        // the legacy camera follows Dandara; its trigger stacks its options (static view, size) while she is inside, only
        // for her (a crate falling through changes nothing), and unstacks them when she leaves.
        [Fact]
        public void LegacyCameraStacksTheTriggerOptions()
        {
            // The legacy camera is built by hand, inactive, so tag, position, Camera and options
            // are all set before its components enable.
            var go = new GameObject("Main Camera");
            go.SetActive(false);
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0f, 0f, -10f);
            go.AddComponent<Camera>().orthographic = true;
            var cam = go.AddComponent<CameraMovement_old>();
            cam.options = new CameraMovement_old.CameraOptions { mode = CameraMovement_old.CameraMode.Follow };
            go.SetActive(true);

            var area = new GameObject("Area");
            area.transform.position = new Vector3(9f, 3f, 0f);
            var box = area.AddComponent<BoxCollider2D>();
            box.size = new Vector2(8f, 12f);
            // Unlike CameraChangerTrigger's box, this collider is made a trigger explicitly.
            box.isTrigger = true;
            var trigger = area.AddComponent<CameraChangerTrigger_old>();
            // The stacked options make a static view on (9,3) at size 10, with limits from -30 to
            // 30 on both axes.
            trigger.optToStack = new CameraMovement_old.CameraOptions
            {
                mode = CameraMovement_old.CameraMode.Static, initialPositionAndOrientation = Point("AreaView", 9f, 3f),
                orthogonalSize = 10f, orthogonalZoomSize = 12f, cameraLimits = new Rect(-30f, -30f, 60f, 60f)
            };
            Seconds(1f);
            // In follow mode the view sits above her by followYOffset, and 6.25 is its default
            // size.
            Near(Dandara + Vector2.up * cam.options.followYOffset, go.transform.position, 0.1f);
            Size(6.25f);

            var crate = new GameObject("Crate");
            crate.transform.position = new Vector3(9f, 12f, 0f);
            crate.AddComponent<Rigidbody2D>();
            crate.AddComponent<BoxCollider2D>();
            Seconds(1f);
            Size(6.25f);
            // The crate leaves the stack with its single base entry.
            Assert.Single(cam.optionsStack);

            Jump(1f, 0f, 3f);
            Assert.True(Dandara.x > 11f);
            // While she is inside, the trigger's options are pushed on top, making two entries.
            Assert.Equal(2, cam.optionsStack.Count);
            Near(new Vector2(9f, 3f), go.transform.position, 0.05f);
            Size(10f);

            Jump(-1f, 0f, 3f);
            Assert.True(Dandara.x < 4f);
            // Leaving pops them, back to the single base entry and its size.
            Assert.Single(cam.optionsStack);
            Size(6.25f);
            Assert.True(Vector2.Distance(Dandara, go.transform.position) < 1.5f);
            Assert.Empty(PlayerLoop.exceptions);
        }
    }

    /// <summary>
    /// Runs the real start of the game, with no hand-built room.
    /// </summary>
    public class CameraStartTests : EngineTest
    {
        // In the start: the game scene's main camera (kept by the GameManager) shows Dandara in the first room.
        [Fact]
        public void TheGameScenesCameraShowsDandaraInTheFirstRoom()
        {
            StartGame();
            Seconds(4f);
            // A newly added Xbox One joystick taps NextDialogue, which makes the player a gamepad
            // user so the menus take Submit.
            ReInput.TapButton(0, A.NextDialogue, ReInput.controllers.AddJoystick("Xbox One Controller")); // a gamepad player: menus select
            Seconds(6f);
            // Two Submits two frames apart pass the menus before the first room loads.
            UnityEngine.EventSystems.EventSystem.current.Submit();
            Frames(2);
            UnityEngine.EventSystems.EventSystem.current.Submit();
            Seconds(4f);
            // The first room reached is RoomCamp.
            Assert.Equal(GameScenes.RoomCamp, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            CameraMovement cam = CameraMovement.instance;
            Assert.NotNull(cam);
            Vector2 dandara = PersistentSingleton<GameManager>.instance.GetPlayer().transform.position;
            // She is checked against the camera singleton within 1 unit.
            Assert.True(Vector2.Distance(dandara, cam.transform.position) < 1f, dandara + " vs " + cam.transform.position);
        }
    }
}
