/*
 * Two components spawn prefabs through the helper, under where at its position when set, otherwise
 * under their own transform. InstantiatePrefabOnEnable rolls a chance in Start and again on each
 * later enable; the started flag skips the first OnEnable, which runs before Start, so the first
 * activation rolls once. InstantiatePrefabs spawns without a roll in Start, on enable, or both, as
 * its flags say.
 */
using UnityEngine;

public class InstantiatePrefabOnEnable : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance with useGlobalChance; at its default of 0 those instances never
    /// spawn.
    /// </summary>
    public static float globalChance = 0;
    public InstantiatePrefabsHelper toInstantiate;
    public Transform where;
    public float chanceToInstantiate = 1;
    public bool useGlobalChance;

    public bool started;

    private void OnEnable()
    {
        if (!started)
        {
            return;
        }

        TryToGenerate();
    }

    // Use this for initialization
    void Start()
    {
        TryToGenerate();
        started = true;
    }

    private void TryToGenerate()
    {
        float random = UnityEngine.Random.Range(0f, 1f);
        float chance = GetChance();
        // With chance 0.3 a roll of 0.2 spawns and 0.5 does not, so about 30% of tries spawn;
        // chance 0 never spawns.
        if (random < chance)
        {
            if (where == null)
            {
                toInstantiate.Instantiate(transform);
            }
            else
            {
                toInstantiate.Instantiate(where.position, where);
            }
        }
    }

    private float GetChance()
    {
        return useGlobalChance ? globalChance : chanceToInstantiate;
    }
}



public class InstantiatePrefabs : MonoBehaviour
{
    public InstantiatePrefabsHelper toInstantiate;
    public Transform where;
    /// <summary>
    /// With both flags set the first activation spawns twice, once in OnEnable and once in Start.
    /// </summary>
    public bool onStart, onEnable;

    private void OnEnable()
    {
        if (onEnable)
        {
            Instantiate();
        }
    }

    // Use this for initialization
    void Start()
    {
	 if(onStart)
     {
         Instantiate();
     }
    }

    public void Instantiate()
    {
         Debug.Log("Instantiating " + name);
         if(where == null)
         {
             toInstantiate.Instantiate(transform);
         }
         else
         {
             toInstantiate.Instantiate(where.position, where);
         }
    }
}
