/*
 * Base for components that adjust the loop AudioSource of the sibling SoundEffectLoopPlayer;
 * subclasses overriding Awake must call base so the effect is cached.
 */
using UnityEngine;

[RequireComponent(typeof(SoundEffectLoopPlayer))]
public abstract class SoundEffectLoopChanger : MonoBehaviour
{
    SoundEffectLoop theEffect;

    public AudioSource Source {
        get
        {
            if (theEffect == null)
            {
                return null;
            }
            return theEffect.LoopSource;
        }
    }

    protected virtual void Awake()
    {
        var div = GetComponent<SoundEffectLoopPlayer>();
        theEffect = div.sound;
    }
}
