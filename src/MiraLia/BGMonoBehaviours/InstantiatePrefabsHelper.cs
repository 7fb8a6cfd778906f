/*
 * Creates one instance of each assigned prefab at the given position and returns them in prefab
 * order, skipping empty slots. The transform argument only supplies the rotation and the parent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The prefabs a component spawns (VFX, debris, enemies...), at a transform or at a point.
[Serializable]
public class InstantiatePrefabsHelper
{
    public GameObject[] prefabs;
    [Tooltip("The new objects become children of the transform they are created at")]
    public bool setAsChild;
    [Tooltip("The new objects take the rotation of the transform they are created at")]
    public bool useRotation = true;

    public List<GameObject> Instantiate(Transform where)
    {
        // The transform serves as the spawn point and also as the source of rotation and parent.
        return Instantiate(where.position, where);
    }

    public List<GameObject> Instantiate(Vector3 position, Transform where)
    {
        List<GameObject> instances = new List<GameObject>();
        // With no prefabs the result is an empty list, not null.
        if (prefabs == null)
        {
            return instances;
        }

        // A null transform gives identity rotation and no parent.
        Quaternion rotation = (useRotation && where != null) ? where.rotation : Quaternion.identity;
        foreach (GameObject prefab in prefabs)
        {
            if (prefab == null)
            {
                continue;
            }
            instances.Add(UnityEngine.Object.Instantiate(prefab, position, rotation, setAsChild ? where : null));
        }
        return instances;
    }
}
