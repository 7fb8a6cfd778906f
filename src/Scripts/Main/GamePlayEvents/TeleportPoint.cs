/*
 * A spawn point that, when SubscribeTeleportPoint is called, records the current scene name as a
 * teleport destination in TeleportPointManager. Only when that name is new does it show a
 * translated notice and play a sound.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

public abstract class TeleportPoint : SpawnPoint
{
    public bool isTeleportPoint = true;

    [Header("Teleport point")]
    [TranslationID]
    public string checkpointDiscoveredID;
    public SoundEffect sfx_onSubscribe;

    /// <summary>
    /// The point is identified by the scene it sits in rather than by the object, so one scene
    /// yields at most one saved entry.
    /// </summary>
    private string Id { get { return PersistentSingleton<GameManager>.instance.GetCurrentScene(); } }

    public void SubscribeTeleportPoint()
    {
        if (!isTeleportPoint)
        {
            return;
        }
        if (PersistentSingleton<TeleportPointManager>.instance != null && 
                PersistentSingleton<TeleportPointManager>.instance.SaveNewTeleportPoint(Id))
        {
            FeedbackSubscribed();
        }
    }

    private void FeedbackSubscribed()
    {
        PersistentSingleton<HUDManager>.instance.ShowSmallText(Translate.Get(checkpointDiscoveredID, "Camp discovered"));
        sfx_onSubscribe.PlaySound(transform);
    }
}
