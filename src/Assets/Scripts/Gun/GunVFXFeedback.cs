/*
 * Spawns the configured effect prefabs at this transform whenever the gun shoots.
 */
using UnityEngine;

public class GunVFXFeedback : GunShootFeedback {
	public InstantiatePrefabsHelper vfxsToInstantiate;

	public override void OnShoot(Gun gun) {
		vfxsToInstantiate.Instantiate(transform);
	}
}
