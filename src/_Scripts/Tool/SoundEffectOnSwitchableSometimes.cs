/*
 * Passes only every numberOfOffSounds-th on event and off event through to the base sounds. Each
 * direction keeps its own count.
 */
using UnityEngine;

public class SoundEffectOnSwitchableSometimes : SoundEffectOnSwitchable
{
    [Header("Sometimes means")]
    public int numberOfOffSounds;

    private int offSoundsCountOn;
    private int offSoundsCountOff;

    protected override void PlaySoundsWhenOn()
    {
        // With 3, the on events numbered 0, 3 and 6 play, and 1, 2, 4 and 5 are silent.
        if (offSoundsCountOn % numberOfOffSounds == 0)
        {
            base.PlaySoundsWhenOn();
        }
        offSoundsCountOn++;
    }

    protected override void PlaySoundsWhenOff()
    {
        if (offSoundsCountOff % numberOfOffSounds == 0)
        {
            base.PlaySoundsWhenOff();
        }
        offSoundsCountOff++;
    }
}
