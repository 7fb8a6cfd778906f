/*
 * Requests a short frame freeze from FrameFreeze.DoFreeze, sized as a count of frames, either on
 * enable or on demand.
 */
using UnityEngine;

public class FrameFreezer : MonoBehaviour
{
    public int amountOfFrames = 1;
    public float delayBefore = 0.1f;

    public bool doOnEnable = true;

    void OnEnable()
    {
        if (doOnEnable)
        {
            this.Freeze();
        }
    }

    public void Freeze()
    {
        // Frames are turned into seconds using the last unscaled frame time, so 3 frames at 0.02 s
        // gives 0.06 s, whatever Time.timeScale is.
        FrameFreeze.DoFreeze(amountOfFrames * Time.unscaledDeltaTime, delayBefore);
    }

    public void Freeze(int specificAmount)
    {
        FrameFreeze.DoFreeze(specificAmount * Time.unscaledDeltaTime, delayBefore);
    }
}
