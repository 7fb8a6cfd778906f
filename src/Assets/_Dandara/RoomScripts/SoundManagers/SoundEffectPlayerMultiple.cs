/*
 * Plays one of several named and numbered SoundSources at this object's transform, chosen by id or
 * by name.
 */
using UnityEngine;

public class SoundEffectPlayerMultiple : MonoBehaviour {

    [System.Serializable]
    public class Tuple
    {
        public string name;
        public int id;
        public Dandara.Audio.SoundSource sound;

		public void Play(Transform t)
		{
			// Entries without a SoundSource are skipped.
			if (sound != null) {
				sound.Play (t);
			}
		}
    }
    
    public Tuple[] sounds;

    public SoundEffectPlayerMultiple() { }

    public void PlaySoundByID( int id )
    {
        // Linear search where the first match wins; if nothing matches, nothing plays.
        foreach( Tuple t in sounds )
        {
            if (t.id == id)
            {
                PlaySoundByTuple(t);
                return;
            }
        }
    }

    public void PlaySoundByName(string id)
    {
        foreach (Tuple t in sounds)
        {
            if (t.name == id)
            {
                PlaySoundByTuple(t);
                return;
            }
        }
    }
    

    private void PlaySoundByTuple( Tuple correctSound)
    {
		correctSound.Play (transform);
    }


}
