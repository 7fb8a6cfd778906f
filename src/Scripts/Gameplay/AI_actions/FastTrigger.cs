/*
 * Pairs a UnityEvent with a sound effect; Trigger invokes the event first, then plays the effect
 * at the configured transform, skipping either part when unset.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class FastTrigger
{
    public Events events;
    public Sounds sounds;
    [System.Serializable]
    public class Events
    {
        public UnityEvent onHappen;
    }
    [System.Serializable]
    public class Sounds
    {
        public SoundEffect sfx;
        public Transform where;
    }

    public void Trigger()
    {
        if (events.onHappen != null)
            events.onHappen.Invoke();

        if (sounds.sfx != null)
            sounds.sfx.PlaySound(sounds.where);
    }
}
