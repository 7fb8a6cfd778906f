/*
 * Starts and stops a SoundEffectLoop on this transform from OnEnable, Start, OnDisable or an
 * ISwitchable call, with the playing flag turning repeat calls into no-ops.
 */
using UnityEngine;

public class SoundEffectLoopPlayer : MonoBehaviour, ISwitchable {

    public bool startOnStart;
    public SoundEffectLoop sound;

    private bool playing = false;

    [Header("This is a subswitchable too")]
    public bool startOnEnable = true;
    public bool endOnDisable = true;

    private void OnEnable()
    {
        // OnEnable runs before Start, so with both flags set the Start call finds playing already
        // true and does nothing.
        if (startOnEnable)
        {
            TurnOn();
        }
    }

    private void Start()
    {
        if (startOnStart)
        {
            TurnOn();
        }
    }

    private void OnDisable()
    {
        if (endOnDisable)
        {
            TurnOff();
        }
    }

    public void TurnOn()
    {
        if (playing) {return;}

        sound.BeginSound(transform);
        playing = true;
    }

    public void TurnOff()
    {
        if (!playing) { return; }

        sound.EndSound(transform);
        playing = false;
    }

    public void Switch()
    {
        if (playing)
        {
            TurnOff();
        } else {
            TurnOn();
        }
    }

    /// <summary>
    /// The immediate pair calls the loop directly without reading or changing the playing flag.
    /// </summary>
    public void TurnOnImmediate()
    {
        sound.BeginOnlyLoop(transform);
    }

    public void TurnOffImmediate() {
        sound.EndLoop(transform);
    }
}
