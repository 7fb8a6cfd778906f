/*
 * When the attached HealthContainer dies, spawns at most one prefab from drops at the container's
 * target position, with a rotation chosen by spawnRotation. Everyone_Got_One_Chance rolls each
 * entry in list order and stops at the first success, so it can spawn nothing. Always_One_Drop
 * picks one entry weighted by its chance. Handlers are attached in OnEnable and removed in
 * OnDisable.
 */
using UnityEngine;

[RequireComponent(typeof(HealthContainer))]
public class RandomDropsOnDie : MonoBehaviour {
    private HealthContainer health;

    [System.Serializable]
    public class DropInfo {
        [Range(0f, 1f)] public float chance;
        public GameObject prefabToInstantiate;
    }
    public DropInfo[] drops;
    /// <summary>
    /// Summed once in Awake, so changes to drops afterwards are not reflected in Always_One_Drop.
    /// </summary>
    private float allChancesSum;
    
    //---------------------------------------------
    // rotation
    //---------------------------------------------
    public enum RotationStyle { Just_Like_This_Transform, Identity, Random, UpFromCamera }
    public RotationStyle spawnRotation = RotationStyle.Identity;

    public enum DropStyle { Everyone_Got_One_Chance, Always_One_Drop }
    public DropStyle randomStyle;

    //---------------------------------------------
    // awake
    //---------------------------------------------
    void Awake() {
        health = GetComponent<HealthContainer>();

        allChancesSum = 0f;
        foreach(var drop in drops) {
            allChancesSum += drop.chance;
        }
    }

    //---------------------------------------------
    // events
    //---------------------------------------------
    void OnEnable() {
        health.OnDie += Drop;
    }

    void OnDisable() {
        health.OnDie -= Drop;
    }

    //---------------------------------------------
    // drop logic
    //---------------------------------------------
    void Drop(HealthEffectType type, IHealthContainer health) {
        switch (randomStyle)
        {
            case DropStyle.Everyone_Got_One_Chance:
                DropEveryone();
                break;
            case DropStyle.Always_One_Drop:
                DropAlways();
                break;
        }
    }

    void DropEveryone() {
        foreach(var d in drops) {
            float rand = Random.Range(0f, 1f);
            // Earlier entries win. For example, chances 0.5 and 0.5 give the first 50%, the second
            // 25% and nothing 25%.
            if(rand <= d.chance) {
                Generate(d.prefabToInstantiate);
                return;
            }
        }
    }

    void DropAlways()
    {
        // Weighted pick. With chances 0.2 and 0.6 the sum is 0.8, so rand 0.1 selects the first
        // entry and rand 0.5 the second, which is 25% against 75%. If every chance is 0, rand is 0
        // and the first entry is chosen because 0 <= 0.
        float rand = Random.Range(0f, allChancesSum);
        
        float currentSum = 0f;
        foreach(var d in drops) {
            currentSum += d.chance;
            if(rand <= currentSum) {
                Generate(d.prefabToInstantiate);
                return;
            }
        }
    }

    void Generate(GameObject prefab) {
        // Spawns at the health container's target position rather than this transform's position.
        Instantiate(prefab, health.GetTargetPosition(), GetRotation());
    }

    //---------------------------------------------
    // aux
    //---------------------------------------------
    Quaternion GetRotation() {
        switch (spawnRotation) {
            case RotationStyle.Identity: return Quaternion.identity;
            case RotationStyle.Just_Like_This_Transform: return transform.rotation;
            // Random spin about z only, suited to the 2D plane.
            case RotationStyle.Random: return Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
            // Matches the main camera's rotation, so the drop faces the way the camera does.
            case RotationStyle.UpFromCamera: return Camera.main.transform.rotation;
            default: return Quaternion.identity;
        }
    }
}
