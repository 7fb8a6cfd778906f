/*
 * Creates copies of prefab at whereToSpawn's position and rotation. Spawning happens on enable, on
 * Start, or through Spawn. When no spawn point is set, Awake uses this object's transform.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public GameObject prefab;
    public Transform whereToSpawn;

    public bool spawnOnStart;
    public bool spawnOnEnable;

    private void Awake()
    {
        if (whereToSpawn == null)
        {
            whereToSpawn = transform;
        }
    }

    private void OnEnable()
    {
        if (spawnOnEnable)
        {
            Spawn();
        }
    }

    /// <summary>
    /// SpawnerOverTime overrides this method and calls it first.
    /// </summary>
    public virtual void Start()
    {
        if (spawnOnStart)
        {
            Spawn();
        }
    }

    public void Spawn()
    {
        Object.Instantiate(prefab, whereToSpawn.position, whereToSpawn.rotation);
    }
}
