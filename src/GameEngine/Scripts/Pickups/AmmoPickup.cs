/*
 * Pickup effect that refills the player's gun by a set ammo amount.
 */
using UnityEngine;

public class AmmoPickup : Pickup {
    public float ammoRecovered = 0f;

    public override void Effect( PlayerController player ) {
        player.Gun.RefillAmmo( ammoRecovered );
    }
}
