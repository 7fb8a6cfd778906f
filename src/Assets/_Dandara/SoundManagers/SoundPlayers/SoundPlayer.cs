/*
 * Base for components that play a sound on request; subclasses define PlaySound.
 */
using UnityEngine;

#pragma warning disable 0649
namespace Dandara.Audio
{
    public abstract class SoundPlayer : MonoBehaviour
    {

        [Button]
        public abstract void PlaySound();
    }
}
#pragma warning restore 0649
