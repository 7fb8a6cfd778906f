/*
 * Change sends each effect type to Heal, ChangeMaxHealth or Damage and ignores everything once the
 * container is dead. Damage checks permanent invincibility, then the timed window (which
 * InstantDeath skips), then parry, before it lowers health and either calls Die or starts the
 * window after damage. Die marks the container dead, takes it off the static allHealthContainers
 * list, ends any window, raises OnDie and removes the object now or after _destroyDelay;
 * ResetState undoes all of that. The list holds enabled living containers and is kept through
 * _node in OnEnable, OnDisable, Die and ResetState.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// For damage the amount is the requested one (raised to the current health for InstantDeath), not
/// the health actually lost: 3 damage on 1 health reports 3. For Heal it is the amount actually
/// healed.
/// </summary>
public delegate void DelOnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin);
public delegate void DelOnDie(HealthEffectType type, IHealthContainer health);
public delegate void DelHealthEvent(IHealthContainer health);
public delegate void DelHealthEventVoid();

// The health of anything that can be hurt, healed or killed: the player, enemies, bosses, breakable things.
// Damage types take health away (Damage/DamageExplosion can be parried, UnparriableDamage can't, InstantDeath kills),
// Heal gives it back up to the max, MaxHealthChange moves the max.
public class HealthContainer : MonoBehaviour, IHealthContainer
{
    public delegate void DelInvincibleForeverChange(bool invincibleForever);

    /// <summary>
    /// Shared by every container; KillAllHealthContainers walks a copy of it.
    /// </summary>
    public static LinkedList<IHealthContainer> allHealthContainers = new LinkedList<IHealthContainer>();

    [Header("Health")]
    [SerializeField]
    private int _maxHealth = 3;
    [SerializeField]
    private bool _alliedToPlayer;

    /// <summary>
    /// With 0 the StartInvincible call after damage or parry returns at once, so no window starts.
    /// </summary>
    [Tooltip("Seconds of invincibility after taking damage (0 = none).")]
    [SerializeField]
    private float _invincibleTimeAfterDamage = 0f;

    [Header("On die")]
    [Tooltip("Removes the object when it dies (back to its pool if it is Reusable, destroyed otherwise).")]
    [SerializeField]
    private bool _destroyOnDie = true;
    [SerializeField]
    private float _destroyDelay = 0f;

    [Header("Target")]
    public Collider2D targetCollider;

    [ReadOnly]
    [SerializeField]
    private int _currentHealth;

    private bool _isDead;
    private bool _parrying;
    private bool _invincibleForever;
    private float _invincibleCount;
    /// <summary>
    /// The container's node in allHealthContainers, or null when it is not in it; it stops double
    /// adds and lets removal skip a search.
    /// </summary>
    private LinkedListNode<IHealthContainer> _node;

    public event DelOnHealthChange OnHealthChange;
    public event DelOnHealthChange OnParry;
    public event DelOnDie OnDie;
    public event DelHealthEvent OnJustBeenDisabled;
    public event DelHealthEvent OnStartInvincible;
    public event DelHealthEvent OnFinishInvincible;
    public event DelHealthEventVoid OnUpdateInvincible;
    public event DelInvincibleForeverChange OnInvincibleForeverChange;

    //---------------------------------------------
    // First
    //---------------------------------------------
    protected virtual void Awake() {
        _currentHealth = _maxHealth;

        if (targetCollider == null) {
            targetCollider = GetComponent<Collider2D>();
        }
    }

    //---------------------------------------------
    // Events
    //---------------------------------------------
    protected virtual void OnEnable() {
        // A dead container is not put back on enable; ResetState does that.
        if (!_isDead) { AddToAll(); }
    }

    protected virtual void OnDisable() {
        RemoveFromAll();
        // Ending the window here raises OnFinishInvincible, and a re-enabled object starts without
        // invincibility.
        if (IsInvincible()) { FinishInvincible(); }
        if (OnJustBeenDisabled != null)
            OnJustBeenDisabled(this);
    }

    protected virtual void Update() {
        // The count only falls while positive, using scaled Time.deltaTime, so the window does not
        // run down while Time.timeScale is 0.
        if (_invincibleCount <= 0f) { return; }

        _invincibleCount -= Time.deltaTime;
        if (OnUpdateInvincible != null) { OnUpdateInvincible(); }
        if (_invincibleCount <= 0f) { FinishInvincible(); }
    }

    //---------------------------------------------
    // Public
    //---------------------------------------------
    public bool Change(int amount, HealthEffectType type = HealthEffectType.Damage, HealthChanger origin = null) {
        // Dead containers reject every type, heals included, and report false.
        if (_isDead) { return false; }

        switch (type) {
            case HealthEffectType.Heal:
                return Heal(amount, origin);
            case HealthEffectType.MaxHealthChange:
                ChangeMaxHealth(amount, false, origin);
                // Always reports true, even when the max is clamped at 1.
                return true;
            case HealthEffectType.Damage:
            case HealthEffectType.DamageExplosion:
            case HealthEffectType.UnparriableDamage:
            case HealthEffectType.InstantDeath:
                return Damage(amount, type, origin);
            default:
                // Types not listed change nothing.
                return false;
        }
    }

    public virtual void Die(HealthEffectType type) {
        // Guard so death runs once until ResetState clears _isDead.
        if (_isDead) { return; }

        _isDead = true;
        _currentHealth = 0;
        _parrying = false;
        RemoveFromAll();
        if (IsInvincible()) { FinishInvincible(); }

        // Raised after the container has left the list and its window has ended, but before the
        // object is removed.
        if (OnDie != null) { OnDie(type, this); }

        if (_destroyOnDie) {
            // Invoked by method name; ResetState cancels this pending call if the object is reused
            // first.
            if (_destroyDelay > 0f) { Invoke("DestroyAfterDeath", _destroyDelay); }
            else { Destroy(); }
        }
    }

    public void Kill() {
        Die(HealthEffectType.InstantDeath);
    }

    // Takes the object out of the game: back to its pool when it is reusable, destroyed otherwise.
    public void Destroy() {
        // Looks on this object and its parents; a pooled object is handed back through Stop
        // instead of being destroyed.
        IReusable reusable = GetComponentInParent<IReusable>();
        if (reusable != null) {
            reusable.Stop();
        }
        else {
            // With one argument this resolves to Unity's static Object.Destroy, not the
            // parameterless Destroy above.
            Destroy(gameObject);
        }
    }

    // Back to full health and alive (used when a pooled object is reused or the player recharges).
    public void ResetState() {
        // Cancels a delayed removal from an earlier death so the revived object is not taken out.
        CancelInvoke("DestroyAfterDeath");
        _isDead = false;
        _parrying = false;
        _invincibleCount = 0f;
        _currentHealth = _maxHealth;
        // While inactive the container stays off the list; OnEnable adds it later.
        if (isActiveAndEnabled) { AddToAll(); }
        // Reported as a Heal whose amount is the full new health, not a difference.
        if (OnHealthChange != null) { OnHealthChange(HealthEffectType.Heal, _currentHealth, this, null); }
    }

    // Adds max health; the new health comes filled. With force the whole health is refilled too.
    public void IncreaseMaxHealth(int amount = 1, bool force = false) {
        ChangeMaxHealth(amount, force, null);
    }

    public void SetParry(bool parrying) {
        _parrying = parrying;
    }

    public bool IsParrying() {
        return _parrying;
    }

    public bool IsInvincible() {
        return _invincibleCount > 0f;
    }

    public bool IsInvincibleForever() {
        return _invincibleForever;
    }

    public void SetInvincibleForever(bool invincible) {
        if (_invincibleForever == invincible) { return; }
        _invincibleForever = invincible;
        if (OnInvincibleForeverChange != null) { OnInvincibleForeverChange(invincible); }
    }

    // Starts (or extends) a window in which damage is ignored.
    public void StartInvincible(float time) {
        if (time <= 0f) { return; }
        bool wasInvincible = IsInvincible();
        // Extends but never shortens: with 0.3 s left, StartInvincible(1) gives 1 s, while
        // StartInvincible(0.2) keeps 0.3 s. OnStartInvincible fires only when no window was
        // running.
        _invincibleCount = Mathf.Max(_invincibleCount, time);
        if (!wasInvincible && OnStartInvincible != null) { OnStartInvincible(this); }
    }

    public bool IsDead { get { return _isDead; } }
    public int GetCurrentHealth() { return _currentHealth; }
    public int GetMaxHealth() { return _maxHealth; }
    /// <summary>
    /// Guarded for a max of 0, e.g. 2 of 4 gives 0.5.
    /// </summary>
    public float GetHealthPercentage() { return _maxHealth > 0 ? (float)_currentHealth / _maxHealth : 0f; }
    public bool IsAlliedToPlayer() { return _alliedToPlayer; }
    public string GetTag() { return gameObject.tag; }

    public virtual Vector2 GetTargetPosition() {
        if (targetCollider != null) {
            // Aims at the centre of the collider's bounds and falls back to the transform's
            // position.
            return targetCollider.bounds.center;
        }
        return transform.position;
    }

    // Kills every living health container whose tag is not spared.
    public static void KillAllHealthContainers(string[] tagsToSpare) {
        // Copied because Die removes each container from allHealthContainers during the loop.
        List<IHealthContainer> all = new List<IHealthContainer>(allHealthContainers);
        foreach (IHealthContainer health in all) {
            if (health.IsDead) { continue; }
            if (tagsToSpare != null && System.Array.IndexOf(tagsToSpare, health.GetTag()) >= 0) { continue; }
            health.Die(HealthEffectType.InstantDeath);
        }
    }

    //---------------------------------------------
    // Logic
    //---------------------------------------------
    bool Damage(int amount, HealthEffectType type, HealthChanger origin) {
        // Permanent invincibility blocks even InstantDeath.
        if (_invincibleForever) { return false; }
        if (type != HealthEffectType.InstantDeath && IsInvincible()) { return false; }

        // Only Damage and DamageExplosion can be parried; UnparriableDamage and InstantDeath go
        // on. A parry returns false, so the changer raises OnParried and not OnHit, and it still
        // starts the window after damage.
        if (_parrying && (type == HealthEffectType.Damage || type == HealthEffectType.DamageExplosion)) {
            if (OnParry != null) { OnParry(type, amount, this, origin); }
            if (origin != null) { origin.Parried(this); }
            StartInvincible(_invincibleTimeAfterDamage);
            return false;
        }

        if (type == HealthEffectType.InstantDeath) {
            // Makes InstantDeath take at least all current health: with 5 health and amount 1 the
            // amount becomes 5, health drops to 0 and Die follows.
            amount = Mathf.Max(amount, _currentHealth);
        }
        // Zero or negative damage changes nothing and reports false.
        if (amount <= 0) { return false; }

        _currentHealth = Mathf.Max(0, _currentHealth - amount);
        if (OnHealthChange != null) { OnHealthChange(type, amount, this, origin); }

        if (_currentHealth <= 0) {
            Die(type);
        }
        else {
            StartInvincible(_invincibleTimeAfterDamage);
        }
        return true;
    }

    bool Heal(int amount, HealthChanger origin) {
        // Capped at the missing health: with max 5, current 4 and amount 3 only 1 is healed; at
        // full health healed is 0 and the call reports false.
        int healed = Mathf.Min(amount, _maxHealth - _currentHealth);
        if (healed <= 0) { return false; }

        _currentHealth += healed;
        if (OnHealthChange != null) { OnHealthChange(HealthEffectType.Heal, healed, this, origin); }
        return true;
    }

    void ChangeMaxHealth(int amount, bool refill, HealthChanger origin) {
        // The max never goes under 1: max 3 with amount -5 gives 1.
        _maxHealth = Mathf.Max(1, _maxHealth + amount);
        if (!_isDead) {
            // Only a positive amount adds health, and a negative one just clamps it. With max 3,
            // current 3 and +2, both become 5; with -1 the max becomes 2 and health 2. A dead
            // container only has its max changed.
            _currentHealth = Mathf.Clamp(_currentHealth + Mathf.Max(0, amount), 0, _maxHealth);
            if (refill) { _currentHealth = _maxHealth; }
        }
        if (OnHealthChange != null) { OnHealthChange(HealthEffectType.MaxHealthChange, amount, this, origin); }
    }

    void DestroyAfterDeath() {
        Destroy();
    }

    void FinishInvincible() {
        _invincibleCount = 0f;
        if (OnFinishInvincible != null) { OnFinishInvincible(this); }
    }

    void AddToAll() {
        if (_node == null) { _node = allHealthContainers.AddLast(this); }
    }

    void RemoveFromAll() {
        if (_node != null) {
            // Removes only when the node is still attached to a list, since removing a detached
            // node would fail.
            if (_node.List != null) { allHealthContainers.Remove(_node); }
            _node = null;
        }
    }

    // because object doesn't automatically point towards them
    GameObject IHealthContainer.gameObject { get { return this.gameObject; } }
    Transform IHealthContainer.transform { get { return this.transform; } }
    bool IHealthContainer.isActiveAndEnabled { get { return this.isActiveAndEnabled; } }
}
