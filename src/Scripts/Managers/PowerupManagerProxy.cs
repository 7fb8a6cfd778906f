/*
 * Inspector-facing hooks that unlock the powerup for toUnlock through PowerupManager without any
 * unlock presentation.
 */
using UnityEngine;

public class PowerupManagerProxy : MonoBehaviour
{
  private PowerupManager manager;

  public StoryEvent toUnlock;
  public string uniqueID;

  private void Awake()
  {
    manager = PersistentSingleton<PowerupManager>.instance;
  }

  public void UnlockPowerup()
  {
    Debug.Log("Trying to unlock: " + manager.GetPowerup(toUnlock).character.characterName);
    // A null or empty uniqueID selects the overload without an ID.
    if (uniqueID != null && uniqueID != string.Empty)
    {
      manager.TryUnlockWithoutShow(manager.GetPowerup(toUnlock), uniqueID);
    }
    else
    {
      manager.TryUnlockWithoutShow(manager.GetPowerup(toUnlock));
    }
  }

  public void UnlockPowerupWithUniqueID(string id)
  {
    manager.TryUnlockWithoutShow(manager.GetPowerup(toUnlock), id);
  }

  /// <summary>
  /// Unlocks repeatedly until TryUnlockWithoutShow reports failure.
  /// </summary>
  public void UnlockUntilMax()
  {
    while (manager.TryUnlockWithoutShow(manager.GetPowerup(toUnlock)));
  }
}
