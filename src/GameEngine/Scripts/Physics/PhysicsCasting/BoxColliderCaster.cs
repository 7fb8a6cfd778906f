/*
 * Sweeps the attached 2D box collider along a direction, shaped by its world-scaled size, centre
 * and z rotation.
 */
using UnityEngine;

public class BoxColliderCaster : PhysicsCaster {

	public BoxCollider2D boxCollider;

	void Start()
	{
		if (boxCollider == null)
			boxCollider = GetComponent<BoxCollider2D>();
	}

	public override RaycastHit2D Cast(Vector2 direction, Vector3 offset, float distance, int layerMask = -1)
	{
        Debug.Log("Casting rotation " + boxCollider.transform.rotation.eulerAngles.z);

		// A flipped transform gives negative lossyScale, hence the absolute values below.
		Vector2 size = Vector2.Scale(boxCollider.size, boxCollider.transform.lossyScale);
		return Physics2D.BoxCast(boxCollider.bounds.center + offset, new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y)), 
            boxCollider.transform.rotation.eulerAngles.z, direction, distance, layerMask);
	}
}
