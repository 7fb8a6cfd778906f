/*
 * Describes one sound an object can play. An optional SoundSource override wins when it has a
 * sound or rumble. Otherwise the object's own clip, optionally drawn at random from extra clips,
 * is routed through SoundFXManager to an SFXSource pool. The positioned overloads send UI
 * categories to the camera instead of the location.
 */
using UnityEngine;
using Dandara.Audio;

[System.Serializable]
public class SoundEffect {

    public SoundSource soundSourceOverride;
    public AudioClip sound;
    public SFXSource source;

    public AudioClip[] moreRandomSounds;
    public bool moreSounds;

    public SoundEffect() { }


    /// <summary>
    /// Loops only through the override; with no override sound it returns null even when a clip is
    /// set.
    /// </summary>
    public AudioSource PlaySoundLoop(Transform parent)
    {
		if (soundSourceOverride!=null && soundSourceOverride.HasSound()) {
			return soundSourceOverride.PlayLoop (parent, false);
		}

        return null;
    }

    public void PlaySound()
    {
		if (PlayIfHasSoundSource ()) {return;}

		if ( PersistentSingleton<SoundFXManager>.instance!=null && HasOwnSound() ) {
			PersistentSingleton<SoundFXManager>.instance.PlaySound (GetSound (), source);
		}
    }

    public void PlaySound(Transform location)
    {
		if (PlayIfHasSoundSource (location)) {return;}

		if ( PersistentSingleton<SoundFXManager>.instance!=null && HasOwnSound() ) {
			// UI categories ignore the location and use the camera-position overload.
			if (source == SFXSource.UI || source == SFXSource.UI_Pauseable) {
				PersistentSingleton<SoundFXManager>.instance.PlaySound (GetSound (), source);
			} else {
				PersistentSingleton<SoundFXManager>.instance.PlaySound (GetSound (), source, location);
			}
		}
    }

	public void PlaySound(Vector3 position)
	{
		if (PlayIfHasSoundSource (position)) {return;}

		if ( PersistentSingleton<SoundFXManager>.instance!=null && HasOwnSound() ) {
			if (source == SFXSource.UI || source == SFXSource.UI_Pauseable) {
				PersistentSingleton<SoundFXManager>.instance.PlaySound (GetSound (), source);
			} else {
				PersistentSingleton<SoundFXManager>.instance.PlaySound (GetSound (), source, position);
			}
		}
	}


	public bool PlayIfHasSoundSource(Transform location = null) {
		if (HasSoundSourceWithSoundOrRumble ()) {
			soundSourceOverride.Play (location);
			return true;
		}
		return false;
	}

	public bool PlayIfHasSoundSource(Vector3 position)
	{
		if (HasSoundSourceWithSoundOrRumble ()) {
			soundSourceOverride.Play (position);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Also true for an override with only a rumble, so such an override still replaces the own
	/// clip.
	/// </summary>
	public bool HasSoundSourceWithSoundOrRumble() {
		return soundSourceOverride!=null && (soundSourceOverride.HasSound () || soundSourceOverride.HasRumble ());
	}

    /// <summary>
    /// Unlike HasOwnSound, this also counts the override's sound.
    /// </summary>
    public bool HasSound()
    {
		if (soundSourceOverride!=null && soundSourceOverride.HasSound ()) {return true;}
        return sound != null;
    }

	bool HasOwnSound()
	{
		return sound != null;
	}

    private AudioClip GetSound()
    {
        if(!moreSounds )
            return sound;

        // Random.Range with ints excludes the max, so the roll is 0 to Length, and Length stands
        // for the base clip. With 3 extras, rolling 3 gives sound. Rolling 1 with a null at index
        // 1 moves on to 2, and running off the end returns sound, so null slots add weight to the
        // base clip.
        int soundToPlay = Random.Range(0, moreRandomSounds.Length+1);
        if( soundToPlay == moreRandomSounds.Length)
            return sound;

        while (moreRandomSounds[soundToPlay] == null)
        {
            soundToPlay ++;

            if(soundToPlay == moreRandomSounds.Length)
                return sound;
        }
        return moreRandomSounds[soundToPlay];
    }



}
