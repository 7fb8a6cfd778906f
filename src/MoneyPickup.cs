/*
 * When collected, adds value to the player's money and plays the chosen VFX at the pickup's
 * position.
 */
using UnityEngine;

public class MoneyPickup : Pickup
{
    [Header("Money Collected")]
    public int value;
    public VFXManager.VFXType pickupVFXType;

    public override void Effect(PlayerController player)
    {
        player.AddMoney(value);

        PersistentSingleton<VFXManager>.instance.Play((Vector2)transform.position, pickupVFXType);
    }
}
