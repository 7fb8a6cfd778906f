/*
 * Runs a hold-to-shield defense. Each input call sets the Force property, and its setter decides
 * whether the shield is up (force above forceToShield). On each change of state the setter toggles
 * the body animation and looping sound and starts or stops the ammo-drain coroutine, and it pushes
 * the parry flag and animator values on every set. While shielding, DepleteMoney takes ammo every
 * frame and drops the shield when ammo runs out. Hits reported through the health container's
 * OnParry cost extra ammo, play feedback and can lock the player for a while.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(HealthContainer))]
public class ShieldController : MonoBehaviour {
    private HealthContainer health;
    /// <summary>
    /// Source of ammo. Reset fills it from a parent when the component is added in the editor.
    /// </summary>
    public PlayerController player;
    public bool locksPlayerOnParry = false;

    //---------------------------------------------
    // feedback
    //---------------------------------------------
    [Header("Feedback")]
    public Animator animator;
    private int forceFloatHash;
    private int readyBoolHash;
    private int successTriggerHash;
    
    [Space]
    public Animator animatorBody;
    private int boolShieldHash;
    private int triggerShieldedHash;

    //---------------------------------------------
    // sfx
    //---------------------------------------------
    [Space]
    public SoundEffect sfx_onShield;
    public SoundEffect sfx_onFailNoMana;
    public SoundEffectLoop sfx_onShielding;

    //---------------------------------------------
    // screentshake
    //---------------------------------------------
    [Space]
    public Vector2 screenShakeForce;
    public float screenShakeDuration;
    
    //---------------------------------------------
    // gameplay values
    //---------------------------------------------
    [Header("Gameplay values")]
    public float forceToShield = 0.5f;
    public float timeLockedAfterParry = 0.5f;
    /// <summary>
    /// Charged per frame as ammoCostPerSecond times deltaTime, for example about 0.0167 per frame
    /// at 60 fps for 1 per second.
    /// </summary>
    public float ammoCostPerSecond = 1f;
    /// <summary>
    /// Hit cost is offset plus damage times multiplier. For example, offset 1, multiplier 1 and a
    /// 3-point hit cost 4 ammo.
    /// </summary>
    public float ammoCostPerDefenseOffset = 1f;
    public float ammoCostPerDefenseDamageMultiplier = 1f;
    public string forceFloat = "Force";
    public string readyBool = "Ready";
    public string successTrigger = "Yes";
    public string boolShield = "Shield";
    public string triggerShielded = "Evade";

    /// <summary>
    /// Set only when locksPlayerOnParry is on, and cleared by WaitForParryLock.
    /// </summary>
    private bool locked = false;

    //---------------------------------------------
    // shield
    //---------------------------------------------
    private float Force {
        set {
            // While disabled and already at zero, the set is ignored entirely, with no feedback
            // and no animator writes.
            if(!enabled && _force == 0f) { return; }
            // A disabled component stores zero whatever value is passed, which turns the shield
            // off.
            _force = (enabled) ? value : 0f;
            bool wasShielding = _shielding;
            _shielding = IsForceSufficient(_force);
            if(_shielding) { 
                // Start feedback plays only on the change from off to on, not on every set while
                // held.
                if(!wasShielding) { FeedbackOnStartParry(); }
                if(shieldingCost == null) {
                    // The null check keeps at most one drain coroutine running.
                    shieldingCost = StartCoroutine(DepleteMoney());
                }
            }
            else {
                if(wasShielding) { FeedbackOnEndParry(); }
                if(shieldingCost != null) {
                    StopCoroutine(shieldingCost);
                    shieldingCost = null;
                }
            }

            // Applied on every set, even when the shield state did not change, so the animator
            // Force float tracks the raw input.
            SetEffectsAndFeedbacks();
        }
        get {
            return _force;
        }
    }
    private float _force;

    private void SetEffectsAndFeedbacks() {
        // Keeps the health container's parry flag and the animator in step with the shield state.
        health.SetParry(_shielding);
        animator.SetBool(readyBoolHash, _shielding);
        animator.SetFloat(forceFloatHash, _force);
    }
    
    public bool IsDefending {
        get {
            return _shielding;
        }
    }
    
    private bool _shielding;
    /// <summary>
    /// Handle of the running drain coroutine, or null when none runs. Both the setter and
    /// DepleteMoney rely on it being null when stopped.
    /// </summary>
    private Coroutine shieldingCost = null;

    void Reset() {
        if(player == null) {
            player = GetComponentInParent<PlayerController>();
        }
    }
    
    //---------------------------------------------
    // start
    //---------------------------------------------
    void Awake() {
        health = GetComponent<HealthContainer>();

        forceFloatHash = Animator.StringToHash(forceFloat);
        readyBoolHash = Animator.StringToHash(readyBool);
        successTriggerHash = Animator.StringToHash(successTrigger);
        triggerShieldedHash = Animator.StringToHash(triggerShielded);
        boolShieldHash = Animator.StringToHash(boolShield);
    }
    

    //---------------------------------------------
    // event registering
    //---------------------------------------------
    void OnEnable() {
        health.OnParry += OnParriedOK;
        // Starts each enable in the not-shielding state, stopping any leftover drain.
        Force = 0f;
    }

    
    void OnDisable() {
        health.OnParry -= OnParriedOK;
    }
    
    //---------------------------------------------
    // public methods
    //---------------------------------------------
    void UnsetForce() {
        Force = 0f;
    }

    float CalculateForce(Vector2 dir, float force) {
        // With no ammo the force is zero, so the shield cannot go up.
        if(force == 0f || !player.HasAmmo()) { return 0f; }
        return Mathf.Abs(Vector2.Dot(transform.up, dir)*force);
    }

    bool IsForceSufficient(float finalForce) {
        return finalForce > forceToShield;
    }

    public void SetDirectionalForce(Vector2 dir, float force) {
        Force = CalculateForce(dir, force);
    }

    public void SetFinalForce(float force) {
        if(player.HasAmmo()) {
            Force = force;
        }
        else {
            Force = 0f;
        }
    }

    public void SetParry(bool parrying) {
        if(parrying && player.HasAmmo()) {
            // One above the threshold guarantees the shield turns on.
            Force = forceToShield + 1f;
        }
        else {
            Force = 0f;
        }
    }

    public void HoldParry() {
        if(player.HasAmmo()) {
            // A fixed value of 1 shields only when forceToShield is below 1 (the default is 0.5).
            Force = 1f;
        }
        else {
            Force = 0f;
        }
    }

    public bool IsParryLocked() {
        return locked;
    }

    /// <summary>
    /// Drops the shield and returns false unconditionally.
    /// </summary>
    public bool ReleaseParry() {
        UnsetForce();
        return false;
    }

    // Withdraws money for every second the shield is on.
    // If no more money in player, turns the shield off.
    IEnumerator DepleteMoney() {
        while(player != null) {
            player.TakeAmmo(ammoCostPerSecond*Time.deltaTime);
            if(!player.HasAmmo()) {
                // Clears the fields directly instead of going through the Force setter, so this
                // coroutine does not try to stop itself. The handle is nulled first so a later
                // setter call starts a fresh drain.
                shieldingCost = null;
                _force = 0f;
                _shielding = false;
                // Plays the out-of-ammo feedback in place of the normal end feedback.
                FeedbackOnEndParryNoMana();
                SetEffectsAndFeedbacks();
                yield break;
            }
            // Waits for the end of the frame so the loop runs once per frame.
            yield return new WaitForEndOfFrame();
        }
    }

    // Called when shield is actually hit by something.
    // Hit as in invincibility hit, which against shield can also be 0 damage,
    // like explosives.
    void OnParriedOK(HealthEffectType type, float amount, IHealthContainer container, HealthChanger origin) {
        if(locksPlayerOnParry) { locked = true; }
        // The hit is charged only while Force is nonzero, but the success feedback plays either
        // way.
        if(Force > 0f) {
            player.TakeAmmo(ammoCostPerDefenseOffset + amount * ammoCostPerDefenseDamageMultiplier);
        }
        FeedbackOnParrySuccess();
        // Each hit starts its own timer, so the first one to finish clears the lock even if a
        // later hit happened.
        if(locksPlayerOnParry) { StartCoroutine(WaitForParryLock()); }
    }

    IEnumerator WaitForParryLock() {
        yield return new WaitForSeconds(timeLockedAfterParry);
        locked = false;
    }
    
    //---------------------------------------------
    // feedback
    //---------------------------------------------
    void FeedbackOnStartParry() {
        animatorBody.SetBool(boolShieldHash, true);
        sfx_onShielding.BeginSound(transform);
    }

    void FeedbackOnEndParry() {
        animatorBody.SetBool(boolShieldHash, false);
        // Ends the loop only if it is playing, since this path can run without the loop having
        // started.
        if(sfx_onShielding.IsPlaying) {
            sfx_onShielding.EndSound(transform);
        }
    }

    void FeedbackOnEndParryNoMana()
    {
        animatorBody.SetBool(boolShieldHash, false);
        sfx_onShielding.EndLoop(transform);
        sfx_onFailNoMana.PlaySound(transform);
    }

    void FeedbackOnParrySuccess() {
        // Screen shake is skipped when no CameraMovement instance exists.
        if(CameraMovement.instance) { CameraMovement.instance.ScreenShake(screenShakeForce, screenShakeDuration, DG.Tweening.Ease.OutCirc); }
        animatorBody.SetTrigger(triggerShieldedHash);
        if(successTriggerHash != 0) {
            animator.SetTrigger(successTriggerHash);
        }
        sfx_onShield.PlaySound(transform);
    }
}
