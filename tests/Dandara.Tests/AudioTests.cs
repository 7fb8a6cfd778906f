/*
 * Drives the game's music, sound-effect, mixer-snapshot and rumble components on the test player
 * loop and checks them against fade and clip lengths. Managers builds the menu's audio managers
 * plus the PlayerPrefsManager the volume reads. Helpers create objects inactive, set their fields
 * and then activate them, as a loaded scene would. Walker moves a kinematic Player body at a
 * constant speed into the trigger boxes that Zone makes. Music and Sfx find sources by clip name
 * on MusicManager's channel children and in SoundFXManager's pool, inactive ones included. The
 * rumble tests add a joystick, make it the last active controller, and read each motor's
 * vibration.
 */
using System.Collections.Generic;
using System.Linq;
using Dandara.Audio;
using Dandara.Rumble;
using Host;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks.JalviVia.Sound;
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Dandara.Tests
{
    // Sound and rumble jobs on the stand-in's player loop, with the audio managers of the host's menu scene.
    public class AudioTests : EngineTest
    {
        /// <summary>
        /// Resets the logos flag that the title-music test sets.
        /// </summary>
        public override void Dispose() { MainMenuManager.HAS_SHOWN_LOGOS = false; base.Dispose(); }

        /// <summary>
        /// The mixer whose snapshot names and exposed floats the tests assert.
        /// </summary>
        private static AudioMixer Mixer { get { return PersistentSingleton<VolumeManager>.instance.mainVolumeMixer; } }

        // The menu's audio managers, and Boot's PlayerPrefsManager that the volume reads.
        private static void Managers()
        {
            var prefs = Inactive("PlayerPrefsManager");
            // PlayerPrefsManager gets its icon image while inactive, before it wakes.
            prefs.AddComponent<PlayerPrefsManager>().icon = new GameObject("SaveIcon", typeof(RectTransform)).AddComponent<Image>();
            prefs.SetActive(true);
            GameScenes.BuildAudio();
        }

        // Fields are set before the messages, as a loaded scene has them.
        private static GameObject Inactive(string name, float x = 0f)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            // x places the object; zones and walkers are centred on it.
            go.transform.position = new Vector3(x, 0f, 0f);
            return go;
        }

        /// <summary>
        /// An EventSystem is added only if there is none, so Click and Move have one to act on.
        /// </summary>
        private static void Events() { if (EventSystem.current == null) new GameObject("EventSystem").AddComponent<EventSystem>(); }

        private static List<AudioSource> Sfx(string clip)
        {
            // Includes inactive sources, so sources that have gone back to the pool can still be
            // checked.
            return PersistentSingleton<SoundFXManager>.instance.GetComponentsInChildren<AudioSource>(true)
                .Where(s => s.clip != null && s.clip.name == clip).ToList();
        }

        private static AudioSource Music(string channel, string clip)
        {
            // channel is a child such as "Main", "Ambient" or "Battle". The result is null when no
            // source on that channel holds the clip.
            return GameObject.Find("MusicManager").transform.Find(channel).GetComponents<AudioSource>()
                .FirstOrDefault(s => s.clip != null && s.clip.name == clip);
        }

        /// <summary>
        /// Crossfade: one second out for the old music, one second in for the new.
        /// </summary>
        private static MusicTransitionParameters Crossfade() { return new MusicTransitionParameters { fadingType = MusicTransitionParameters.FadeType.CrossFade, volumeFadeOutTime = 1f, volumeFadeTime = 1f }; }

        private static Transform Walker(float x, float speed)
        {
            var go = Inactive("Player", x);
            go.tag = "Player";
            go.SetActive(true);
            // A 1×2 box, so the body's front edge is 0.5 ahead of x.
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
            var body = go.AddComponent<Rigidbody2D>();
            // A kinematic body keeps its velocity with no gravity, so it moves speed units each
            // second. Tagged Player so the triggers react to it.
            body.isKinematic = true;
            body.velocity = new Vector2(speed, 0f);
            return go.transform;
        }

        private static T Zone<T>(float x, float width) where T : Component
        {
            var box = Inactive(typeof(T).Name, x).AddComponent<BoxCollider2D>();
            // A trigger 4 high and width wide, centred on x.
            box.size = new Vector2(width, 4f);
            box.isTrigger = true;
            return box.gameObject.AddComponent<T>();
        }

        private static void RoomMusic(MusicID music)
        {
            var go = Inactive("RoomMusic");
            var changer = go.AddComponent<MusicChanger>();
            changer.music = music;
            changer.customTransition = Crossfade();
            // Activated once music and transition are set, so the request is made with the
            // crossfade.
            go.SetActive(true);
        }

        private static SoundSource Asset(SFXSource category, params string[] clips)
        {
            var asset = ScriptableObject.CreateInstance<SoundSource>();
            asset.source = category;
            // One random choice per clip name. The other lists start empty, so only what a test
            // adds plays along.
            asset.randomSounds = clips.Select(c => new SoundSource.SourceSingleAudio { clip = GameScenes.Clip(c, 1f) }).ToArray();
            asset.atTheSameTimeSounds = new SoundSource.SourceSingleAudio[0];
            asset.toPlayAlong = new SoundSource.PlayAlongSources[0];
            asset.whenUsedAsLoop = new SoundSource.LoopParameters();
            return asset;
        }

        [Fact]
        public void AreaMusicPlaysIntroThenLoopAndCrossfadesInAMusicZone()
        {
            Managers();
            RoomMusic(MusicID.MainTheme);
            // A box from 5 to 15. startMusicOnStart is false, so camp music starts only when the
            // walker enters.
            var camp = Zone<MusicChangerTrigger>(10f, 10f);
            camp.music = MusicID.CampTheme;
            camp.customTransition = Crossfade();
            camp.startMusicOnStart = false;
            camp.gameObject.SetActive(true);

            Seconds(0.5f);
            AudioSource intro = Music("Main", "MainTheme_Intro"), loop = Music("Main", "MainTheme");
            Assert.True(intro.isPlaying);
            // Half a second into the one-second fade-in, the volume is partway up.
            Assert.InRange(intro.volume, 0.2f, 0.8f);
            Seconds(4f);
            Assert.False(intro.isPlaying);
            Assert.True(loop.isPlaying && loop.loop && loop.time > 0f);

            // The front edge starts at 3.5 and reaches the zone edge at 5 after 0.3 s at 5
            // units/s. The crossfade has finished by 1.5 s.
            Walker(3f, 5f);
            Seconds(1.5f);
            Assert.True(Music("Main", "CampTheme").isPlaying);
            Assert.Equal(1f, Music("Main", "CampTheme").volume);
            Assert.Null(Music("Main", "MainTheme"));
            Assert.True(Music("Ambient", "Camp_Ambient").isPlaying);

            // The back edge leaves 15 at 2.5 s, and the room's music comes back starting from its
            // intro.
            Seconds(4.5f);
            Assert.True(Music("Main", "MainTheme_Intro").isPlaying);
            Assert.Null(Music("Main", "CampTheme"));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void NearbyEnemyTurnsTheSecondaryMusicSnapshotOnAndOff()
        {
            Managers();
            RoomMusic(MusicID.CampTheme);
            // The enemy stands at x 20; the player moves to 12 (8 away) and then to 35 (15 away).
            new GameObject("Enemy").AddComponent<BattleMusicChanger>().transform.position = new Vector3(20f, 0f, 0f);
            Transform player = Walker(0f, 0f);
            // The checker measures distance from this transform.
            player.gameObject.AddComponent<BattleMusicChangerChecker>().transformToUse = player;
            Seconds(2f);
            player.position = new Vector3(12f, 0f, 0f);
            Seconds(0.5f);
            Assert.Equal("Battle", Mixer.currentSnapshot.name);

            player.position = new Vector3(35f, 0f, 0f);
            Seconds(4.5f);
            Assert.Equal("Normal", Mixer.currentSnapshot.name);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void BattleLayerStartsInSyncWithTheMainTrackAndFadesOut()
        {
            Managers();
            RoomMusic(MusicID.CampTheme);
            var arena = Inactive("BossArena");
            var toggler = arena.AddComponent<BattleMusicToggler>();
            toggler.music = MusicID.BossTheme;
            toggler.beginOnEnable = toggler.endOnDisable = true;
            // Three seconds into the camp theme, so the sync check compares times above zero.
            Seconds(3f);

            arena.SetActive(true);
            Frames(1);
            AudioSource main = Music("Main", "CampTheme"), layer = Music("Battle", "BossTheme_Layer");
            Assert.True(layer.isPlaying);
            // The layer starts within 0.02 s of the main track's position.
            Assert.InRange(layer.time - main.time, -0.02f, 0.02f);
            Seconds(2.1f);
            Assert.Equal(1f, layer.volume, 3);

            arena.SetActive(false);
            Seconds(1.5f);
            // Halfway through the fade-out, the volume is about half.
            Assert.InRange(layer.volume, 0.3f, 0.7f);
            arena.SetActive(true); // back in before the fade-out ends: the old fade does not stop the new one
            Seconds(3f);
            Assert.True(layer.gameObject.activeSelf && layer.isPlaying);
            arena.SetActive(false);
            Seconds(3.5f);
            // The layer's object is deactivated once the fade-out ends, 3.5 s after the last
            // disable.
            Assert.False(layer.gameObject.activeSelf);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void SnapshotZonePauseAndSceneChangeSetTheMixerSnapshot()
        {
            Managers();
            var cave = Zone<SnapshotChangerTrigger>(10f, 4f);
            cave.onOn = new[] { Mixer.FindSnapshot("Muffled") };
            // onOff is empty and backToOldSnapshotWhenOff is set, so leaving the zone brings back
            // the previous snapshot.
            cave.onOff = new AudioMixerSnapshot[0];
            cave.backToOldSnapshotWhenOff = true;
            cave.timeToOn = cave.timeToOff = 0.5f;
            cave.gameObject.SetActive(true);
            // The zone spans 8 to 12. The walker's front edge reaches 8 at 0.3 s and its back edge
            // passes 12 at 1.3 s, so it is inside at 1 s and out by 3 s.
            Walker(6f, 5f);

            Seconds(1f);
            Assert.Equal("Muffled", Mixer.currentSnapshot.name);
            // The Muffled snapshot puts the exposed Lowpass at 600.
            Assert.True(Mixer.GetFloat("Lowpass", out float lowpass) && lowpass == 600f);
            Seconds(2f);
            Assert.Equal("Normal", Mixer.currentSnapshot.name);

            AudioManager audio = PersistentSingleton<AudioManager>.instance;
            // Set at once, so unpausing must return to MuffledCamp and not to Normal.
            audio.TransitionToSnapshot(Mixer.FindSnapshot("MuffledCamp"), 0f);
            audio.TransitionToPause();
            Seconds(0.5f);
            Assert.Equal("Paused", Mixer.currentSnapshot.name);
            audio.TransitionToUnpause();
            Seconds(0.5f);
            Assert.Equal("MuffledCamp", Mixer.currentSnapshot.name);
            PersistentSingleton<SoundFXManager>.instance.MuffleSoundToChangeScene(SoundFXManager.MuffleSoundStyle.Death, 0.2f);
            Seconds(0.3f);
            Assert.Equal("MuffledDeath", Mixer.currentSnapshot.name);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void PlayingMusicIsNotRestartedAndUnsetIdsChangeNothing()
        {
            Managers();
            RoomMusic(MusicID.CampTheme);
            Seconds(2f);
            AudioSource camp = Music("Main", "CampTheme");
            RoomMusic(MusicID.CampTheme);
            RoomMusic(MusicID.Nothing);
            Seconds(1f);
            // Two seconds plus one makes about 3 s. Requesting the same music again did not
            // restart it, and Nothing did not stop it.
            Assert.InRange(camp.time, 2.9f, 3.1f);

            // A toggler with no music set, and one that starts and stops Credits. Neither leaves a
            // Battle source playing.
            new GameObject("Unset").AddComponent<BattleMusicToggler>().StartBattleMusic();
            var other = new GameObject("Other").AddComponent<BattleMusicToggler>();
            other.music = MusicID.Credits;
            other.StartBattleMusic();
            other.StopBattleMusic();
            Frames(2);
            Assert.DoesNotContain(GameObject.Find("MusicManager").transform.Find("Battle").GetComponents<AudioSource>(), s => s.isPlaying);
        }

        // The menu's options, opened with a gamepad past the save warning; down from Language is the music slider.
        private static Slider MenuMusicSlider()
        {
            // The first joystick is reused if there is one; otherwise one is added.
            Controller pad = ReInput.controllers.Joysticks.Count > 0 ? ReInput.controllers.Joysticks[0] : ReInput.controllers.AddJoystick("Xbox One Controller");
            foreach (int action in new[] { RewiredConsts.Action.NextDialogue, RewiredConsts.Action.ToggleOptions })
            {
                ReInput.TapButton(0, action, pad);
                Seconds(1f);
            }
            // One pulse of vertical input, released after two frames, moves the selection down
            // once.
            ReInput.SetAxis(0, RewiredConsts.Action.UIVertical, -1f, pad);
            Frames(2);
            ReInput.SetAxis(0, RewiredConsts.Action.UIVertical, 0f, pad);
            Frames(2);
            return EventSystem.current.currentSelectedGameObject.GetComponent<Slider>();
        }

        [Fact]
        public void TitleMusicPlaysAndTheVolumeSliderSetsSavesAndRestores()
        {
            MainMenuManager.HAS_SHOWN_LOGOS = true;
            StartGame();
            Seconds(4.5f);
            Assert.Equal(MusicID.MainTheme, PersistentSingleton<MusicManager>.instance.GetCurrentMusic());
            Assert.True(Music("Main", "MainTheme_Intro").isPlaying);
            Slider music = MenuMusicSlider();
            Assert.Equal(1f, music.value);
            // Five steps left take the slider from 1 to 0.5, 0.1 per step.
            for (int i = 0; i < 5; i++) EventSystem.current.Move(MoveDirection.Left);
            Frames(1);
            Assert.Equal(0.5f, music.value, 3);
            Assert.True(Mixer.GetFloat("MusicVolume", out float db));
            // 20·log10(0.5) ≈ −6.02 dB.
            Assert.Equal(-6.02f, db, 2);
            Assert.Contains(Sfx("Slider_Slide"), s => s.isPlaying);

            // A second start must restore the saved volume to the mixer and to the slider.
            StartGame();
            Seconds(4.5f);
            Assert.True(Mixer.GetFloat("MusicVolume", out db));
            Assert.Equal(-6.02f, db, 2);
            Assert.Equal(0.5f, MenuMusicSlider().value, 3);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void SoundEffectsReusePooledSourcesAndReturnThemAfterTheClip()
        {
            Managers();
            SoundFXManager fx = PersistentSingleton<SoundFXManager>.instance;
            AudioClip hit = GameScenes.Clip("Hit", 0.5f);
            // The pool size before the plays; later plays must not add sources.
            int sources = fx.GetComponentsInChildren<AudioSource>(true).Length;
            // Nine requests at x 0 to 8 at volume 0.7 leave eight sources holding the clip, one of
            // them at x 8.
            for (int i = 0; i < 9; i++) fx.PlaySound(hit, SFXSource.Gameplay, new Vector3(i, 0f, 0f), 0.7f);
            Frames(1);
            List<AudioSource> playing = Sfx("Hit");
            Assert.Equal(8, playing.Count);
            Assert.All(playing, s => Assert.True(s.isPlaying && s.volume == 0.7f));
            Assert.Contains(playing, s => s.transform.position.x == 8f);

            // The clip lasts 0.5 s, so after 0.6 s every source has gone back to the pool.
            Seconds(0.6f);
            Assert.All(playing, s => Assert.False(s.gameObject.activeSelf));
            fx.PlaySound(hit, SFXSource.Gameplay, Vector3.zero);
            Frames(1);
            Assert.Equal(sources, fx.GetComponentsInChildren<AudioSource>(true).Length);
            Assert.Single(Sfx("Hit"), s => s.isPlaying);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void SoundAssetPlaysARandomClipTheOthersAtOnceAndPlayAlongsLater()
        {
            Managers();
            SoundSource steps = Asset(SFXSource.Gameplay, "StepA", "StepB");
            // volumeMax 0.5 caps the random clip. Cloth's 0.8 comes out as 0.4, which is 0.8 ×
            // 0.5.
            steps.volumeMax = 0.5f;
            steps.atTheSameTimeSounds = new[] { new SoundSource.SourceSingleAudio { clip = GameScenes.Clip("Cloth", 1f), delaySecondsBefore = 0.2f, volume = 0.8f } };
            steps.toPlayAlong = new[] { new SoundSource.PlayAlongSources { delayBefore = 0.5f, otherSourceToPlay = Asset(SFXSource.Ambient, "Echo") } };
            var go = Inactive("Stairs");
            var player = go.AddComponent<SoundEffectPlayer>();
            player.sfx = new SoundEffect { soundSourceOverride = steps };
            player.playSoundOnStart = true;
            go.SetActive(true);

            Frames(1);
            // Exactly one of the two step clips was chosen.
            AudioSource step = Sfx("StepA").Concat(Sfx("StepB")).Single();
            Assert.True(step.isPlaying);
            Assert.Equal(0.5f, step.volume);
            Seconds(0.25f);
            Assert.Equal(0.4f, Sfx("Cloth").Single().volume, 3);
            Seconds(0.3f);
            // The play-along echo starts after its 0.5 s delay.
            Assert.True(Sfx("Echo").Single().isPlaying);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void TriggerAndButtonSoundComponentsPlayTheirOneShots()
        {
            Managers();
            var splash = Zone<SoundEffectOnTrigger>(10f, 2f);
            // A splash trigger from 9 to 11. The walker's front edge reaches 9 at 0.5 s, and the
            // sound is placed at the trigger, not at the walker.
            splash.clip = GameScenes.Clip("Splash", 1f);
            splash.source = SFXSource.Ambient;
            splash.gameObject.SetActive(true);
            var button = Inactive("Continue");
            button.AddComponent<Button>();
            var click = button.AddComponent<UISoundPlayer>();
            click.sound = UISoundID.Button_Load;
            click.attachToButton = true;
            button.GetComponent<Button>().onClick.AddPersistentCall(button, "SetActive", false); // it closes its own panel, as Resume does
            button.SetActive(true);
            Events();
            Walker(6f, 5f);
            Seconds(1f);
            AudioSource s = Sfx("Splash").Single();
            Assert.True(s.isPlaying);
            Assert.Equal(new Vector3(10f, 0f, 0f), s.transform.position);
            // The button sound still plays even though the button's own click deactivates it.
            EventSystem.current.Click(button);
            Frames(1);
            Assert.True(Sfx("Button_Load").Single().isPlaying);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void LoopPlaysBeginThenLoopsAndEndsWithAFadeWhenTurnedOff()
        {
            Managers();
            SoundSource hum = Asset(SFXSource.Ambient, "Hum");
            // With a one-second fade-out, the volume is partway down at 0.5 s and the source is
            // disabled after 1.1 s.
            hum.whenUsedAsLoop.fadeOutTime = 1f;
            var machine = Inactive("Machine");
            var loop = machine.AddComponent<SoundEffectLoopPlayer>();
            loop.sound = new SoundEffectLoop { onBegin = Asset(SFXSource.Ambient, "MachineStart"), loop = hum, onEnd = Asset(SFXSource.Ambient, "MachineStop") };
            machine.SetActive(true);

            Seconds(3f);
            AudioSource humming = loop.sound.LoopSource;
            Assert.True(humming.isPlaying && humming.loop && humming.clip.name == "Hum");
            Assert.Single(Sfx("MachineStart"));
            machine.SetActive(false);
            Frames(1);
            Assert.True(Sfx("MachineStop").Single().isPlaying);
            Seconds(0.5f);
            Assert.InRange(humming.volume, 0.1f, 0.5f);
            Seconds(0.6f);
            Assert.False(humming.enabled);

            // A behaviour tree plays a loop for a while.
            var tree = Inactive("Siren").AddComponent<BehaviorTree>();
            tree.RestartWhenComplete = false;
            // The tree does not restart, so the task plays its loop once, for one second, and the
            // loop then stops.
            var task = tree.AddTask(new PlayASoundLoopForAWhile { amountOfTime = 1f });
            task.soundLoop.Value = new SoundEffectLoop { loop = Asset(SFXSource.Ambient, "Siren") };
            tree.gameObject.SetActive(true);
            Seconds(0.5f);
            Assert.True(task.soundLoop.Value.LoopSource.isPlaying);
            Seconds(1f);
            Assert.False(task.soundLoop.Value.LoopSource.enabled);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void LoopVolumeFollowsTheBodysSpeed()
        {
            Managers();
            var material = ScriptableObject.CreateInstance<SoundMaterial>();
            // Speed 0 to 10 maps to volume 0 to 1, so volume should equal speed / 10.
            material.minVelocityVolume = 0f;
            material.maxVelocityVolume = 10f;
            material.minVolume = 0f;
            var rock = Inactive("Rock");
            var body = rock.AddComponent<Rigidbody2D>();
            rock.AddComponent<CircleCollider2D>();
            rock.AddComponent<SoundEffectLoopPlayer>().sound = new SoundEffectLoop { loop = Asset(SFXSource.Ambient, "Roll") };
            var changer = rock.AddComponent<SoundEffectLoopOnRigidbody>();
            changer.bodyProprieties = material;
            rock.SetActive(true);

            Frames(1);
            // At rest on the first frame, the volume is near zero. The dynamic body then falls and
            // gains speed.
            Assert.InRange(changer.Source.volume, 0f, 0.05f);
            Seconds(0.5f);
            float v = body.velocity.magnitude;
            Assert.Equal(v / 10f, changer.Source.volume, 2);
            Assert.Empty(PlayerLoop.exceptions);
        }

        private static Joystick Rumble()
        {
            Joystick pad = ReInput.controllers.AddJoystick("Pad");
            // Made the last active controller, so rumble goes to this pad.
            ReInput.controllers.SetLastActiveController(pad);
            GameScenes.BuildRumble();
            return pad;
        }

        private static InstantRumbleData Impact(float strength, float duration)
        {
            var data = ScriptableObject.CreateInstance<InstantRumbleData>();
            data.rumble = new InstantRumbleProperties { ifNotSwitch = new InstantRumbleRewiredProperties { strength = strength, duration = duration } };
            return data;
        }

        [Fact]
        public void RadialImpulseVibratesTheNearSideMotorByDistanceAndSoundsRumble()
        {
            Joystick pad = Rumble();
            var blast = Inactive("Blast", 5f);
            var impulse = blast.AddComponent<RumbleRadialImpulse>();
            impulse.data = Impact(1f, 0.3f);
            impulse.impulseOnEnable = true;
            // A frame passes before the blast is enabled, so the rumble managers are running when
            // it fires.
            Frames(1);

            blast.SetActive(true);
            // Only motor 1, the near-side one, vibrates, at 0.8; motor 0 stays still.
            Assert.Equal(0.8f, pad.GetVibration(1), 3);
            Assert.Equal(0f, pad.GetVibration(0), 3);
            Seconds(0.4f);
            // After the 0.3 s duration the motor is back to zero.
            Assert.Equal(0f, pad.GetVibration(1));

            // A sound's rumble that ignores the place reaches both hands (half strength at offset 0).
            Managers();
            SoundSource quake = Asset(SFXSource.Gameplay, "Quake");
            quake.rumbleData = Impact(0.6f, 1f);
            quake.rumbleData.locationDoesntMatter = true;
            new SoundEffect { soundSourceOverride = quake }.PlaySound();
            Assert.Equal(0.3f, pad.GetVibration(0), 3);
            Assert.Equal(0.3f, pad.GetVibration(1), 3);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void RumbleSourcesAnnounceThemselvesWhileActive()
        {
            int active = 0;
            // Counts adds and removes through the static events. The handlers are removed at the
            // end because those events outlive the test.
            RumbleSource.DelRumbleSourcePoolChange add = s => active++, remove = s => active--;
            RumbleSource.OnAddRumbleSource += add;
            RumbleSource.OnRemoveRumbleSource += remove;
            var engine = new GameObject("Engine");
            var source = engine.AddComponent<RumbleSourceConstant>();
            source.proprieties = ScriptableObject.CreateInstance<ConstantWaveRumbleData>();
            // The source announces itself after a frame. Deactivating removes it at once, and
            // reactivating adds it back.
            Frames(1);
            Assert.Equal(1, active);
            engine.SetActive(false);
            Assert.Equal(0, active);
            engine.SetActive(true);
            Assert.Equal(1, active);
            RumbleSource.OnAddRumbleSource -= add;
            RumbleSource.OnRemoveRumbleSource -= remove;
        }
    }
}
