/*
 * Clones its own GameObject several times in sequence to form a trail. The original waits
 * delayBetweenSpawns between clones, and each clone tells its ISpawneable components it was just
 * spawned and can get spawn effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SpawnTrail : MonoBehaviour
{
    [System.Serializable]
    public class SpawnEvent : UnityEvent<int> { }

    public int totalAmountInTheTrail;
    public float delayBetweenSpawns;

    private Vector3 initialPosition;

    public SpawnEvent OnSpawn;

    public InstantiatePrefabsHelper vfxsOnSpawn;

    private void Start()
    {
        if(WillSpawn())
            StartCoroutine(SpawnRoutine());
    }

    private bool WillSpawn()
    {
        return totalAmountInTheTrail > 1 && delayBetweenSpawns > 0;
    }

    public IEnumerator SpawnRoutine()
    {
        // Counting the original, totalAmountInTheTrail - 1 clones are made; total 4 with delay 0.5
        // gives clones at 0.5, 1.0 and 1.5 seconds. The field is set to 1 before the first clone,
        // so clones copy 1 and WillSpawn keeps them from starting trails of their own.
        int amount = totalAmountInTheTrail - 1;
        totalAmountInTheTrail = 1;

        for(int i = 0; i < amount; i++)
        {
            yield return new WaitForSeconds(delayBetweenSpawns);
            Spawn(i);
        }
    }

    private void Spawn(int index)
    {
        var instance = Instantiate(this, transform.parent);
        instance.totalAmountInTheTrail = 1;

        var allSpawnerObjs = instance.GetComponents<ISpawneable>();

        foreach(var spawnObj in allSpawnerObjs)
            spawnObj.OnJustSpawned();

        if(vfxsOnSpawn != null)
        {
            vfxsOnSpawn.Instantiate(instance.transform);
        }
    }
}
