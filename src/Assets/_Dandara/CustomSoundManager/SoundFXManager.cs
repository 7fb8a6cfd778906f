/*
 * Routes one-shot and looping sound effects through eight pools of cloned AudioSources, one per
 * SFXSource category, each built in Awake from an inspector AudioPoolSetup and parented under this
 * object. PlaySound overloads pick a pool with GetPool. The pool then picks a source by usage
 * stamp, places it, schedules a DOTween callback to deactivate it once the clip ends, and plays
 * it. Looping sounds get a fresh clone that the pool does not track, so the caller owns it. On
 * each black-screen transition the UI, gameplay and ambient pools are trimmed back to their
 * minimum size, and snapshot transitions muffle the mix for scene changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine.Audio;

#pragma warning disable 0649
namespace Dandara.Audio
{

    public class SoundFXManager : PersistentSingleton<SoundFXManager>
    {
        /// <summary>
        /// Each public setup is read once in Awake to build the private pool beside it, so editing
        /// a setup at runtime does not change its pool.
        /// </summary>
        [Header("Sources")]
        public AudioPoolSetup uiSetup;
        AudioSourcePool ui_sfx_pool;

        public AudioPoolSetup gameplaySetup;
        AudioSourcePool gameplay_sfx_pool;

        public AudioPoolSetup uiPauseableSetup;
        AudioSourcePool ui_pauseable_sfx_pool;

        public AudioPoolSetup ambientSetup;
        AudioSourcePool ambient_sfx_pool;

        public AudioPoolSetup ambientFarSetup;
        AudioSourcePool ambient_far_sfx_pool;

        public AudioPoolSetup ambientReallyFarSetup;
        AudioSourcePool ambient_really_far_sfx_pool;

        public AudioPoolSetup ambientCloseSetup;
        AudioSourcePool ambient_close_sfx_pool;

        public AudioPoolSetup ambientCameraShowSetup;
        AudioSourcePool ambient_cameraShow_sfx_pool;

        /// <summary>
        /// Looked up by id in PlaySound(UISoundID); with duplicate ids the first entry wins.
        /// </summary>
        [Header("The UI sounds")]
        public SoundFXSet[] UISoundsOfTheGame;

        /// <summary>
        /// Passed to AudioManager by MuffleSoundToChangeScene, one snapshot per MuffleSoundStyle.
        /// </summary>
        [Header("The global snapshots")]
        public AudioMixerSnapshot muffledSound;
        public AudioMixerSnapshot muffledCampSound;
        public AudioMixerSnapshot muffledDeathSound;

		[Space]
		public bool debugEverySound;

        [System.Serializable]
        public class SoundFXSet
        {
            public UISoundID id;
            public SoundSource source;
            public AudioClip sfx;
        }

        [System.Serializable]
        public class AudioPoolSetup {
            public AudioSource sourcePrefab;
            public int numberOfSourcesAlways = 8;
            public int numbersOfSourcesMax = 8;
        }

        /// <summary>
        /// Pool of inactive AudioSource clones of one prefab; a source is picked by the stamp of
        /// its last use, activated while a clip plays and deactivated by a timed callback.
        /// </summary>
        public class AudioSourcePool {
            /// <summary>
            /// availability holds the pool's call counter from when this source was last started,
            /// with 0 meaning never used.
            /// </summary>
            class PoolContent
            {
                public int availability;
                public AudioSource source;
                public Transform location;
                public Tween delayedCallToDeactivate;
                public void StartDeactivateTween(AudioClip clipToPutInSource)
                {
                    // A source picked again before its previous clip ended still has a pending
                    // deactivation; killing it stops the old timer from switching off the new
                    // sound midway.
                    if (delayedCallToDeactivate != null && delayedCallToDeactivate.IsActive()) {
                        delayedCallToDeactivate.Kill(false);
                        delayedCallToDeactivate = null;
                    }

					if (source.gameObject.activeSelf==false) {
						source.gameObject.SetActive (true);
					}

					// A null clip schedules nothing, so the source stays active until it is reused
					// or destroyed.
					if (clipToPutInSource != null) {
						Sequence s = DOTween.Sequence ();
						// The callback fires after the clip's length in seconds, when the one-shot
						// has finished.
						s.InsertCallback (clipToPutInSource.length, DeactivateTweenCallback);
						delayedCallToDeactivate = s;
					}
                }

                public void KillDeactivateTween()
                {
                    if (delayedCallToDeactivate != null)
                    {
                        delayedCallToDeactivate.Kill(false);
                        delayedCallToDeactivate = null;
                    }
                }

				private void DeactivateTweenCallback()
				{
					// Unity's overloaded equality reports a destroyed GameObject as null, so a
					// source destroyed before the timer fired is skipped.
					if (source.gameObject.Equals (null)) {return;}
					source.gameObject.SetActive (false);
				}
            }

            List<PoolContent> pool;
            AudioSource originalPrefab;
            Transform parentTransform;

            /// <summary>
            /// Counter stamped onto each source when it is played; a higher stamp means a more
            /// recent start.
            /// </summary>
            int current = 0;

            int lengthMin;
            int lengthMax;

            bool ignoreListenerPause;

            /// <summary>
            /// Builds lengthMin clones at once; the list capacity is set to lengthMax because the
            /// pool may grow up to it.
            /// </summary>
            public AudioSourcePool(AudioSource original, int sizeMin, int sizeMax, Transform parent, bool ignoreListenerPause = false)
            {
                originalPrefab = original;
                parentTransform = parent;
                lengthMin = sizeMin;
                lengthMax = sizeMax;
                this.ignoreListenerPause = ignoreListenerPause;
                pool = new List<PoolContent>(lengthMax);

                Refresh();
            }

            public int Length {
                get { return pool.Count; }
            }

            /// <summary>
            /// Grows or shrinks to exactly lengthMin, destroying from the end, so clones appended
            /// past the minimum by GetNextSourceIndex are the ones removed.
            /// </summary>
            public void Refresh()
            {
                for (int i = pool.Count; i < lengthMin; i++)
                {
                    CreateClone();
                }

                while (pool.Count > lengthMin)
                {
                    DestroyClone( pool.Count - 1);
                }
            }

            private void CreateClone()
            {
                PoolContent newContent = new PoolContent();

                newContent.source = Clone(originalPrefab, parentTransform);
                newContent.availability = 0;
                newContent.location = null;

                pool.Add(newContent);
            }

            private void DestroyClone(int  which)
            {
                PoolContent toRemove = pool.ElementAt(which);
                // Killing the tween first keeps a pending callback from touching the destroyed
                // object.
                toRemove.KillDeactivateTween();
                Object.Destroy(toRemove.source.gameObject);
                pool.RemoveAt(which);
            }

            private AudioSource Clone(AudioSource source, Transform parent)
            {
                AudioSource output = GameObject.Instantiate(source) as AudioSource;

				// Clones start inactive; StartDeactivateTween activates them when they are played.
				output.gameObject.SetActive (false);
                output.transform.SetParent(parent);
                // The UI pool passes true so its sounds keep playing while AudioListener.pause is
                // set; the other pools pause with the listener.
                output.ignoreListenerPause = ignoreListenerPause;

                return output;
            }

            /// <summary>
            /// Returns 0 while the first source has never been used. Otherwise it scans indices 1
            /// to lengthMax-1: past the pool's end it appends a clone and returns the new index, it
            /// returns the first source not playing, and it falls back to the smallest stamp.
            /// Example with lengthMax 3, all playing with stamps 5, 2, 7: index 1 is reused. With
            /// lengthMax 5 the scan reaches i = 3, creates a clone and returns 3. Index 0 is not
            /// checked for isPlaying, so after its first use it is chosen only as the
            /// smallest-stamp fallback.
            /// </summary>
            private int GetNextSourceIndex()
            {
                int leastAmountOfCalls = pool[0].availability;
                int indexWithLeastAmountOfCalls = 0;

                if (leastAmountOfCalls == 0)
                    return 0;


                for (int i = 1; i < lengthMax; i++)
                {
                    if (i >= pool.Count) {
                        CreateClone();
                        return i;
                    }

                    if (!pool[i].source.isPlaying)
                        return i;

                    if(pool[i].availability < leastAmountOfCalls)
                    {
                        leastAmountOfCalls = pool[i].availability;
                        indexWithLeastAmountOfCalls = i;
                    }
                }

                return indexWithLeastAmountOfCalls;
            }

            public void PlayOneShot(AudioClip clip, Transform transform, float volume = 1f, float pitch = 1f)
            {
				int next = GetNextSourceIndex ();
                PoolContent source = pool[next];
                // Stamping after selection makes this source the most recent, so it becomes the
                // last candidate for reuse.
                current++;

                source.availability = current;
                // Position is copied once and the source does not follow the transform afterwards;
                // with a null transform the source keeps its previous position.
                if (transform != null) { source.source.transform.position = transform.position; source.location = transform; }
                // Activation comes before Play because an AudioSource on an inactive GameObject
                // does not play.
                source.StartDeactivateTween(clip);
                source.source.clip = clip;
                source.source.loop = false;
                source.source.pitch = pitch;
                source.source.volume = volume;
                source.source.Play();
            }

            public void PlayOneShot(AudioClip clip, Vector3 position, float volume = 1f, float pitch = 1f)
            {
				int next = GetNextSourceIndex ();
                PoolContent source = pool[next];
                current++;

                source.availability = current;
                source.source.transform.position = position;
                source.StartDeactivateTween(clip);
                source.source.clip = clip;
                source.source.loop = false;
                source.source.pitch = pitch;
                source.source.volume = volume;
                source.source.Play();

                source.location = source.source.transform;
            }


            /// <summary>
            /// Uses a null transform when there is no main camera, so the sound plays wherever the
            /// chosen source last was.
            /// </summary>
            public void PlayOneShot(AudioClip clip, float volume = 1f, float pitch = 1f)
            {
                if(Camera.main != null) {PlayOneShot(clip, Camera.main.transform, volume, pitch);}
                else {PlayOneShot(clip, null, volume, pitch);}
            }

            /// <summary>
            /// The clone is parented under the caller's transform and never added to the list, so
            /// Refresh does not destroy it and the caller must.
            /// </summary>
            public AudioSource PlayLoop(AudioClip clip, Transform parent, float volume = 1f, float pitch = 1f)
            {
                AudioSource output = Clone(originalPrefab, parent);
                EquipLoopAudioSource(ref output, clip, parent, volume, pitch);
                return output;
            }

            /// <summary>
            /// Zero local position centres the source on its current parent: for PlayLoop that is
            /// the parent passed in, for ReviveSoundLoop the source's existing parent.
            /// </summary>
            public static void EquipLoopAudioSource(ref AudioSource source, AudioClip clip, Transform parent, float volume = 1f, float pitch = 1f)
            {
                source.transform.localPosition = Vector3.zero;
                source.clip = clip;
                source.loop = true;
                source.pitch = pitch;
                source.volume = volume;
                source.playOnAwake = true;
				source.gameObject.SetActive (true);
				source.enabled = true;
                source.Play();
            }
        }

        /// <summary>
        /// Builds every pool under this object's transform. Only the UI pool ignores listener
        /// pause, which is all that separates it from UI_Pauseable.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            ui_sfx_pool = new AudioSourcePool(uiSetup.sourcePrefab, uiSetup.numberOfSourcesAlways, uiSetup.numbersOfSourcesMax, transform, true);
            ui_pauseable_sfx_pool = new AudioSourcePool(uiPauseableSetup.sourcePrefab, uiPauseableSetup.numberOfSourcesAlways, uiPauseableSetup.numbersOfSourcesMax, transform, false);
            gameplay_sfx_pool = new AudioSourcePool(gameplaySetup.sourcePrefab, gameplaySetup.numberOfSourcesAlways, gameplaySetup.numbersOfSourcesMax, transform, false);
            ambient_sfx_pool = new AudioSourcePool(ambientSetup.sourcePrefab, ambientSetup.numberOfSourcesAlways, ambientSetup.numbersOfSourcesMax, transform, false);
            ambient_far_sfx_pool = new AudioSourcePool(ambientFarSetup.sourcePrefab, ambientFarSetup.numberOfSourcesAlways, ambientFarSetup.numbersOfSourcesMax, transform, false);
            ambient_really_far_sfx_pool = new AudioSourcePool(ambientReallyFarSetup.sourcePrefab, ambientReallyFarSetup.numberOfSourcesAlways, ambientReallyFarSetup.numbersOfSourcesMax, transform, false);
            ambient_close_sfx_pool = new AudioSourcePool(ambientCloseSetup.sourcePrefab, ambientCloseSetup.numberOfSourcesAlways, ambientCloseSetup.numbersOfSourcesMax, transform, false);
            ambient_cameraShow_sfx_pool = new AudioSourcePool(ambientCameraShowSetup.sourcePrefab, ambientCameraShowSetup.numberOfSourcesAlways, ambientCameraShowSetup.numbersOfSourcesMax, transform, false);
        }

        private void OnEnable()
        {
            // Paired with the unsubscribe in OnDisable so a disabled manager stops refreshing.
            ScreenTransitionManager.OnTransitionBlackScreen += OnSceneLoaded;
        }

        /// <summary>
        /// The scene name is ignored; any black-screen transition triggers the trim.
        /// </summary>
        void OnSceneLoaded(string newSceneName)
        {
            RefreshAllPools();
        }

        private void OnDisable()
        {
            ScreenTransitionManager.OnTransitionBlackScreen -= OnSceneLoaded;
        }

        /// <summary>
        /// Refreshes the UI, gameplay and ambient sources to their minimum numbers.
        /// Good for when destroying a lot of stuff.
        /// </summary>
        private void RefreshAllPools()
        {
            ui_sfx_pool.Refresh();
            gameplay_sfx_pool.Refresh();
            ambient_sfx_pool.Refresh();
        }

        
        /// <summary>
        /// LINQ First throws InvalidOperationException when no entry has the id.
        /// </summary>
        private SoundFXSet FindSound(UISoundID music)
        {
            return UISoundsOfTheGame.First((x) => x.id == music);
        }

        /// <summary>
        /// Unlisted values fall back to the ambient pool.
        /// </summary>
        private AudioSourcePool GetPool(SFXSource source)
        {
            switch (source)
            {
                case SFXSource.Ambient: return ambient_sfx_pool;
                case SFXSource.Ambient_Far: return ambient_far_sfx_pool;
                case SFXSource.Ambient_Really_Far: return ambient_really_far_sfx_pool;
                case SFXSource.Ambient_Close: return ambient_close_sfx_pool;
                case SFXSource.Ambient_CameraShow: return ambient_cameraShow_sfx_pool;
                case SFXSource.Gameplay: return gameplay_sfx_pool;
                case SFXSource.UI: return ui_sfx_pool;
                case SFXSource.UI_Pauseable: return ui_pauseable_sfx_pool;
                default: return ambient_sfx_pool;
            }
        }

        public AudioSource PlaySoundLoop(AudioClip sound, SFXSource source, Transform parent, float volume = 1f, float pitch = 1f)
        {
            return GetPool(source).PlayLoop(sound, parent, volume, pitch);
        }

        /// <summary>
        /// Static and pool-free: re-equips an existing source, such as one returned by
        /// PlaySoundLoop, without cloning.
        /// </summary>
        public static AudioSource ReviveSoundLoop(AudioClip sound, AudioSource source, Transform parent, float volume = 1f, float pitch = 1f)
        {
            AudioSourcePool.EquipLoopAudioSource(ref source, sound, parent, volume, pitch);
            return source;
        }

        /// <summary>
        /// Plays a sound at the position of the specified location.
        /// </summary>
        public void PlaySound(AudioClip sound, SFXSource source, Transform location, float volume = 1f, float pitch = 1f)
        {
            GetPool(source).PlayOneShot(sound, location, volume, pitch);
        }

        /// <summary>
        /// Plays a sound at the specified position.
        /// </summary>
        public void PlaySound(AudioClip sound, SFXSource source, Vector3 position, float volume = 1f, float pitch = 1f)
        {
            GetPool(source).PlayOneShot(sound, position, volume, pitch);
        }
         
        /// <summary>
        /// Plays a sound at the main camera position.
        /// </summary>
        public void PlaySound(AudioClip sound, SFXSource source, float volume = 1f, float pitch = 1f)
        {
            GetPool(source).PlayOneShot(sound, volume, pitch);
        }


        /// <summary>
        /// A set with a SoundSource bypasses the pools; otherwise its clip plays in the UI pool at
        /// the main camera.
        /// </summary>
        public void PlaySound(UISoundID sound)
        {
            SoundFXSet mySource = FindSound(sound);
            if (mySource.source != null) {
                mySource.source.Play();
            } else {
                PlaySound(mySource.sfx, SFXSource.UI);
            }            
        }

        public enum MuffleSoundStyle { Normal, Camp, Death }

        /// <summary>
        /// The default label shares the Normal case, so any unlisted style uses the plain muffled
        /// snapshot; time is the transition duration handed to AudioManager.
        /// </summary>
        public void MuffleSoundToChangeScene(MuffleSoundStyle style, float time)
        {
            switch (style)
            {
                default:
                case MuffleSoundStyle.Normal:
                    PersistentSingleton<AudioManager>.instance.TransitionToSnapshot(muffledSound, time);
                    break;
                case MuffleSoundStyle.Camp:
                    PersistentSingleton<AudioManager>.instance.TransitionToSnapshot(muffledCampSound, time);
                    break;
                case MuffleSoundStyle.Death:
                    PersistentSingleton<AudioManager>.instance.TransitionToSnapshot(muffledDeathSound, time);
                    break;
            }
        }
    }
}
#pragma warning restore 0649
