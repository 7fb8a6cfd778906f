/*
 * MonoBehaviour that plays a UISoundID through the SoundFXManager singleton on several triggers:
 * clicks of a Button or changes of a Toggle on the same GameObject, Start, enable and disable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dandara.Audio
{
    public class UISoundPlayer : SoundPlayer
    {
        [Header("If clip is null, then the soundToPlay is played.")]
        public UISoundID sound;
        [Header("Use button in this GameObject?")]
        public bool attachToButton;
        private Button button;
        public bool attachToToggle;
        private Toggle toggle;
        public bool playSoundOnStart;
        public bool playSoundAfterStart;
        public bool playOnEnable;
        public bool playOnDisable;

        private bool started;

        /// <summary>
        /// Runs before OnEnable, so the cached Button and Toggle exist before the first
        /// subscription.
        /// </summary>
        public virtual void Awake()
        {
            if (attachToButton)
                button = GetComponent<Button>();

            if (attachToToggle)
                toggle = GetComponent<Toggle>();
        }

        public void Start()
        {
            started = true;
            if (playSoundOnStart || playSoundAfterStart)
                PlaySound();
        }

        protected virtual void OnEnable()
        {
            // Listeners are added here and removed in OnDisable, so repeated enable cycles do not
            // stack duplicate handlers.
            if (button != null)
                button.onClick.AddListener(PlaySound);
            if (toggle != null)
                toggle.onValueChanged.AddListener(PlaySoundBool);

            if (playOnEnable)
            {
                // Unity calls the first OnEnable before Start, so with playSoundAfterStart set
                // that first enable stays silent and Start plays instead; later enables play.
                if (!playSoundAfterStart || (playSoundAfterStart && started))
                    PlaySound();
            }
        }

        protected virtual void OnDisable()
        {
            if (button != null)
                button.onClick.RemoveListener(PlaySound);

            if (toggle != null)
                toggle.onValueChanged.RemoveListener(PlaySoundBool);

            if (playOnDisable)
                PlaySound();
        }

        /// <summary>
        /// Adapter for the Toggle event: the new value is ignored, so switching on and off both
        /// play.
        /// </summary>
        private void PlaySoundBool(bool arg0)
        {
            PlaySound();
        }

        public override void PlaySound()
        {
            PersistentSingleton<SoundFXManager>.instance.PlaySound(sound);
        }
    }
}
