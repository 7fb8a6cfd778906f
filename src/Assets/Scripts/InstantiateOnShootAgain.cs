/*
 * On a shoot-again effect, spawns the prefabs at this transform and, if set, destroys this object.
 * It is offered only while enabled and active in the hierarchy.
 */
using UnityEngine;

public class InstantiateOnShootAgain : MonoBehaviour, IShootAgainEffect {

	public InstantiatePrefabsHelper toInstantiate;
	public bool destroyAfterInstantiate = true;

	public void OnShootAgain () {
		toInstantiate.Instantiate (transform);

		if (destroyAfterInstantiate)
			Destroy (this.gameObject);
	}

	public bool CanDoEffect () {
		return enabled && gameObject.activeInHierarchy;
	}
}
