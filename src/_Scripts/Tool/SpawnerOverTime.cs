/*
 * Adds repeated spawning: a countdown from timeBetweenSpawns spawns once each time it reaches
 * zero, then restarts.
 */
using UnityEngine;

public class SpawnerOverTime : Spawner
{
    private float timeNow;
    public float timeBetweenSpawns = 1f;

    public override void Start()
    {
        base.Start();
        timeNow = timeBetweenSpawns;
    }

    private void Update()
    {
        timeNow -= Time.deltaTime;

        if (timeNow <= 0f)
        {
            // Time left over past zero is dropped rather than carried into the next interval.
            timeNow = timeBetweenSpawns;
            Spawn();
        }
    }
}
