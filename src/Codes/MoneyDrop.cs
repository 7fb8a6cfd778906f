using UnityEngine;

// Drops money when the HealthContainer on the same object dies; the subclasses decide how the money is given.
[RequireComponent(typeof(HealthContainer))]
public abstract class MoneyDrop : MonoBehaviour {
    public int amount = 10;
    protected HealthContainer health;

    protected virtual void Awake() {
        health = GetComponent<HealthContainer>();
    }

    protected virtual void OnEnable() {
        health.OnDie += OnDie;
    }

    protected virtual void OnDisable() {
        health.OnDie -= OnDie;
    }

    private void OnDie(HealthEffectType type, IHealthContainer h) {
        GetMoney();
    }

    protected abstract void GetMoney();
}
