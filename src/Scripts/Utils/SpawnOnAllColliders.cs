/*
 * Spawns a copy of toSpawn at the centre of each whole unit cell inside the bounds of every 2D
 * collider on the chosen layers.
 */
using UnityEngine;

public class SpawnOnAllColliders : MonoBehaviour {

	public Transform toSpawn;
	public LayerMask layerToSpawn;

	public void SpawnAll() {
		
		Collider2D[] colliders = FindObjectsOfType<Collider2D>();
	
		foreach (Collider2D cld in colliders) {
			
			// Bit test on the mask: a collider on layer 8 matches only if bit 256 is set.
			if ((layerToSpawn.value & (1 << cld.gameObject.layer)) > 0) {
				SpawnOnRect(cld.bounds);
			}
		}

	}

	private void SpawnOnRect(Bounds boundaries) {
		
		// Flooring drops partial cells, so 2.7 by 1.2 bounds give 2 by 1 spawns, and a size below
		// 1 gives none.
		int w = Mathf.FloorToInt(boundaries.size.x);
		int h = Mathf.FloorToInt(boundaries.size.y);
			
		for (int x = 0; x < w; x++){
			for (int y = 0; y < h; y++) {
				
                Debug.LogFormat("Spawning on {0}", boundaries.min + new Vector3(x + 0.5f, y + 0.5f));

                Spawn(boundaries.min + new Vector3(x + 0.5f, y + 0.5f));

			}
		}

	}

	void Spawn (Vector3 position) {
		Transform t = Instantiate(toSpawn) as Transform;
		t.position = position;
	}
}
