/*
 * Persistent singleton that keeps mixer volumes and saved preferences in step: sliders and
 * PlayerPrefsManager use linear 0 to 1 values, while the AudioMixer parameters take decibels.
 * Setters write both the mixer and the saved value and play a feedback sound; LoadVolume pushes
 * saved values into the mixer without sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

namespace Dandara.Audio
{
    public class VolumeManager : PersistentSingleton<VolumeManager>
    {
        public AudioMixer mainVolumeMixer;
        /// <summary>
        /// Each name is both the exposed mixer parameter and the PlayerPrefsManager key, so
        /// renaming it also changes where the value is saved.
        /// </summary>
        public string sfxVolumeParameter = "SFXVolume";
        public string musicVolumeParameter = "MusicVolume";

        [Range(0, 1)]
        public float defaultMusicVolume = 1;
        [Range(0, 1)]
        public float defaultSFXVolume = 1;

        public UISoundID changeSFXVolumeSound = UISoundID.Slider_Slide;
        public UISoundID changeMusicVolumeSound = UISoundID.Slider_Slide;

        public void Start()
        {
            LoadVolume();
        }

        public void SetSFXVolume(float volume)
        {
            float val = LinearToDecibel(volume);
            mainVolumeMixer.SetFloat(sfxVolumeParameter, val);
            PersistentSingleton<PlayerPrefsManager>.instance.SetFloat(sfxVolumeParameter, volume);

            if (PersistentSingleton<SoundFXManager>.instance != null)
                PersistentSingleton<SoundFXManager>.instance.PlaySound(changeSFXVolumeSound);
        }

        public void SetMusicVolume(float volume)
        {
            float val = LinearToDecibel(volume);
            mainVolumeMixer.SetFloat(musicVolumeParameter, val);
            PersistentSingleton<PlayerPrefsManager>.instance.SetFloat(musicVolumeParameter, volume);

            if (PersistentSingleton<SoundFXManager>.instance != null)
                PersistentSingleton<SoundFXManager>.instance.PlaySound(changeMusicVolumeSound);
        }

        public float GetSFXVolume()
        {
            float val = defaultSFXVolume;
            // Reads the mixer's current decibels and converts them back; e.g. -6.02 dB gives 0.5.
            if(mainVolumeMixer.GetFloat(sfxVolumeParameter, out val))
            {
                return DecibelToLinear(val);
            }
            return val;
        }

        public float GetMusicVolume()
        {
            float val = defaultMusicVolume;
            if (mainVolumeMixer.GetFloat(musicVolumeParameter, out val))
            {
                return DecibelToLinear(val);
            }
            return val;
        }

        public void LoadVolume()
        {
            mainVolumeMixer.SetFloat(sfxVolumeParameter, LinearToDecibel(
                PersistentSingleton<PlayerPrefsManager>.instance.GetFloat(sfxVolumeParameter, defaultSFXVolume)));

            mainVolumeMixer.SetFloat(musicVolumeParameter, LinearToDecibel(
                PersistentSingleton<PlayerPrefsManager>.instance.GetFloat(musicVolumeParameter,defaultMusicVolume)));
        }

        private float LinearToDecibel(float linear)
        {
            float dB;
            // Example: 1 gives 0 dB and 0.5 about -6.02 dB; 0 is special-cased to -144 dB because
            // the log of 0 is negative infinity.
            if (linear != 0)
            {
                dB = 20.0f * Mathf.Log10(linear);
            }
            else
            {
                dB = -144.0f;
            }       
            return dB;
        }

        private float DecibelToLinear(float dB)
        {
             // Inverse of the conversion above; -144 dB comes back as about 6.3e-8, not exactly 0.
             float linear = Mathf.Pow(10.0f, dB / 20.0f);
            return linear;
        }

    }
}
