/*
 * Stands in for a HealthContainer held by another object, found by tag or by name. Health changes,
 * death and health queries are forwarded to that shared container, and this component raises its
 * own OnHealthChange or OnDie first. The shared container's invincibility events are relayed
 * through this component's own events. While enabled, it is listed in
 * HealthContainer.allHealthContainers. Awake resolves the shared container, OnEnable subscribes
 * and registers, and OnDisable undoes both and then raises OnJustBeenDisabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class HealthContainerShared : MonoBehaviour, IHealthContainer
{
    /// <summary>
    /// If non-empty, Awake looks up the shared container on the object carrying this tag.
    /// </summary>
    public string targetTag = string.Empty;
    /// <summary>
    /// If non-empty, the shared container is looked up by object name. This is checked after the
    /// tag, so it wins when both are set.
    /// </summary>
    public string objectName = string.Empty;
    public Collider2D targetCollider;
    /// <summary>
    /// When both lookup strings are empty, this keeps whatever was assigned in the inspector.
    /// </summary>
    public HealthContainer share;

    public event DelOnHealthChange
        OnHealthChange;

    public event DelOnDie
        OnDie;

    public event DelHealthEvent
        OnStartInvincible;

    public event DelHealthEvent
        OnFinishInvincible;

    public event DelHealthEventVoid
        OnUpdateInvincible;

    public event DelHealthEvent
        OnJustBeenDisabled;

    /// <summary>
    /// Handlers added here are discarded, so subscribers to this container's OnParry are not called
    /// from this class.
    /// </summary>
    public event DelOnHealthChange
        OnParry
    {
        add { }
        remove { }
    }

    /// <summary>
    /// Kept from AddLast so OnDisable can remove exactly this entry from the shared list.
    /// </summary>
    private LinkedListNode<IHealthContainer>
        node;

    //---------------------------------------------
    // First
    //---------------------------------------------
    void Awake() {
        GetSharedHealth();

        if (targetCollider == null) {
            // The fallback collider is what GetTargetPosition uses to aim at this object's bounds
            // center.
            targetCollider = GetComponent<Collider2D>();
        }
    }

    void GetSharedHealth() {
        if (targetTag != string.Empty) {
            share = GameObject.FindGameObjectWithTag(targetTag).GetComponent<HealthContainer>();
        }
        if (objectName != string.Empty) {
            share = GameObject.Find(objectName).GetComponent<HealthContainer>();
        }
    }

    //---------------------------------------------
    // Events
    //---------------------------------------------
    void OnEnable() {
        // Covers the case where share is still null when OnEnable runs, so the lookup is repeated
        // before subscribing.
        if (share == null) { GetSharedHealth(); }
        share.OnStartInvincible += StartInvincibleFeedback;
        share.OnFinishInvincible += FinishInvincibleFeedback;
        share.OnUpdateInvincible += UpdateInvincibleFeedback;
        this.node = HealthContainer.allHealthContainers.AddLast(this);
    }

    void OnDisable() {
        share.OnStartInvincible -= StartInvincibleFeedback;
        share.OnFinishInvincible -= FinishInvincibleFeedback;
        share.OnUpdateInvincible -= UpdateInvincibleFeedback;
        // Removing by node takes out this entry only, even if the list holds other entries.
        HealthContainer.allHealthContainers.Remove(this.node);
        // Raised after unregistering, so handlers no longer find this container in
        // allHealthContainers.
        if (OnJustBeenDisabled != null)
            OnJustBeenDisabled(this);
    }

    void StartInvincibleFeedback(IHealthContainer main) {
        // Passes on the container argument from the shared container's event, not this proxy.
        if (OnStartInvincible != null) OnStartInvincible(main);
    }

    void UpdateInvincibleFeedback() {
        if (OnUpdateInvincible != null) OnUpdateInvincible();
    }

    void FinishInvincibleFeedback(IHealthContainer main) {
        if (OnFinishInvincible != null) OnFinishInvincible(main);
    }

    //---------------------------------------------
    // Public
    //---------------------------------------------
    public bool Change(int amount, HealthEffectType type = HealthEffectType.Damage, HealthChanger origin = null) {
        // Listeners here fire before the shared container applies the change, whatever Change then
        // returns, and they receive the shared container rather than this proxy.
        if (OnHealthChange != null) { OnHealthChange(type, amount, share, origin); }
        return share.Change(amount, type, origin);
    }

    public void Die(HealthEffectType type) {
        // As with Change, the local OnDie fires before the shared container dies.
        if (OnDie != null) { OnDie(type, share); }
        share.Die(type);
    }

    public bool IsDead { get { return share.IsDead; } }
    public int GetCurrentHealth() { return share.GetCurrentHealth(); }
    public int GetMaxHealth() { return share.GetMaxHealth(); }
    public float GetHealthPercentage() { return share.GetHealthPercentage(); }
    public bool IsAlliedToPlayer() { return share.IsAlliedToPlayer(); }
    public string GetTag() { return share.GetTag(); }

    public virtual Vector2 GetTargetPosition() {
        // Targets the collider's bounds center when one exists, otherwise the transform's pivot.
        if (targetCollider != null) {
            return targetCollider.bounds.center;
        }
        return transform.position;
    }

    public void RefillPlayerAmmo() {
        
    }

    // because object doesn't automatically point towards them
    GameObject IHealthContainer.gameObject { get { return this.gameObject; } }
    // apparently this is different as well
    Transform IHealthContainer.transform { get { return this.transform; } }
    /// <summary>
    /// Explicit interface members expose Unity's Component properties through IHealthContainer.
    /// </summary>
    bool IHealthContainer.isActiveAndEnabled { get { return this.isActiveAndEnabled; } }
}
