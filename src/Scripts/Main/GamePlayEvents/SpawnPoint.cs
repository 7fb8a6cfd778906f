using UnityEngine;

public delegate void DelSpawnPointEvent(SpawnPoint spawnPoint);

/// <summary>
/// A place of the room where a Platformer (the player) appears when it comes in through the spawn ID the
/// GameManager holds (a door, a camp). The player asks every spawn point of the new room and takes the first with the right.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
    public SpawnID spawnID;

    public virtual bool CheckForRightToSpawn()
    {
        GameManager gameManager = PersistentSingleton<GameManager>.instance;
        return gameManager != null && gameManager.GetCurrentSpawnPoint() == spawnID;
    }

    public virtual void Spawn(Platformer platformer)
    {
        platformer.Teleport(transform.position, transform.rotation);
    }
}
