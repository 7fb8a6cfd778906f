/*
 * Kills the assigned health container instantly when the sibling Platformer reports that its
 * ground is being destroyed, by hooking KillHealth to that event while enabled.
 */
using UnityEngine;

[RequireComponent (typeof(Platformer))]
public class PlatformerDieOnLosePlatform : MonoBehaviour {

    public HealthContainer toDie;
    Platformer platformer;

    void Awake() {
        platformer = GetComponent<Platformer>();
    }

    /// <summary>
    /// With no toDie assigned, nothing subscribes and the component has no effect.
    /// </summary>
    void OnEnable() {
        if (toDie != null)
        {
            platformer.OnGroundBeingDestroyed += KillHealth;
        }
    }

    void OnDisable() {
        if (toDie != null)
        {
            platformer.OnGroundBeingDestroyed -= KillHealth;
        }
    }

    public void KillHealth() {
        toDie.Die(HealthEffectType.InstantDeath);
    }
}
