/*
 * Pickup effect that heals the player by a set amount through their health.
 */
using UnityEngine;

public class HealthPickup : Pickup {
    public int lifeHealed = 0;

    public override void Effect( PlayerController player ) {
        player.Health.Change( lifeHealed, HealthEffectType.Heal );
    }
}
