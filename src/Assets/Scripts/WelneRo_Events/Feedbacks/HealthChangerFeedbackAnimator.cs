/*
 * Sets an Animator trigger whenever the base class reports a hit or parry. The trigger name is
 * hashed once in Start.
 */
using UnityEngine;

public class HealthChangerFeedbackAnimator : HealthChangerFeedback
{

    public Animator animator;
    public string triggerOnHit = "Hit";

    int triggerOnHitHash;

    public void Start()
    {
        triggerOnHitHash = Animator.StringToHash(triggerOnHit);
    }

    public override void OnHit(HealthChanger damager, IHealthContainer damaged)
    {
        animator.SetTrigger(triggerOnHitHash);
    }
}
