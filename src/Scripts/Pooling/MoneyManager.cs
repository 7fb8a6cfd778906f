/*
 * Spawns a money amount as pooled coin pickups. The amount is split across prefabs taken from the
 * highest to the lowest index, and each coin gets a random spin and impulse. If the list turns out
 * not to be sorted ascending, it is reordered after spawning.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MoneyManager : PersistentSingleton<MoneyManager>
{
    public float spawnForce;
    public float spawnMaxRotation;

    public List<MoneyPickup> orderedMoneyPrefabs = new List<MoneyPickup>();

    [Button]
    public void Reorder()
    {
        orderedMoneyPrefabs = orderedMoneyPrefabs.OrderBy((pickup) => pickup.value).ToList();
    }

    public void InstanceMoney(int value, IHealthContainer healthOrigin, float forceMultiplier = 1f)
    {
        InstanceMoney(value, healthOrigin.GetTargetPosition(), forceMultiplier);
    }

    /// <summary>
    /// For example, with prefab values 1, 5 and 10 and an amount of 12, the 10 prefab spawns once,
    /// leaving 2; the 5 prefab spawns nothing, since 2 &gt; 5 is false; the 1 prefab then spawns
    /// two coins.
    /// </summary>
    public void InstanceMoney(int value, Vector2 instantiatePosition, float forceMultiplier = 1f)
    {
        float prevValue = float.MaxValue;
        bool needNewOrdering = false;
        for (int i = orderedMoneyPrefabs.Count - 1; i >= 0; i--)
        {
            MoneyPickup prefab = orderedMoneyPrefabs[i];
            if (prefab.value == 1 && value > 0)
            {
                for (int j = 0; j < value; j++)
                {
                    Instance(prefab, instantiatePosition, forceMultiplier);
                }

                value = 0;
            }
            else
            {
                for (; value > prefab.value; value -= prefab.value)
                {
                    Instance(prefab, instantiatePosition, forceMultiplier);
                }
                
                // Scanning downward, a larger value after a smaller one means the list is
                // unsorted; value-1 prefabs skip this check.
                if (prefab.value > prevValue)
                {
                    needNewOrdering = true;
                }
                prevValue = prefab.value;
            }
        }

        if (needNewOrdering)
        {
            Reorder();
        }
    }

    private void Instance(MoneyPickup prefab, Vector2 instantiatePosition, float forceMultiplier)
    {
        // The cast requires the pooled IReusable to be a Component, and the prefab must carry a
        // Rigidbody2D.
        Rigidbody2D instance = ((Component)ObjectPoolingManager.instance.GetFromPool(prefab.gameObject, instantiatePosition, Quaternion.Euler(0f, 0f, Random.Range(0f, 360f)), this.transform, false)).transform.GetComponent<Rigidbody2D>();
        instance.transform.position = instantiatePosition;
        instance.transform.rotation = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
        // Impulse magnitude is random between 0 and spawnForce times forceMultiplier, with its
        // direction turned by a random 0 to 360 argument.
        instance.AddForce(new Vector2(Random.Range(0f, spawnForce * forceMultiplier), 0f).Rotate(Random.Range(0f, 360f)), ForceMode2D.Impulse);
        instance.AddTorque(Random.Range(-spawnMaxRotation, spawnMaxRotation));
    }
}
