/*
 * Relays an IHealthContainer's events to inspector UnityEvents. The container is fetched from the
 * same GameObject in Awake. Handlers are attached in OnEnable and removed in OnDisable. Every
 * health change also runs the threshold list, and each entry fires its event once when health
 * drops below its limit.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class HealthContainerEvents : MonoBehaviour
{
    public UnityEvent OnTakeDamage;
    public UnityEvent OnHeal;
    public UnityEvent OnMaxHealthChange;
    public UnityEvent OnDie;
    public UnityEvent OnStartInvincible;
    public UnityEvent OnFinishInvincible;
    public UnityEvent OnParry;
    public HealthAmountEvent[] onLessThanEvents;

    IHealthContainer _hc;

    private void Awake()
    {
        _hc = GetComponent<IHealthContainer>();
    }

    private void OnEnable()
    {
        _hc.OnDie += CallbackOnDie;
        _hc.OnHealthChange += CallbackOnHealthChange;
        _hc.OnParry += CallbackOnParry;
        _hc.OnStartInvincible += CallbackOnStartInvincible;
        _hc.OnFinishInvincible += CallbackOnFinishInvincible;
    }

    private void OnDisable()
    {
        _hc.OnDie -= CallbackOnDie;
        _hc.OnHealthChange -= CallbackOnHealthChange;
        _hc.OnParry -= CallbackOnParry;
        _hc.OnStartInvincible -= CallbackOnStartInvincible;
        _hc.OnFinishInvincible -= CallbackOnFinishInvincible;
    }

    void CallbackOnDie(HealthEffectType type, IHealthContainer health)
    {
        OnDie.Invoke();
    }

    void CallbackOnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
    {
        // Any type other than Heal or MaxHealthChange counts as damage.
        if (type == HealthEffectType.Heal)
            OnHeal.Invoke();
        else if (type == HealthEffectType.MaxHealthChange)
        {
            OnMaxHealthChange.Invoke();
        }
        else
        {
            OnTakeDamage.Invoke();
        }

        // Thresholds are checked after every change, heals included, but each entry fires at most
        // once.
        if (onLessThanEvents != null)
            foreach(var anEvent in onLessThanEvents)
        {

            anEvent.CheckAndDo(health.GetCurrentHealth(), health.GetMaxHealth());

        }
    }

    void CallbackOnStartInvincible(IHealthContainer container)
    {
        OnStartInvincible.Invoke();
    }

    void CallbackOnFinishInvincible(IHealthContainer container)
    {
        OnFinishInvincible.Invoke();
    }


    void CallbackOnParry(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
    {
        OnParry.Invoke();
    }


    [System.Serializable]
    public class HealthAmountEvent
    {
        public UnityEvent whenLessHp;
        public float happenOnLessThan;
        public KindOfAmount typeOfCheck;
        /// <summary>
        /// Latches after the first firing and is never cleared, so rising above the limit and
        /// dropping again does nothing.
        /// </summary>
        bool didEvent;

        public enum KindOfAmount
        {
            Real_Amount,
            Ratio
        }

        public void CheckAndDo(float amountNow, float maxAmount)
        {
            // Skips entries that have already fired.
            if (didEvent)
                return;
            
            if (Check(amountNow, maxAmount))
            {
                DoEvent();
            }
        }

        bool Check(float amountNow, float maxAmount)
        {
            switch (typeOfCheck)
            {
                case KindOfAmount.Real_Amount:

                    // The comparison is strict, so health exactly at the limit does not fire.
                    return amountNow < happenOnLessThan;
                case KindOfAmount.Ratio:

                    // Compares against a fraction. With max 10 and happenOnLessThan 0.3, health 2
                    // gives 0.2 and fires, while health 3 gives 0.3 and does not.
                    return (amountNow / maxAmount) < happenOnLessThan;
            }
            
            // Reached only for a typeOfCheck value outside the two named kinds.
            return false;
        }

        void DoEvent()
        {
            // The flag is set before invoking, so a listener that changes health again cannot fire
            // this entry twice.
            didEvent = true;
            whenLessHp.Invoke();
        }
    }
}
