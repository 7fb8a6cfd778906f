/*
 * Plays the configured sound whenever any 2D collider enters this trigger, with no filtering.
 */
using UnityEngine;

#pragma warning disable 0649
namespace Dandara.Audio
{
    public class SoundEffectOnTrigger : SoundEffectPlayer
    {
        public void OnTriggerEnter2D(Collider2D collision)
        {
            PlaySound();
        }
    }
}
#pragma warning restore 0649
