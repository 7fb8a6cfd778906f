/*
 * ScriptableObject describing one sound event: one clip picked at random from randomSounds, every
 * clip in atTheSameTimeSounds, other SoundSource assets chained after cumulative delays, and an
 * optional rumble. Per-clip volume and pitch are multiplied by the asset's master values, and
 * playback goes through the SoundFXManager singleton, so nothing plays when that instance is
 * absent. Delays become DOTween sequence callbacks that call the same play method again with zero
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Dandara.Rumble;

namespace Dandara.Audio
{
	[System.Serializable]
	public class SoundSource : ScriptableObject
	{
		#region definitions
		[System.Serializable]
		public class PlayAlongSources
		{
			/// <summary>
			/// Added to the running total of the earlier entries in toPlayAlong, so it counts from
			/// the previous chained sound, not from the start.
			/// </summary>
			public float delayBefore;
			public SoundSource otherSourceToPlay;
		}

		[System.Serializable]
		public class SourceSingleAudio
		{
			public AudioClip clip;
			public AudioClip Clip
			{
				get
				{
					return clip;
				}
			}

			[Space(5)]
			public float delaySecondsBefore;
			[Space(5)]
			public float pitchMin = 1;
			public float pitchMax = 1;
			/// <summary>
			/// Draws a new value on every read, so a 0.9 to 1.1 range yields a different pitch each
			/// play.
			/// </summary>
			public float Pitch
			{
				get
				{
					return UnityEngine.Random.Range(pitchMin, pitchMax);
				}
			}

			[Space(5)]
			[Range(0f, 1f)]
			public float volume = 1;
			public float Volume
			{
				get
				{
					return volume;
				}
			}

			public float Delay
			{
				get
				{
					return delaySecondsBefore;
				}
			}
		}
		
		[System.Serializable]
		public class LoopParameters
		{
			public float fadeOutTime;
		}
		#endregion

		public SFXSource source;

		[Header("The files")]
		public SourceSingleAudio[] randomSounds;
		public SourceSingleAudio[] atTheSameTimeSounds;

		[Header("Other parameters")] 
		public LoopParameters whenUsedAsLoop;
		public InstantRumbleData rumbleData;
		public PlayAlongSources[] toPlayAlong;

		[Header("Master values")]
		[Range(0f, 1f)]
		public float volumeMax = 1;

		[Space(5)]
		public float pitchMin = 1f;
		public float pitchMax = 1f;

		public float FadeOutTime
		{
			get
			{
				return whenUsedAsLoop.fadeOutTime;
			}
		}

		/// <summary>
		/// null binds to the Transform overload because Vector3 is a struct, so the rumble and
		/// sounds get no location.
		/// </summary>
		public void Play()
		{
			Play(null);
		}

		/// <summary>
		/// Returns null when there is no sound, no SoundFXManager or an empty randomSounds, so
		/// callers must check; atTheSameTimeSounds, toPlayAlong and the rumble are not used for
		/// loops.
		/// </summary>
		public AudioSource PlayLoop(Transform parent, bool useUpdateInsteadOfParenting = false)
		{
			if (!HasSound())
				return null;

			if (PersistentSingleton<SoundFXManager>.instance != null)
			{
				//Pick random
				SourceSingleAudio randomAudio = GetRandomSound();

				if (randomAudio != null)
				{
					AudioSource audioSource = PersistentSingleton<SoundFXManager>.instance.PlaySoundLoop(randomAudio.Clip, source,
						parent, randomAudio.Volume * volumeMax, randomAudio.Pitch * GetParameterValue(pitchMin, pitchMax));

					// The source is detached from parent while a FollowTransform keeps it at the
					// parent's position, so it tracks parent without being its child.
					if (useUpdateInsteadOfParenting)
					{
						audioSource.transform.SetParent(null);
						audioSource.transform.position = parent.position;
						FollowTransform followTransform = audioSource.gameObject.AddComponent<FollowTransform>();
						followTransform.tagToFollow = string.Empty;
						followTransform.follow = parent;
					}

					return audioSource;
				}
					
			}

			return null;
		}

		/// <summary>
		/// Restarts an existing AudioSource with a fresh random clip, volume and pitch; with no
		/// randomSounds it does nothing.
		/// </summary>
		public void ReviveLoop(AudioSource source, Transform parent)
		{
			//Pick random
			SourceSingleAudio randomAudio = GetRandomSound();

			if (randomAudio != null)
			{
				SoundFXManager.ReviveSoundLoop(randomAudio.Clip, source, parent, randomAudio.Volume * volumeMax, randomAudio.Pitch * GetParameterValue(pitchMin, pitchMax));
			}
		}

		public void Play(Transform location)
		{
			// Rumble runs before the HasSound check, so a rumble-only asset still rumbles.
			if(rumbleData != null)
			{
				rumbleData.Rumble(location);
			}

			if (!HasSound())
				return;

			if (PersistentSingleton<SoundFXManager>.instance != null)
			{
				//Pick random
				SourceSingleAudio randomAudio = GetRandomSound();

				if (randomAudio != null)
				{
					PlaySingleAudio(PersistentSingleton<SoundFXManager>.instance, randomAudio, randomAudio.Delay, location);
				}

				//Play the rest
				foreach (SourceSingleAudio single in atTheSameTimeSounds)
				{
					PlaySingleAudio(PersistentSingleton<SoundFXManager>.instance, single, single.Delay, location);
				}

				//Play along
				if (toPlayAlong.Length > 0)
				{
					PlayAlongTween(location);
				}
			}
		}
		public void Play(Vector3 position)
		{
			if (rumbleData != null)
			{
				rumbleData.Rumble();
			}

			if (!HasSound())
				return;

			if (PersistentSingleton<SoundFXManager>.instance != null)
			{
				//Pick random
				SourceSingleAudio randomAudio = GetRandomSound();

				if (randomAudio != null)
				{
					PlaySingleAudio(PersistentSingleton<SoundFXManager>.instance, randomAudio, randomAudio.Delay, position);
				}

				//Play the rest
				foreach (SourceSingleAudio single in atTheSameTimeSounds)
				{
					PlaySingleAudio(PersistentSingleton<SoundFXManager>.instance, single, single.Delay, position);
				}

				//Play along
				if (toPlayAlong.Length > 0)
				{
					PlayAlongTween(position);
				}
			}
		}

		private void PlayAlongTween(Transform where)
		{
			Sequence seq = DOTween.Sequence();

			// Example: delays 0.2 and 0.3 fire at 0.2 and 0.5 seconds; null entries add no delay,
			// while entries without a source still add theirs.
			float totalDelay = 0;
			foreach(var src in toPlayAlong)
			{
				if (src == null)
					continue;

				totalDelay += src.delayBefore;
				if (src.otherSourceToPlay != null)
				{
					seq.InsertCallback(totalDelay, () =>
					{
						// The chained source runs its own Play, so its rumble and its own
						// play-along chain follow too.
						src.otherSourceToPlay.Play(where);
					});
				}
			}

			seq.Play();
		}

		private void PlayAlongTween(Vector3 where)
		{
			Sequence seq = DOTween.Sequence();

			float totalDelay = 0;
			foreach (var src in toPlayAlong)
			{
				if (src == null)
					continue;

				totalDelay += src.delayBefore;
				seq.InsertCallback(totalDelay, () =>
				{
					src.otherSourceToPlay.Play(where);
				});
			}

			seq.Play();
		}

		private void PlaySingleAudio(SoundFXManager manager, SourceSingleAudio audio, float delay, Vector3 position)
		{
			// A positive delay schedules this same method with delay 0, so the sound is played by
			// the else branch when the callback fires.
			if (delay > 0)
			{
				Sequence seq = DOTween.Sequence();
				seq.InsertCallback(delay, () =>
				{
					PlaySingleAudio(manager, audio, 0, position);
				});
			}
			else
			{
				// Volume and pitch are products; e.g. clip volume 0.8 with volumeMax 0.5 gives
				// 0.4.
				manager.PlaySound(audio.Clip, source, position, audio.Volume * volumeMax, audio.Pitch * GetParameterValue(pitchMin, pitchMax));
			}
		}
		private void PlaySingleAudio(SoundFXManager manager, SourceSingleAudio audio, float delay, Transform location)
		{
			if (delay > 0)
			{
				Sequence seq = DOTween.Sequence();
				seq.InsertCallback(delay, () =>
				{
					PlaySingleAudio(manager, audio, 0, location);
				});
			}
			else
			{
				manager.PlaySound(audio.Clip, source, location, audio.Volume * volumeMax, audio.Pitch * GetParameterValue(pitchMin, pitchMax));
			}
		}

		private float GetParameterValue(float min, float max)
		{
			if (min == max)
				return min;

			return Random.Range(min, max);
		}

		private SourceSingleAudio GetRandomSound()
		{
			if (randomSounds == null || randomSounds.Length <= 0)
				return null;

			// The int overload excludes the upper bound, so the index stays within 0 to Length -
			// 1.
			int index = UnityEngine.Random.Range(0, randomSounds.Length);
			return randomSounds[index];
		}

		/// <summary>
		/// Lazy iterator: the random pick happens during enumeration, so each pass can return a
		/// different clip; delays are ignored and play-along sources are walked recursively.
		/// </summary>
		public IEnumerable<AudioClip> GetAllClipsToPlay()
		{
			SourceSingleAudio randomAudio = GetRandomSound();
			if (randomAudio != null)
			{
				yield return randomAudio.clip;
			}

			foreach (SourceSingleAudio allAtTheSameAudio in atTheSameTimeSounds)
			{
				yield return allAtTheSameAudio.clip;
			}

			if (toPlayAlong.Length > 0)
			{
				foreach (PlayAlongSources a in toPlayAlong)
				{
					foreach (AudioClip alongClip in a.otherSourceToPlay.GetAllClipsToPlay())
					{
						yield return alongClip;
					}
				}
			}
		}

		/// <summary>
		/// Only randomSounds and atTheSameTimeSounds count, so an asset with only toPlayAlong
		/// entries returns false and Play stops before the chain.
		/// </summary>
		public bool HasSound()
		{
			return (randomSounds != null && randomSounds.Length > 0)
				|| (atTheSameTimeSounds != null && atTheSameTimeSounds.Length > 0);
		}

		public bool HasRumble()
		{
			return rumbleData != null;
		}
	}
}
