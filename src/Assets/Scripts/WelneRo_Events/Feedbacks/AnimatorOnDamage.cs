/*
 * Fires an Animator trigger on every health change that the base class routes here, heals
 * included, because the effect type is never checked.
 */
using UnityEngine;

public class AnimatorOnDamage : HealthContainerFeedback, HealthContainerFeedback.HealthContainerDamageFeedback
{
    public Animator animator;
    public string trigger = "Damage";

    int triggerHash;

    protected override void Awake()
    {
        base.Awake();

        // Falls back to an Animator on the same GameObject.
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        // Hashed once so each hit avoids a string lookup.
        triggerHash = Animator.StringToHash(trigger);
    }

    public void OnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
    {
        animator.SetTrigger(triggerHash);
    }
}
