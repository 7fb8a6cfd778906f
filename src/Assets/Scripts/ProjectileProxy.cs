/*
 * Inspector button that kills every live projectile.
 */
using UnityEngine;

public class ProjectileProxy : MonoBehaviour {

	[Button]
	public void KillAllProjectiles () {
		Projectile.KillAllProjectiles ();
	}

}
