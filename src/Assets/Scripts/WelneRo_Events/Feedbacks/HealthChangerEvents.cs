/*
 * Exposes a HealthChanger's hit and parried events as inspector UnityEvents. It subscribes in
 * OnEnable and unsubscribes in OnDisable, so a disabled component raises nothing.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(HealthChanger))]
                             
public class HealthChangerEvents : MonoBehaviour
{
    public UnityEvent eventOnHit;
    public UnityEvent eventOnParried;

    HealthChanger changer;

    /// <summary>
    /// Awake runs before OnEnable, so the changer is cached before the subscriptions need it.
    /// </summary>
    private void Awake()
    {
        changer = GetComponent<HealthChanger>();
    }

    void OnEnable()
    {
        changer.OnHit += OnHit;
        changer.OnParried += OnParried;
    }

    void OnDisable()
    {
        changer.OnHit -= OnHit;
        changer.OnParried -= OnParried;
    }

    void OnParried(HealthChanger damager, IHealthContainer damaged)
    {
        eventOnParried.Invoke();
    }

    void OnHit(HealthChanger damager, IHealthContainer damaged)
    {
        eventOnHit.Invoke();
    }
}
