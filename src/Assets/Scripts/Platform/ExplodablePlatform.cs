/*
 * Tears a platform down on demand. Explode can first run the base platform's OnDestroy handling,
 * then disables the listed behaviours, destroys and deactivates the listed objects, and finally
 * spawns prefabs at this transform.
 */
using UnityEngine;

public class ExplodablePlatform : Platform {

    public GameObject[] objectsToDestroy;
    public GameObject[] objectsToDeactivate;
    public Behaviour[] behavioursToDeactivate;
    public InstantiatePrefabsHelper toInstantiate;

    [Header("OnExplode")]
    public bool doOnDestroy = true;

	public void Explode ()
	{
        if (doOnDestroy) OnDestroy();
        foreach (Behaviour b in behavioursToDeactivate) b.enabled = false;

        foreach (GameObject g in objectsToDestroy) Destroy(g);
        foreach (GameObject g in objectsToDeactivate) g.SetActive(false);

        toInstantiate.Instantiate(transform);
	}
}
