/*
 * Drives Animator parameters from a HealthContainer on the same GameObject: a bool while
 * invincible, a trigger on death and a trigger on health changes. Each parameter name is hashed in
 * Awake. In OnEnable, a handler is subscribed only when its hash is non-zero.
 */
using UnityEngine;
[RequireComponent(typeof(HealthContainer))]

public class HealthContainerFeedbackAnimator : MonoBehaviour
{
    public Animator animator;

    public string invincibleBool;
    int invicibleBoolHash;

    public string deathTrigger;
    int deathTriggerHash;

    public string hurtTrigger;
    int hurtTriggerHash;

    /// <summary>
    /// When true, heals do not play the hurt trigger.
    /// </summary>
    public bool onlyHurtIfNotHealing = true;

    HealthContainer health;

    private void Awake()
    {
        health = GetComponent<HealthContainer>();

        invicibleBoolHash = Animator.StringToHash(invincibleBool);
        deathTriggerHash = Animator.StringToHash(deathTrigger);
        hurtTriggerHash = Animator.StringToHash(hurtTrigger);
    }

    private void OnEnable()
    {
        // Both invincibility handlers depend on the same hash, so they are attached or skipped
        // together.
        if (invicibleBoolHash != 0)
            health.OnStartInvincible += OnInvincibleStart;

        if (invicibleBoolHash != 0)
            health.OnFinishInvincible += OnFinishInvincible;

        if (deathTriggerHash != 0)
            health.OnDie += OnDie;

        if (hurtTriggerHash != 0)
            health.OnHealthChange += OnHealthChange;
    }

    private void OnDisable()
    {
        // Uses the same conditions as OnEnable, so removal matches exactly what was added.
        if (invicibleBoolHash != 0)
            health.OnStartInvincible -= OnInvincibleStart;

        if (invicibleBoolHash != 0)
            health.OnFinishInvincible -= OnFinishInvincible;

        if (deathTriggerHash != 0)
            health.OnDie -= OnDie;

        if (hurtTriggerHash != 0)
            health.OnHealthChange -= OnHealthChange;
    }


    void OnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
    {
        // Only heals are filtered out. Damage, MaxHealthChange and any other type still fire the
        // hurt trigger.
        if (type == HealthEffectType.Heal && onlyHurtIfNotHealing)
            return;

        animator.SetTrigger(hurtTriggerHash);
    }

    void OnDie(HealthEffectType type, IHealthContainer health)
    {
        animator.SetTrigger(deathTriggerHash);
    }

    private void OnFinishInvincible(IHealthContainer container)
    {
        // Sets the bool by name rather than by the cached hash. Both address the same parameter.
        animator.SetBool(invincibleBool, false);
    }

    void OnInvincibleStart(IHealthContainer container)
    {
        animator.SetBool(invincibleBool, true);
    }
}
