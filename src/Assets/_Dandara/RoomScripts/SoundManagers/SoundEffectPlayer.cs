/*
 * Plays a sound at a transform on Start, on enable, on disable or on demand. It prefers the
 * SoundEffect's SoundSource override and otherwise sends its own clip and category to
 * SoundFXManager.
 */
using DG.Tweening;
using UnityEngine;

#pragma warning disable 0649
namespace Dandara.Audio
{
    public class SoundEffectPlayer : SoundPlayer
    {   
        public SoundEffect sfx;
        public Transform where;
        [Header("If sfx above is null, it will use these options:")]
        public AudioClip clip;
        public AudioClip[] extraclips;
		public SFXSource source;
        
        [Header("When to play")]
        public bool playSoundOnStart;
        public bool playOnEnable;
        public bool playOnDisable;

        public SoundEffectPlayer() { }

        void Reset()
        {
            if( where == null)
                where = transform;
        }

        public void Start()
        {
            if (playSoundOnStart)
                PlaySound();
        }

        protected virtual void OnEnable()
        {
            if(playOnEnable)
                PlaySound();
        }

        protected virtual void OnDisable()
        {
            if (playOnDisable)
                PlaySound();
        }

        /// <summary>
        /// Running Reset here defaults where to this transform at runtime, not only when the
        /// component is added in the editor.
        /// </summary>
        public virtual void Awake()
        {
            Reset();
        }

        [Button]
        public override void PlaySound()
        {
			// Only the override path uses sfx; without an override sound or rumble, sfx's own clip
			// is passed over and the clip field is played instead.
			if (sfx!=null && sfx.HasSoundSourceWithSoundOrRumble()) {
				sfx.PlaySound (where);
			} else {
				PersistentSingleton<SoundFXManager>.instance.PlaySound (clip, source, where);
			}
        }

        public void PlayExtraSound(int index)
        {
            // Indices past the end are ignored.
            if(extraclips.Length > index)
            {
                PersistentSingleton<SoundFXManager>.instance.PlaySound(extraclips[index], source, where);
            }
        }

    }
}
#pragma warning restore 0649
