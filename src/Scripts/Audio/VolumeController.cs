/*
 * Binds the SFX and music sliders to VolumeManager: on enable it reloads the saved volumes and
 * shows them, and the two setters forward slider values when a VolumeManager exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dandara.Audio
{
    public class VolumeController : MonoBehaviour
    {
        public Slider sfxSlider;
        public Slider musicSlider;

        private bool _ignoreValueChanges;

        private void OnEnable()
        {
            if (PersistentSingleton<VolumeManager>.instance == null)
                return;

            PersistentSingleton<VolumeManager>.instance.LoadVolume();

            // Setting Slider.value raises onValueChanged; if that event calls the setters below,
            // the flag makes those calls no-ops so showing a value neither saves it again nor
            // plays the change sound.
            _ignoreValueChanges = true;
            sfxSlider.value = PersistentSingleton<VolumeManager>.instance.GetSFXVolume();
            musicSlider.value = PersistentSingleton<VolumeManager>.instance.GetMusicVolume();
            _ignoreValueChanges = false;
        }

        public void SetSFXVolume(float volume)
        {
            if(PersistentSingleton<VolumeManager>.instance != null && !_ignoreValueChanges)
                PersistentSingleton<VolumeManager>.instance.SetSFXVolume(volume);
        }

        public void SetMusicVolume(float volume)
        {
            if (PersistentSingleton<VolumeManager>.instance != null && !_ignoreValueChanges)
                PersistentSingleton<VolumeManager>.instance.SetMusicVolume(volume);
        }
    }
}
