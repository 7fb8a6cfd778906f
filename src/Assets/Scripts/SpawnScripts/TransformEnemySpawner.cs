/*
 * Spawns each enemy at this object's position, copying its local rotation and scale, and tracks it
 * toward the cap.
 */
using UnityEngine;

public class TransformEnemySpawner : FighterSpawner
{
    protected override void Spawn()
    {
        var enemy = Instantiate(enemyToCreate);
        spawned.Add(enemy);
        enemy.transform.position = this.transform.position;
        enemy.transform.localRotation = this.transform.localRotation;
        enemy.transform.localScale = this.transform.localScale;
    }
}
