/*
 * Base class for reactions to a gun's shots; Start subscribes OnShoot to the sibling Gun.
 */
using UnityEngine;

[RequireComponent(typeof(Gun))]
public abstract class GunShootFeedback : MonoBehaviour {

	void Start() {
		Gun gun = GetComponent<Gun>();
		gun.OnShoot += OnShoot;
	}

	public abstract void OnShoot(Gun gun);

}
