/*
 * Base for health feedback components. A subclass opts into damage, invincibility or death events
 * by implementing the matching nested interface, and this base hooks those methods to the
 * IHealthContainer on the same GameObject. Awake finds the container and casts this to each
 * interface. OnEnable subscribes only the implemented ones, and OnDisable removes them.
 */
using UnityEngine;

[RequireComponent(typeof(IHealthContainer))]
public abstract class HealthContainerFeedback : MonoBehaviour
{
    HealthContainerDamageFeedback damage;
    HealthContainerInvincibleFeedback invincible;
    HealthContainerDeathFeedback death;

    protected IHealthContainer health;

    /// <summary>
    /// Overrides of Awake, OnEnable or OnDisable must call the base version, or the casts and
    /// subscriptions are skipped.
    /// </summary>
    protected virtual void Awake()
    {
        health = GetComponent<IHealthContainer>();
        // Each cast is null when the subclass does not implement that interface, and the enable
        // and disable checks rely on this.
        damage = this as HealthContainerDamageFeedback;
        invincible = this as HealthContainerInvincibleFeedback;
        death = this as HealthContainerDeathFeedback;
    }

    protected virtual void OnEnable()
    {
        if (damage != null)
            health.OnHealthChange += damage.OnHealthChange;

        if (invincible != null)
        {
            health.OnStartInvincible += invincible.OnInvincible;
            health.OnFinishInvincible += invincible.OnNotInvincible;
            // UpdateInvincible is driven by the container's invincibility update event, not by
            // Unity's Update.
            health.OnUpdateInvincible += invincible.UpdateInvincible;
        }

        if (death != null)
        {
            health.OnDie += death.OnHealthDeath;
        }
    }

    protected virtual void OnDisable()
    {
        if (damage != null)
            health.OnHealthChange -= damage.OnHealthChange;

        if (invincible != null)
        {
            health.OnStartInvincible -= invincible.OnInvincible;
            health.OnFinishInvincible -= invincible.OnNotInvincible;
            health.OnUpdateInvincible -= invincible.UpdateInvincible;
        }

        if (death != null)
        {
            health.OnDie -= death.OnHealthDeath;
        }
    }



    /// <summary>
    /// Start, end and per-update hooks for an invincibility period.
    /// </summary>
    public interface HealthContainerInvincibleFeedback
    {
        void OnInvincible(IHealthContainer container);
        void OnNotInvincible(IHealthContainer container);
        void UpdateInvincible();
    }

    public interface HealthContainerDeathFeedback
    {
        void OnHealthDeath(HealthEffectType type, IHealthContainer health);
    }

    public interface HealthContainerDamageFeedback
    {
        void OnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin);
    }
}
