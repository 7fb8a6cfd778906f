/*
 * Calls the inherited InvokeEvent whenever the player's equipped weapon changes. It subscribes on
 * enable and unsubscribes on disable, and both steps do nothing when the game manager or player is
 * missing.
 */
using UnityEngine;
using DialogueSystem;

public class OnWeaponChangeEvent : GeneralUnityEvent
{

    void OnEnable()
    {
        if (PersistentSingleton<GameManager>.instance)
        {
            PlayerController player = PersistentSingleton<GameManager>.instance.GetPlayer();

            if (player)
            {
                player.Weapons.OnWeaponChange += OnWeaponChange;
            }
        }
    }

    void OnDisable()
    {
        if (PersistentSingleton<GameManager>.instance)
        {
            PlayerController player = PersistentSingleton<GameManager>.instance.GetPlayer();

            if (player)
            {
                player.Weapons.OnWeaponChange -= OnWeaponChange;
            }
        }
    }

    /// <summary>
    /// The new character is ignored, so listeners learn only that a change happened.
    /// </summary>
    void OnWeaponChange(DialogueCharacter newStyle)
    {
        InvokeEvent();
    }
}
