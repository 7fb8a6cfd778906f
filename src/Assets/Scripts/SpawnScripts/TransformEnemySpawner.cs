/*
 * Spawns the enemy at the spawner's position, copying the spawner's local rotation and scale onto
 * the new unparented instance.
 */
using UnityEngine;

public class TransformEnemySpawner : FighterSpawner
{
    protected override void Spawn()
    {
        var enemy = Instantiate(enemyToCreate);
        enemy.transform.position = this.transform.position;
        enemy.transform.localRotation = this.transform.localRotation;
        enemy.transform.localScale = this.transform.localScale;
    }
}
