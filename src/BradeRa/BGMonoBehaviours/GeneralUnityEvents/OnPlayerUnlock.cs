/*
 * Fires the inherited event when the player raises its unlock event. With onlyOnFirstTrigger it
 * subscribes once in Start and unsubscribes after the first invocation; otherwise it subscribes on
 * every enable. Disabling unsubscribes in both modes.
 */
using UnityEngine;

public class OnPlayerUnlock : GeneralUnityEvent
{
    private PlayerController player;
    public bool onlyOnFirstTrigger = true;

    private void Awake()
    {
        player = PersistentSingleton<GameManager>.instance.GetPlayer();

        if (player == null)
        {
            // With no player the component disables itself, so neither OnEnable nor Start
            // subscribes.
            enabled = false;
        }
    }

    private void OnEnable()
    {
        if (!onlyOnFirstTrigger)
        {
            SubscribeEvent();
        }
    }

    void Start()
    {
        if (onlyOnFirstTrigger)
        {
            SubscribeEvent();
        }
    }


    private void OnDisable()
    {
        UnsubscribeEvent();
    }

    private void SubscribeEvent()
    {
        player.OnUnlock += InvokeEvent;
    }

    private void UnsubscribeEvent()
    {
        player.OnUnlock -= InvokeEvent;
    }

    public override void InvokeEvent()
    {
        base.InvokeEvent();

        if (onlyOnFirstTrigger)
        {
            // Runs even when the base call returned early on its requirements, so a blocked first
            // unlock still ends the subscription.
            UnsubscribeEvent();
        }
    }
}
