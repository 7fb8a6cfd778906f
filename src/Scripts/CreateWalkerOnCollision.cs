/*
 * Spawns one random Walker prefab when this object hits something, placed on the surface along the
 * averaged contact normal. On entering a trigger, it spawns one at its own position facing against
 * a ConstantMovement's velocity instead. Either way it then calls vfxOnCollision and may destroy
 * itself.
 */
using System;
using UnityEngine;

public class CreateWalkerOnCollision : MonoBehaviour {
	[Header("Choosen at random.")]
	public Walker[] walkerPrefabs;
	public LayerMask dontCreateOnLayer;
	[Space(10)]
	public InstantiatePrefabsHelper vfxOnCollision;
	[Space(10)]
	public ConstantMovement useOppositeDirection;
	public bool destroySelf;
	private bool instantiatedAlready;
	public float normalMultiplierOffset = 0.2f;

	public void OnCollisionEnter2D(Collision2D collision) {
		Vector2 normal = Vector2.zero;
		Vector2 contactPoint = Vector2.zero;

		foreach (var contact in collision.contacts) {
			contactPoint += contact.point;
			normal += contact.normal;
		}

		// Example: contacts at (0,0) and (2,0) with normal (0,1) average to (1,0), so the walker
		// spawns at (1,0.2) with the default offset.
		contactPoint /= collision.contacts.Length;
		normal /= collision.contacts.Length;

		if(!dontCreateOnLayer.Contains(collision.gameObject.layer)) {
			Instantiate(contactPoint + normal * normalMultiplierOffset,
				normal);
		}

		vfxOnCollision.Instantiate(transform);

		if(destroySelf) {
			Destroy(gameObject);
		}
	}

	public void OnTriggerEnter2D(Collider2D collider) {
		if(useOppositeDirection == null) {
			return;
		}

		Instantiate(transform.position,
				-useOppositeDirection.vel);

		vfxOnCollision.Instantiate(transform);

		if(destroySelf) {
			Destroy(gameObject);
		}
	}

	public void Instantiate(Vector3 position, Vector3 up) {
		// Only the first call spawns, so repeated contacts still make just one walker.
		if(instantiatedAlready) {
			return;
		}
		instantiatedAlready = true;

		Walker newWalker = Instantiate(GetRandomPrefab());
		newWalker.transform.position = position;
		newWalker.transform.up = up;
	}

	public Walker GetRandomPrefab() {
		// The upper bound of the int overload is exclusive, so every index from 0 to Length - 1
		// can be chosen.
		return walkerPrefabs[UnityEngine.Random.Range(0, walkerPrefabs.Length)];
	}
}
