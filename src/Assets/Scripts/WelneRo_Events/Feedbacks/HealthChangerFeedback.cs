/*
 * Base for effects that react to a HealthChanger. A subclass implements OnHit, which is hooked to
 * the hit event, the parried event or both, according to the two flags.
 */
using UnityEngine;

[RequireComponent(typeof(HealthChanger))]

public abstract class HealthChangerFeedback : MonoBehaviour
{
    public bool happenOnHit = true;
    public bool happenOnParried;

    HealthChanger changer;
    
    private void Awake()
    {
        changer = GetComponent<HealthChanger>();
    }

    void OnEnable()
    {
        if (happenOnHit)
        {
            changer.OnHit += OnHit;
        }
        if (happenOnParried)
        {
            // Parries reuse OnHit, so subclasses cannot tell a parry from a hit.
            changer.OnParried += OnHit;
        }
    }

    /// <summary>
    /// Removal follows the flags' current values.
    /// </summary>
    void OnDisable()
    {
        if (happenOnHit)
        {
            changer.OnHit -= OnHit;
        }
        if (happenOnParried)
        {
            changer.OnParried -= OnHit;
        }
    }

    public abstract void OnHit(HealthChanger damager, IHealthContainer damaged);
}
