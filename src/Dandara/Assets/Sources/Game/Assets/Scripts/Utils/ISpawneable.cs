/*
 * Implementers get an OnJustSpawned callback with no arguments or return value.
 */
using UnityEngine;

public interface ISpawneable {
	
	void OnJustSpawned();
}
