// Scene content for sound: the persistent audio managers (music, mixer snapshots, pooled sound effects, volume) with the game's
// mixer and blank clips, and the game scene's controller rumble.
using System.Collections.Generic;
using Dandara.Audio;
using Dandara.Rumble;
using UnityEngine;
using UnityEngine.Audio;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>The game's mixer: music and sound effect groups, the volumes the options expose, and the snapshots the
        /// managers and designers name (normal, paused, muffled for scene changes, music down, battle). It runs on unscaled
        /// time, so that its snapshots still change while the pause stops the game's time.</summary>
        public static AudioMixer BuildMixer()
        {
            AudioMixer mixer = AudioMixer.Create("MainMixer");
            mixer.updateMode = AudioMixerUpdateMode.UnscaledTime;
            mixer.AddGroup("Music");
            mixer.AddGroup("SFX");
            mixer.ExposeParameter("MusicVolume", 0f);
            mixer.ExposeParameter("SFXVolume", 0f);
            // The arguments are music duck, low-pass cutoff in Hz and battle layer level. Normal
            // and Battle differ only in the battle layer, which goes from -80 to 0, so switching
            // between them fades the battle layer in or out.
            mixer.AddSnapshot("Normal", Snapshot(0f, 22000f, -80f));
            mixer.AddSnapshot("Battle", Snapshot(0f, 22000f, 0f));
            // Paused and the muffled snapshots combine a duck with a low cutoff. MuffledDeath is
            // the strongest at -20 and 300 Hz, and MuffledCamp the mildest at -5 and 1200 Hz.
            mixer.AddSnapshot("Paused", Snapshot(-6f, 800f, -80f));
            mixer.AddSnapshot("MusicDown", Snapshot(-30f, 22000f, -80f));
            mixer.AddSnapshot("Muffled", Snapshot(-10f, 600f, -80f));
            mixer.AddSnapshot("MuffledCamp", Snapshot(-5f, 1200f, -80f));
            mixer.AddSnapshot("MuffledDeath", Snapshot(-20f, 300f, -80f));
            return mixer;
        }

        /// <summary>
        /// Each snapshot sets all three parameters, so a change from any snapshot to any other
        /// moves every one of them.
        /// </summary>
        private static Dictionary<string, float> Snapshot(float musicDuck, float lowpass, float battleLayer)
        {
            return new Dictionary<string, float> { { "MusicDuck", musicDuck }, { "Lowpass", lowpass }, { "BattleLayer", battleLayer } };
        }

        /// <summary>A blank placeholder clip: a name and a length, no sound data.</summary>
        public static AudioClip Clip(string name, float seconds)
        {
            // The clip is 44100 Hz stereo and not streamed. Its sample count is seconds × 44100,
            // truncated and at least 1, so 0.5 s gives 22050 samples and a zero or negative length
            // still gives a one-sample clip.
            return AudioClip.Create(name, Mathf.Max(1, (int)(seconds * 44100)), 2, 44100, false);
        }

        /// <summary>The persistent audio managers: AudioManager (mixer snapshots, pause), MusicManager (the soundtrack),
        /// SoundFXManager and VolumeManager.
        /// The menu is the first scene that plays music, so they live there and persist into the game.</summary>
        public static void BuildAudio()
        {
            AudioMixer mixer = BuildMixer();
            // The first match is taken; BuildMixer has just added the Music group, so there is
            // one.
            AudioMixerGroup music = mixer.FindMatchingGroups("Music")[0];

            GameObject audio = Build.Object("AudioManager");
            // The object stays inactive while components are added and wired, and is activated at
            // the end. Their Awake and OnEnable therefore run only once every reference is set;
            // the same pattern repeats for each manager below.
            audio.SetActive(false);
            // Turning the changer on moves to Paused. Turning it off sets no snapshot of its own
            // and goes back to the one in use before the pause. Both moves take 0.2 s.
            var pause = Build.Object("PauseSnapshot", audio.transform).AddComponent<SnapshotChanger>();
            pause.onOn = new[] { mixer.FindSnapshot("Paused") };
            pause.onOff = new AudioMixerSnapshot[0];
            pause.backToOldSnapshotWhenOff = true;
            pause.timeToOn = 0.2f;
            pause.timeToOff = 0.2f;
            var audioManager = audio.AddComponent<AudioManager>();
            audioManager.initialNormalSnapshots = new[] { mixer.FindSnapshot("Normal") };
            audioManager.musicDownSnapshot = new[] { mixer.FindSnapshot("MusicDown") };
            audioManager.pauseSnapshotChanger = pause;
            audio.SetActive(true);

            GameObject go = Build.Object("MusicManager");
            go.SetActive(false);
            var manager = go.AddComponent<MusicManager>();
            // All three sources output to the Music group, so the MusicVolume parameter and the
            // snapshots' ducking act on them. Only the battle source loops.
            manager.sourceMain = MusicSource("Main", go.transform, music, false);
            manager.sourceExtra = MusicSource("Ambient", go.transform, music, false);
            manager.sourceBattle = MusicSource("Battle", go.transform, music, true);
            // Every music set below shares these two arrays.
            AudioMixerSnapshot[] normal = { mixer.FindSnapshot("Normal") }, battle = { mixer.FindSnapshot("Battle") };
            manager.musicOfTheGame = new[]
            {
                Music(MusicID.MainTheme, Clip("MainTheme_Intro", 4f), Clip("MainTheme", 60f), null, normal, battle),
                Music(MusicID.CampTheme, null, Clip("CampTheme", 45f), Clip("Camp_Ambient", 20f), normal, battle),
                Music(MusicID.RegularBattleTheme, null, Clip("RegularBattleTheme", 40f), null, battle, battle),
                Music(MusicID.Credits, null, Clip("Credits", 120f), null, normal, battle),
            };
            // Boss and mini-boss layers each carry their own volume and fade-in and fade-out
            // times, in seconds. The mini-boss layer is quieter (0.8) and fades faster.
            manager.battleMusicOfTheGame = new[]
            {
                new MusicManager.BattleMusicSet { music = MusicID.BossTheme, battleClip = Clip("BossTheme_Layer", 60f), volume = 1f, fadeInDuration = 2f, fadeOutDuration = 3f },
                new MusicManager.BattleMusicSet { music = MusicID.MiniBossTheme, battleClip = Clip("MiniBossTheme_Layer", 60f), volume = 0.8f, fadeInDuration = 1f, fadeOutDuration = 2f },
            };
            manager.defaultTransition = new MusicTransitionParameters
            {
                snapshotChangeTime = 1f, fadingType = MusicTransitionParameters.FadeType.CrossFade, volumeFadeOutTime = 2f, volumeFadeTime = 1f,
            };
            go.SetActive(true);

            // The sound effects get the same mixer, so the SFX group and the muffled snapshots
            // come from the mixer built above.
            BuildSoundEffects(mixer);
        }

        /// <summary>SoundFXManager (pooled sources per sound category, the UI sounds, the muffle snapshots) and VolumeManager.</summary>
        public static void BuildSoundEffects(AudioMixer mixer)
        {
            AudioMixerGroup sfx = mixer.FindMatchingGroups("SFX")[0];
            GameObject go = Build.Object("SoundFXManager");
            go.SetActive(false);
            var manager = go.AddComponent<SoundFXManager>();
            // The numbers are the sources kept at all times and the most allowed. UI keeps 4 and
            // can grow to 8, while Gameplay and Ambient stay fixed at 8.
            manager.uiSetup = Pool("UI", sfx, 4, 8);
            manager.uiPauseableSetup = Pool("UI_Pauseable", sfx, 2, 4);
            manager.gameplaySetup = Pool("Gameplay", sfx, 8, 8);
            manager.ambientSetup = Pool("Ambient", sfx, 8, 8);
            manager.ambientFarSetup = Pool("Ambient_Far", sfx, 2, 4);
            manager.ambientReallyFarSetup = Pool("Ambient_Really_Far", sfx, 2, 4);
            manager.ambientCloseSetup = Pool("Ambient_Close", sfx, 2, 4);
            manager.ambientCameraShowSetup = Pool("Ambient_CameraShow", sfx, 2, 4);
            var sounds = new List<SoundFXManager.SoundFXSet>();
            // Each UISoundID value gets a half-second blank clip named after it, so a new enum
            // value gets its clip with no change here.
            foreach (UISoundID id in System.Enum.GetValues(typeof(UISoundID)))
                sounds.Add(new SoundFXManager.SoundFXSet { id = id, sfx = Clip(id.ToString(), 0.5f) });
            manager.UISoundsOfTheGame = sounds.ToArray();
            manager.muffledSound = mixer.FindSnapshot("Muffled");
            manager.muffledCampSound = mixer.FindSnapshot("MuffledCamp");
            manager.muffledDeathSound = mixer.FindSnapshot("MuffledDeath");
            go.SetActive(true);

            GameObject volume = Build.Object("VolumeManager");
            volume.SetActive(false);
            // VolumeManager gets the same mixer on which MusicVolume and SFXVolume were exposed.
            volume.AddComponent<VolumeManager>().mainVolumeMixer = mixer;
            volume.SetActive(true);
        }

        /// <summary>The game scene's rumble: a RumbleListenerManager with a listener for each hand of the pad (left motor on
        /// the left, right motor on the right), radial rumbles fading from 1 to 16 units, no platform-specific scaling.</summary>
        public static RumbleListenerManager BuildRumble(Transform parent = null)
        {
            GameObject go = Build.Object("RumbleListenerManager", parent);
            go.SetActive(false);
            foreach (var side in new[] { SerializedVibrationDevicePosition.Left, SerializedVibrationDevicePosition.Right })
            {
                var listener = Build.Object(side.ToString(), go.transform).AddComponent<RumbleListener>();
                // The left listener sits at local x = -1 and the right one at x = +1. Each
                // listener lists only its own side.
                listener.transform.localPosition = new Vector3(side == SerializedVibrationDevicePosition.Left ? -1f : 1f, 0f, 0f);
                listener.positions = new[] { side };
                listener.defaultDopplerProperties = new RumbleListener.RumbleDopplerProperties();
            }
            var manager = go.AddComponent<RumbleListenerManager>();
            Build.Set(manager, "defaultRadialRumble", new RumbleListenerManager.RadialRumbleProperties());
            manager.defaultPlatformProperties = new PlatformSpecificProperties();
            manager.specificPlatformProperties = new PlatformSpecificProperties[0];
            go.SetActive(true);
            return manager;
        }

        private static SoundFXManager.AudioPoolSetup Pool(string name, AudioMixerGroup group, int always, int max)
        {
            // The pool's source prefab outputs to the given group. With playOnAwake off, pooled
            // copies make no sound until they are played.
            var prefab = PlayerLoop.CreatePrefab("SFX_" + name).AddComponent<AudioSource>();
            prefab.outputAudioMixerGroup = group;
            prefab.playOnAwake = false;
            return new SoundFXManager.AudioPoolSetup { sourcePrefab = prefab, numberOfSourcesAlways = always, numbersOfSourcesMax = max };
        }

        private static AudioSource MusicSource(string name, Transform parent, AudioMixerGroup group, bool loop)
        {
            var source = Build.Object(name, parent).AddComponent<AudioSource>();
            source.outputAudioMixerGroup = group;
            // Only the battle source is built with looping on.
            source.loop = loop;
            return source;
        }

        /// <summary>
        /// hasSecondarySnapshots follows from the array's length, so secondary must not be null.
        /// Every call above passes the one-element battle array, which gives true.
        /// </summary>
        public static MusicManager.MusicSet Music(MusicID id, AudioClip intro, AudioClip clip, AudioClip ambient, AudioMixerSnapshot[] normal, AudioMixerSnapshot[] secondary)
        {
            return new MusicManager.MusicSet
            {
                id = id, intro = intro, clip = clip, ambientClip = ambient, normalSnapshots = normal, secondarySnapshots = secondary,
                hasSecondarySnapshots = secondary.Length > 0,
            };
        }
    }
}
