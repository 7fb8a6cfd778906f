/*
 * Plays sfx at this transform whenever the gun shoots.
 */
using UnityEngine;

public class GunSoundFeedback : GunShootFeedback {
	public SoundEffect sfx;

	public override void OnShoot(Gun gun) {
		sfx.PlaySound(transform);
	}
}
