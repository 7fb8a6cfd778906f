/*
 * Plays sounds that follow a Switchable on the same object. The whenOn and whenOff one-shots play
 * each time the switchable raises its on or off event. At most one looping sound runs, and it
 * matches the current state. Start and OnEnable both align the loops with IsOn(true). OnEnable and
 * OnDisable add and remove the event listeners in pairs.
 */
using UnityEngine;

[RequireComponent(typeof(Switchable))]
public class SoundEffectOnSwitchable : MonoBehaviour
{
    public SoundEffect[] whenOn;
    public SoundEffect[] whenOff;

    public SoundEffect whileOn;
    public SoundEffect whileOff;

    private Switchable switchable;

    private AudioSource _soundWhileOn;
    private AudioSource _soundWhileOff;

    public void Awake()
    {
        // Awake runs before OnEnable, so switchable is already set when the listeners are added.
        switchable = GetComponent<Switchable>();
    }

    private void Start()
    {
        ManageLoopSounds(switchable.IsOn(true));
    }


    protected virtual void PlaySoundsWhenOn()
    {
        foreach (SoundEffect se in whenOn)
        {
            se.PlaySound(transform);
        }

        ManageLoopSounds(true);
    }

    protected virtual void PlaySoundsWhenOff()
    {
        foreach (SoundEffect se in whenOff)
        {
            se.PlaySound(transform);
        }

        ManageLoopSounds(false);
    }

    /// <summary>
    /// Stops the loop for the opposite state and starts the loop for the requested state. A loop
    /// that is already running for the requested state is left alone, so repeated calls never stack
    /// copies.
    /// </summary>
    private void ManageLoopSounds(bool on)
    {
        if (on)
        {
            if (_soundWhileOff != null)
            {
                _soundWhileOff.Stop();
                // The whole GameObject that holds the returned AudioSource is destroyed, not just
                // the component.
                Destroy(_soundWhileOff.gameObject);
                _soundWhileOff = null;
            }

            if (_soundWhileOn == null && whileOn != null)
            {
                _soundWhileOn = whileOn.PlaySoundLoop(transform);
            }
        }
        else
        {
            if (_soundWhileOn != null)
            {
                _soundWhileOn.Stop();
                Destroy(_soundWhileOn.gameObject);
                _soundWhileOn = null;
            }

            if (_soundWhileOff == null && whileOff != null)
            {
                _soundWhileOff = whileOff.PlaySoundLoop(transform);
            }
        }
    }

    private void OnEnable()
    {
        switchable.eventOn.AddListener(PlaySoundsWhenOn);
        switchable.eventOff.AddListener(PlaySoundsWhenOff);
        ManageLoopSounds(switchable.IsOn(true));
    }

    private void OnDisable()
    {
        switchable.eventOn.RemoveListener(PlaySoundsWhenOn);
        switchable.eventOff.RemoveListener(PlaySoundsWhenOff);
    }
}
