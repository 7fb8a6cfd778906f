/*
 * Drives the engine's glue components one scenario at a time: each test builds its objects, fills
 * their public fields, activates them, then advances simulated time with Seconds or Frames and
 * asserts on positions, velocities, animator parameters and colors. The three helpers build the
 * shared fixtures: an inactive object, a moving ball with a 0.25 radius circle, and a trigger box.
 * Every test ends by asserting that PlayerLoop.exceptions is empty, so an error logged inside an
 * engine callback fails the test even when the other assertions pass.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Host;
using Xunit;

namespace Dandara.Tests
{
    /// <summary>Animator helpers, procedural motion, physics helpers, tweened sprite effects.</summary>
    public class EngineGlueTests : EngineTest
    {
        // An inactive object, so that the fields are set before Awake/OnEnable, as the editor does.
        private static GameObject Inactive(string name, float x = 0f, float y = 0f)
        {
            // The object is deactivated before its position is set and before any component is
            // added, so callers can configure fields before activating it.
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = new Vector3(x, y, 0f);
            return go;
        }

        /// <summary>
        /// Builds an active body that starts simulating at once; gravityScale 0 makes it move in a
        /// straight line at the given velocity.
        /// </summary>
        private static Rigidbody2D Ball(float x, float y, Vector2 velocity, float gravityScale)
        {
            var go = new GameObject("Ball");
            go.transform.position = new Vector3(x, y, 0f);
            var body = go.AddComponent<Rigidbody2D>();
            body.gravityScale = gravityScale;
            body.velocity = velocity;
            go.AddComponent<CircleCollider2D>().radius = 0.25f;
            return body;
        }

        /// <summary>
        /// The box is centered on the object, so a size of (2, 2) on an object at the origin spans
        /// -1 to 1 on both axes.
        /// </summary>
        private static BoxCollider2D Zone(GameObject go, Vector2 size)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            box.isTrigger = true;
            return box;
        }

        #region animator helpers
        [Fact]
        public void AnimatorParameterColliderFollowsABodyThroughItsTrigger()
        {
            // The door's states carry the names of the bools, and the test expects the current
            // state to follow the Inside bool.
            var door = new GameObject("Door").AddComponent<Animator>();
            door.DeclareState("Closed");
            door.DeclareState("Inside");

            // The zone spans y -1 to 1, and the sensor's fields are set while the zone is
            // inactive.
            GameObject zoneGo = Inactive("Zone");
            Zone(zoneGo, new Vector2(2f, 2f));
            var sensor = zoneGo.AddComponent<AnimatorParameterCollider>();
            sensor.animator = door;
            sensor.insideBool = "Inside";
            sensor.outsideBool = "Outside";
            zoneGo.SetActive(true);

            // Falling at 4 units per second with no gravity, the ball is at y = 2 after 0.25 s, so
            // its lower edge at 1.75 is still above the zone.
            Ball(0f, 3f, new Vector2(0f, -4f), 0f);
            Seconds(0.25f);
            Assert.True(door.GetCurrentAnimatorStateInfo(0).IsName("Closed"));
            Assert.True(door.GetBool("Outside"));

            // At 0.75 s in total the ball is at y = 0, fully inside the zone, so Inside is set and
            // Outside is cleared.
            Seconds(0.5f);
            Assert.True(door.GetBool("Inside"));
            Assert.False(door.GetBool("Outside"));
            Assert.True(door.GetCurrentAnimatorStateInfo(0).IsName("Inside"));

            // At 1.5 s in total the ball is at y = -3, so its upper edge at -2.75 has left through
            // the bottom of the zone.
            Seconds(0.75f);
            Assert.False(door.GetBool("Inside"));
            Assert.True(door.GetCurrentAnimatorStateInfo(0).IsName("Closed"));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void CallEventOutsideOnTheOnStateStartsTheGameSceneLoad()
        {
            GameMenuTransitionManager manager = null;
            GameObject slot = null;
            // Scene builders are registered by name; LoadScene(0) then loads MainMenu, the first
            // one registered, and Frames(3) lets its objects activate.
            SceneManager.RegisterScene("MainMenu", () =>
            {
                GameObject root = Inactive("GameMenuTransitionManager");
                manager = root.AddComponent<GameMenuTransitionManager>();
                GameObject screen = Inactive("MainMenuToGame");
                var anim = screen.AddComponent<Animator>();
                anim.DeclareState("Off");
                anim.DeclareState("On").AddBehaviour<CallEventOutside>().eventID = 1;
                anim.DeclareState("Offing").AddBehaviour<CallEventOutside>().eventID = 5;
                // The manager's behaviour ID is 1, the eventID of the On state's behaviour, not
                // the 5 used by Offing.
                Build.Set(manager, "_onBehaviourID", 1);
                Build.Set(manager, "_mainMenuToGame", anim);
                Build.Set(manager, "_selectedSlotContainer", new GameObject("SelectedSlot").transform);
                manager.gameScene = "InitGame";
                root.SetActive(true);
                slot = new GameObject("Slot1");
            });
            // The InitGame builder makes a GameRoot object, so finding it later proves the scene's
            // contents were built, not just its name switched.
            SceneManager.RegisterScene("InitGame", () => new GameObject("GameRoot"));
            SceneManager.LoadScene(0);
            Frames(3);

            // The call itself does not switch scenes: MainMenu is still active right after it, and
            // InitGame is only reached after further frames.
            manager.TransitionMainMenuToGame(slot);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Frames(5);
            Assert.Equal("InitGame", SceneManager.GetActiveScene().name);
            Assert.NotNull(GameObject.Find("GameRoot"));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void AnimatorParameterOnEnableAppliesThePresetsOfTheMountedBool()
        {
            GameObject go = Inactive("Gate");
            var anim = go.AddComponent<Animator>();
            anim.DeclareState("Idle");
            anim.DeclareState("Open");
            var presets = go.AddComponent<AnimatorParameterOnInspector>();
            presets.animator = anim;
            presets.intEvents = new AnimatorParameterOnInspector.IntFeedbackEvent[0];
            // Floats can only be chosen by index into floatEvents, which has a single entry, index
            // 0.
            presets.floatEvents = new[] { new AnimatorParameterOnInspector.FloatFeedbackEvent { parameterName = "Speed", value = 2f } };
            presets.triggerEvents = new AnimatorParameterOnInspector.TriggerFeedbackEvent[0];
            // Two presets share the name Open with opposite values; the test expects Open to be
            // true while the component is enabled and false once it is disabled.
            presets.boolEvents = new[]
            {
                new AnimatorParameterOnInspector.BoolFeedbackEvent { parameterName = "Open", value = true },
                new AnimatorParameterOnInspector.BoolFeedbackEvent { parameterName = "Open", value = false },
            };
            var onEnable = go.AddComponent<AnimatorParameterOnEnable>();
            onEnable.triggers = new AnimatorParameterOnEnable.FunctionSet();
            onEnable.bools = new AnimatorParameterOnEnable.FunctionSet();
            onEnable.ints = new AnimatorParameterOnEnable.FunctionSet();
            onEnable.floats = new AnimatorParameterOnEnable.FunctionSet();
            // Index 0 sets Speed to 2.
            onEnable.floats.onEnable.Add(0);
            onEnable.floats.onEnable.Add(7);   // out of range: ignored
            onEnable.boolName = "Open";
            // The bool named Open is mounted, and the animator's Open state is expected to follow
            // it.
            onEnable.mountOnAwake = true;

            go.SetActive(true);
            Frames(2);
            Assert.True(anim.GetBool("Open"));
            Assert.Equal(2f, anim.GetFloat("Speed"));
            Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Open"));

            // Disabling only this component, not the object, is enough to clear Open and return
            // the animator to Idle.
            onEnable.enabled = false;
            Frames(2);
            Assert.False(anim.GetBool("Open"));
            Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
            Assert.Empty(PlayerLoop.exceptions);
        }
        [Fact]
        public void RigidbodyFeedbackShowsTheFallAndTheLandingOfACrate()
        {
            var floor = new GameObject("Floor");
            floor.transform.position = new Vector3(0f, -1f, 0f);
            // The floor's top surface is at y = -0.5.
            floor.AddComponent<BoxCollider2D>().size = new Vector2(10f, 1f);

            // The crate starts at y = 2 with the default box size, so it rests at y = 0 once it
            // lands on the floor.
            GameObject crate = Inactive("Crate", 0f, 2f);
            var body = crate.AddComponent<Rigidbody2D>();
            body.velocity = new Vector2(0.5f, 0f);
            crate.AddComponent<BoxCollider2D>();
            var anim = crate.AddComponent<Animator>();
            anim.DeclareState("Idle");
            anim.DeclareState("Land");
            var feedback = crate.AddComponent<RigidbodyFeedbackUpdate>();
            feedback.anim = anim;
            feedback.onCollisionEnterTrigger = "Land";
            feedback.events = new RigidbodyFeedback.Events { onCollisionEnter = new UnityEvent(), onCollisionExit = new UnityEvent() };
            feedback.sfxOnCollisionEnter = new SoundEffect();
            feedback.sfxOnCollisionExit = new SoundEffect();
            int landings = 0;
            feedback.events.onCollisionEnter.AddListener(() => landings++);
            crate.SetActive(true);

            // After 0.3 s the horizontal speed is still 0.5, and the vertical speed falls in the
            // expected range: with gravity near 9.81 it is about 9.81 × 0.3 ≈ -2.94.
            Seconds(0.3f);
            Assert.Equal(0.5f, anim.GetFloat("VelocityX"), 2);
            Assert.InRange(anim.GetFloat("VelocityY"), -3.2f, -2.6f);
            Assert.Equal(0, landings);
            Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"));

            // A fall of 2 units takes about 0.64 s, well within the 1.3 s elapsed so far, so
            // exactly one collision enter has fired and the Land trigger has moved the animator.
            Seconds(1f);
            Assert.Equal(1, landings);
            Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Land"));
            // The tolerance allows for slight penetration or bounce around the resting height of
            // 0.
            Assert.InRange(crate.transform.position.y, -0.1f, 0.05f);
            Assert.Empty(PlayerLoop.exceptions);
        }
        #endregion

        #region procedural motion
        [Fact]
        public void ConstantMovementCarriesAPlatformUntilDisabled()
        {
            GameObject go = Inactive("Platform");
            var body = go.AddComponent<Rigidbody2D>();
            body.isKinematic = true;
            var mover = go.AddComponent<ConstantMovement>();
            mover.toMoveBody = body;
            // The platform is kinematic, so gravity does not act on it and only the mover changes
            // its position.
            mover.vel = new Vector2(3f, 0f);
            go.SetActive(true);

            Seconds(1f);
            // At 3 units per second for 1 s the platform should be at x ≈ 3; the range absorbs the
            // step at which time starts and stops.
            Assert.InRange(go.transform.position.x, 2.8f, 3.1f);
            Assert.Equal(0f, go.transform.position.y, 3);

            mover.enabled = false;
            float stoppedAt = go.transform.position.x;
            Seconds(0.5f);
            // The upper margin of 0.06 allows for one step of movement already under way when the
            // mover was disabled.
            Assert.InRange(go.transform.position.x, stoppedAt - 0.001f, stoppedAt + 0.06f);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void OscillatorSwingsAndOnlyOptedInOnesFollowTheGlobalRetune()
        {
            // Lamp rests at y = 1 and opts into the global retune; Leaf rests at y = 0 and does
            // not.
            GameObject a = Inactive("Lamp", 1f, 1f);
            var global = a.AddComponent<Oscillator>();
            global.verticalFrequency = 1f;
            global.verticalAmplitude = 2f;
            global.addToGlobalOscillators = true;
            GameObject b = Inactive("Leaf", 5f, 0f);
            var local = b.AddComponent<Oscillator>();
            local.verticalFrequency = 1f;
            local.verticalAmplitude = 2f;
            a.SetActive(true);
            b.SetActive(true);

            // At 1 Hz a quarter period is 15 of 60 frames per second, so each object is at its
            // rest height plus its amplitude: 1 + 2 = 3 for Lamp, 0 + 2 = 2 for Leaf.
            Frames(15);   // a quarter of a period: the top of the swing
            Assert.Equal(3f, a.transform.position.y, 2);
            Assert.Equal(2f, b.transform.position.y, 2);
            Assert.Equal(1f, a.transform.position.x, 3);

            // Only the opted-in Lamp takes the new amplitude of 5, so its top becomes 1 + 5 = 6,
            // while Leaf keeps topping out at 2.
            Oscillator.ChangeGlobalVertical(1f, 5f);
            Frames(60);   // one more period: the top again
            Assert.Equal(6f, a.transform.position.y, 2);
            Assert.Equal(2f, b.transform.position.y, 2);

            // Once Lamp is inactive it no longer follows the global retune, so its amplitude stays
            // at 5 instead of becoming 1.
            a.SetActive(false);
            Oscillator.ChangeGlobalVertical(1f, 1f);
            Assert.Equal(5f, global.verticalAmplitude);
            Assert.Empty(PlayerLoop.exceptions);
        }
        #endregion

        #region physics helpers
        [Fact]
        public void ConstantForceOnAnExternalBodyAcceleratesIt()
        {
            Rigidbody2D body = Ball(0f, 0f, Vector2.zero, 0f);
            GameObject thruster = Inactive("Thruster");
            thruster.transform.SetParent(body.transform, false);
            // The parent body has no rotation, so the thruster's world rotation is its own 90°
            // turn.
            thruster.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            var force = thruster.AddComponent<ConstantForce2DExternalRigidbody>();
            force.rb = body;
            force.force = new Vector2(2f, 0f);
            // Together with the fixed force, the net push is (2, 1).
            force.relativeForce = new Vector2(1f, 0f);   // turned 90°: pushes up
            thruster.SetActive(true);

            // With the default mass of 1 and no gravity, 1 s gives a velocity of (2, 1) and a
            // displacement of half that, (1, 0.5).
            Seconds(1f);
            Assert.Equal(2f, body.velocity.x, 1);
            Assert.Equal(1f, body.velocity.y, 1);
            Assert.InRange(body.position.x, 0.95f, 1.1f);
            Assert.InRange(body.position.y, 0.45f, 0.55f);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void ChangeRigidbodyOnTriggerStopsGravityOfWhatEntersAndFreezeHoldsABody()
        {
            // The water spans y -3 to -1.
            GameObject zoneGo = Inactive("Water", 0f, -2f);
            Zone(zoneGo, new Vector2(4f, 2f));
            var change = zoneGo.AddComponent<ChangeRigidbodyOnTrigger>();
            change.gravityMultiplier = 0f;
            zoneGo.SetActive(true);

            // The ball's lower edge reaches y = -1 when the ball is at -0.75, after about 0.39 s
            // of free fall; from then on its gravity scale is 0.
            Rigidbody2D ball = Ball(0f, 0f, Vector2.zero, 1f);
            // After 1 s the ball has entered the water, so gravity scale is 0 and the ball is
            // still dynamic, not kinematic.
            Seconds(1f);
            Assert.Equal(0f, ball.gravityScale);
            Assert.False(ball.isKinematic);
            float speed = ball.velocity.y;
            Assert.True(speed < -1f);
            Seconds(0.5f);
            // The vertical speed is unchanged half a second later, which shows gravity stays off
            // and only the speed gained before entry remains.
            Assert.Equal(speed, ball.velocity.y, 3);

            // This ball starts with both sideways motion and gravity, so any movement would show
            // in its position.
            Rigidbody2D other = Ball(10f, 0f, new Vector2(1f, 0f), 1f);
            GameObject holder = Inactive("Holder");
            var freeze = holder.AddComponent<ChangeRigidbody2DProperties>();
            freeze.body = other;
            freeze.completelyStopWhileOn = true;
            holder.SetActive(true);
            Seconds(0.5f);
            Assert.Equal(new Vector3(10f, 0f, 0f), other.transform.position);

            // Disabling the component releases the constraints immediately, before any further
            // time passes.
            freeze.enabled = false;
            Assert.Equal(RigidbodyConstraints2D.None, other.constraints);
            Seconds(0.5f);
            // Free of the hold, half a second of gravity drops the ball about 1.2 units.
            Assert.True(other.transform.position.y < -0.5f);
            Assert.Empty(PlayerLoop.exceptions);
        }
        [Fact]
        public void ForceTowardsTargetHomesUntilTheTargetIsClearedAndObjectPlacerTeleports()
        {
            var target = new GameObject("Target");
            target.transform.position = new Vector3(0f, 5f, 0f);
            GameObject seeker = Inactive("Seeker");
            var body = seeker.AddComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            var homing = seeker.AddComponent<ForceTowardsTarget>();
            // The target sits straight above the seeker, so the force points only along +y.
            homing.obj = target;
            homing.force = 2f;
            seeker.SetActive(true);

            Seconds(1f);
            Assert.Equal(0f, body.velocity.x, 3);
            Assert.Equal(2f, body.velocity.y, 1);
            Assert.InRange(seeker.transform.position.y, 0.95f, 1.1f);

            // Clearing the target stops the force but not the motion, and with gravity off the
            // body keeps coasting at the same speed.
            homing.SetTarget(null);
            Vector2 coasting = body.velocity;
            Seconds(0.5f);
            Assert.Equal(coasting.y, body.velocity.y, 3);

            var spot = new GameObject("Spot");
            spot.transform.position = new Vector3(-4f, 2f, 0f);
            // The placer should copy both the position and the 90° rotation of its only place.
            spot.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            var placer = new GameObject("Placer").AddComponent<ObjectPlacer>();
            placer.places = new[] { spot.transform };
            // The target is moved at once, without waiting for a frame.
            placer.PlaceObject(target.transform);
            Assert.Equal(new Vector3(-4f, 2f, 0f), target.transform.position);
            Assert.Equal(90f, target.transform.eulerAngles.z, 2);
            Assert.Empty(PlayerLoop.exceptions);
        }
        #endregion

        #region tweened sprite effects
        [Fact]
        public void MaterialColorizerTweensTheMaterialThenCallsAfterColoring()
        {
            var material = new Material(Shader.Find("Sprites/Default"));
            GameObject go = Inactive("Crystal");
            var colorizer = go.AddComponent<MaterialColorizer>();
            colorizer.toColor = material;
            colorizer.doItAtStart = true;
            // Red and white share a red channel of 1, so only green and blue change during the
            // tween.
            colorizer.initialColor = Color.white;
            colorizer.finalColor = Color.red;
            colorizer.timeToColor = 1f;
            colorizer.afterColoring = new UnityEvent();
            int done = 0;
            colorizer.afterColoring.AddListener(() => done++);
            go.SetActive(true);

            Seconds(0.5f);
            // Halfway through the 1 s tween, green is somewhere between white's 1 and red's 0.
            Assert.InRange(material.color.g, 0.1f, 0.9f);
            Assert.Equal(1f, material.color.r, 3);
            Assert.Equal(0, done);

            Seconds(0.6f);
            Assert.Equal(Color.red, material.color);
            Assert.Equal(1, done);

            // Destroy takes effect at the end of the frame, so a frame must pass before the
            // material shows its initial white again.
            Object.Destroy(go);
            Frames(1);
            Assert.Equal(Color.white, material.color);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void SpriteVanishFadesOutOnEnableAndBackToItsOwnAlphaOnDisable()
        {
            GameObject go = Inactive("Ghost");
            var sprite = go.AddComponent<SpriteRenderer>();
            // The sprite starts at alpha 0.8, the value it should return to rather than full
            // opacity.
            sprite.color = new Color(1f, 1f, 1f, 0.8f);
            var anim = go.AddComponent<Animator>();
            var vanish = go.AddComponent<SpriteVanish>();
            vanish.toVanish = new[] { new SpriteVanish.VanishedEntity { sprite = sprite } };
            vanish.animatorsToLock = new[] { anim };
            vanish.doOnEnable = SpriteVanish.Behaviour.Vanish;
            vanish.doOnDisable = SpriteVanish.Behaviour.Reappear;
            vanish.vanishTime = 0.5f;
            int vanished = 0;
            vanish.OnAfterVanish += () => vanished++;
            // Activation runs the Vanish behaviour, and the 0.7 s wait gives the 0.5 s fade room
            // to finish.
            go.SetActive(true);

            // The animator is disabled while the sprite is vanished, and the after-vanish event
            // has fired once.
            Seconds(0.7f);
            Assert.Equal(0f, sprite.color.a, 3);
            Assert.Equal(1, vanished);
            Assert.False(anim.enabled);

            // Disabling the component runs the Reappear behaviour, which restores alpha 0.8 and
            // re-enables the animator.
            vanish.enabled = false;
            Seconds(0.7f);
            Assert.Equal(0.8f, sprite.color.a, 3);
            Assert.True(anim.enabled);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void FlickerColorLoopsUntilStoppedAndReturnsToTheNormalColor()
        {
            var go = new GameObject("Enemy");
            var sprite = go.AddComponent<SpriteRenderer>();
            var flicker = go.AddComponent<FlickerColor>();
            flicker.toChangeColor = new[] { sprite };
            flicker.weirdColor = Color.red;
            flicker.flickInTime = 0.25f;
            flicker.flickOutTime = 0.25f;
            // The object is active from the start, so one frame lets its startup callbacks run
            // before flicking begins.
            Frames(1);

            // A default sprite is white; each 0.25 s phase moves green to near 0 (red) and back to
            // near 1 (white).
            flicker.StartFlicking();
            Seconds(0.25f);
            Assert.True(sprite.color.g < 0.1f);
            Seconds(0.25f);
            Assert.True(sprite.color.g > 0.9f);
            Seconds(0.25f);
            Assert.True(sprite.color.g < 0.1f);   // still looping

            // Stopping restores white immediately, and half a second later the loop has not
            // resumed.
            flicker.StopFlicking();
            Assert.Equal(Color.white, sprite.color);
            Seconds(0.5f);
            Assert.Equal(Color.white, sprite.color);
            Assert.Empty(PlayerLoop.exceptions);
        }
        #endregion
    }
}
