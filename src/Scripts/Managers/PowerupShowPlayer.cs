/*
 * Starts an unlock presentation from the scene and continues a dialogue when it ends. It either
 * shows an item character directly, or unlocks the powerup for a story event through
 * PowerupManager.TryUnlock.
 */
using UnityEngine;

public class PowerupShowPlayer : MonoBehaviour
{
  public DialogueSystem.DialogueCharacter itemCharacter;
  public StoryEvent powerupTypeEvent;
  public string uniquePowerupID;

  [Space(10)]
  public DialogueSystem.DialogueController dialogueToContinue;
  public Transform zoomInto;

  /// <summary>
  /// With no zoom target set, it zooms on this object. itemCharacter takes priority and only plays
  /// the show without unlocking. StoryEvent.None with no character does nothing.
  /// </summary>
  public void Unlock()
  {
    if (zoomInto == null)
      zoomInto = transform;

    if (itemCharacter != null)
      PersistentSingleton<PowerupManager>.instance.UnlockPowerupShow(itemCharacter, zoomInto, OnFinishedUnlock);
    else if (powerupTypeEvent != StoryEvent.None)
    {
      var powerup = PersistentSingleton<PowerupManager>.instance.GetPowerup(powerupTypeEvent);
      PersistentSingleton<PowerupManager>.instance.TryUnlock(powerup, uniquePowerupID, zoomInto, OnFinishedUnlock);
    }
  }

  private void OnFinishedUnlock()
  {
    if (dialogueToContinue != null)
      dialogueToContinue.TryContinue();
  }
}
