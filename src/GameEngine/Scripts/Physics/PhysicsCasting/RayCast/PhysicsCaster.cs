/*
 * Base for components that sweep a shape in a 2D direction and return the hit; a layerMask of −1
 * means every layer.
 */
using UnityEngine;

public abstract class PhysicsCaster : MonoBehaviour {

	public abstract RaycastHit2D Cast(Vector2 direction, Vector3 offset, float distance, int layerMask = -1);
}
