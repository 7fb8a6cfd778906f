/*
 * Keeps this object on its target's aim point every frame, at z = -1 and unrotated; SetTarget must
 * be called before the first Update.
 */
using UnityEngine;

public class AimTarget : MonoBehaviour {

	HealthContainer target;

	public void SetTarget(HealthContainer target) {
		this.target = target;
	}

	void Update() {
		Vector3 pos = (Vector3)target.GetTargetPosition();
		pos.z = -1f;
		transform.position = pos;
		transform.rotation = Quaternion.identity;
	}

}
