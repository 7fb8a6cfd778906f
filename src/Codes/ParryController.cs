/*
 * Runs a timed parry. A release starts PreParry, which locks the controller, waits, then opens a
 * parry window by setting the health parry flag and subscribing to OnParry. If OnParry fires in
 * the window, success feedback plays, every coroutine on this component is stopped, the window
 * closes and the lock lifts after timeAfterParry. Otherwise the window closes after
 * timeDuringParry, failure feedback plays and the lock lifts after timeAfterError. Animator
 * parameters are driven by hashes computed in Awake from the string fields.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(HealthContainer))]
public class ParryController : MonoBehaviour {
    private HealthContainer health;
    /// <summary>
    /// Delay before the window opens, used by both the directional release and the button release.
    /// </summary>
    public float timeToParry = 0f;

    //---------------------------------------------
    // feedback
    //---------------------------------------------
    [Header("Feedback")]
    public Animator animator;
    private int forceFloatHash;
    private int readyBoolHash;
    private int parryTriggerHash;
    private int successTriggerHash;
    private int failureTriggerHash;
    private int returnToNormalTriggerHash;
    
    //---------------------------------------------
    // gameplay values
    //---------------------------------------------
    [Header("Gameplay values")]
    public float forceToParry = 0.5f;
    /// <summary>
    /// Extra delay added only for the button release.
    /// </summary>
    public float timeToButtonParry = 0.5f;
    public float timeDuringParry = 0.5f;
    public float timeAfterParry = 0.5f;
    public float timeAfterError = 1f;
    /// <summary>
    /// These names are hashed once in Awake, so editing them at runtime has no effect.
    /// </summary>
    public string forceFloat = "Force";
    public string readyBool = "Ready";
    public string parryTrigger = "Parry";
    public string successTrigger = "Yes";
    public string failureTrigger = "No";
    public string returnToNormalTrigger = "Return";

    /// <summary>
    /// True from the start of PreParry until FeedbackCancel runs. ReleaseParry does not check it,
    /// so callers use IsParryLocked.
    /// </summary>
    private bool locked = false;
    
    //---------------------------------------------
    // start
    //---------------------------------------------
    void Awake() {
        health = GetComponent<HealthContainer>();

        forceFloatHash = Animator.StringToHash(forceFloat);
        readyBoolHash = Animator.StringToHash(readyBool);
        parryTriggerHash = Animator.StringToHash(parryTrigger);
        successTriggerHash = Animator.StringToHash(successTrigger);
        failureTriggerHash = Animator.StringToHash(failureTrigger);
        returnToNormalTriggerHash = Animator.StringToHash(returnToNormalTrigger);
    }

    //---------------------------------------------
    // public
    //---------------------------------------------
    // calculates the final force based on what you are shooting by 
    // using a vector and a raw force value
    public float CalculateForce(Vector2 dir, float force) {
        // A zero raw force returns zero before any direction math is done.
        if(force == 0f) { return 0f; }
        // Only the part of the push along this object's up axis counts, and the sign is dropped.
        // For example, dir equal to up with force 0.8 gives 0.8, while a perpendicular dir gives
        // 0. An unnormalized dir scales the result.
        return Mathf.Abs(Vector2.Dot(transform.up, dir)*force);
    }

    // self explanatory
    public bool IsForceSufficient(float finalForce) {
        // The comparison is strict, so a force exactly equal to forceToParry is not enough.
        return finalForce > forceToParry;
    }

    public bool IsParryLocked() {
        return locked;
    }

    /// <summary>
    /// Previews the charge on the animator only. It does not start a parry.
    /// </summary>
    public void SetDirectionalForce(Vector2 dir, float force) {
        float finalForce = CalculateForce(dir, force);
        animator.SetBool(readyBoolHash, IsForceSufficient(finalForce));
        animator.SetFloat(forceFloatHash, finalForce);
    }

    public void SetFinalForce(float force) {
        animator.SetBool(readyBoolHash, IsForceSufficient(force));
        animator.SetFloat(forceFloatHash, force);
    }

    public void UnsetForce() {
        animator.SetBool(readyBoolHash, false);
        animator.SetFloat(forceFloatHash, 0f);
    }

    /// <summary>
    /// Returns whether a parry was started. A weak release only zeroes the Force float and leaves
    /// the Ready bool as it was.
    /// </summary>
    public bool ReleaseParry(Vector2 dir, float force) {
        float finalForce = CalculateForce(dir, force);

        if(IsForceSufficient(finalForce)) {
            StartCoroutine(PreParry(false));
            return true;
        }
        else {
            animator.SetFloat(forceFloatHash, 0f);
            return false;
        }
    }

    /// <summary>
    /// The button path has no force check and returns true unconditionally, but it waits the extra
    /// timeToButtonParry.
    /// </summary>
    public bool ReleaseParry() {
        StartCoroutine(PreParry(true));
        return true;
    }

    //---------------------------------------------
    // logic
    //---------------------------------------------
    IEnumerator PreParry(bool fromButton) {
        locked = true;
        yield return new WaitForSeconds(timeToParry);
        if(fromButton) {
            yield return new WaitForSeconds(timeToButtonParry);
        }
        AssignParry();
        FeedbackOnParry();
        // The window timer runs as a separate coroutine so that StopAllCoroutines in
        // CallbackParriedOK can cancel it.
        StartCoroutine(WaitForParryError());
    }

    void AssignParry() {
        health.SetParry(true);
        // Paired with the unsubscribe in DeassignParry, so each window holds one subscription.
        health.OnParry += CallbackParriedOK;
    }

    void DeassignParry() {
        health.SetParry(false);
        health.OnParry -= CallbackParriedOK;
    }

    IEnumerator WaitForParryError() {
        yield return new WaitForSeconds(timeDuringParry);
        DeassignParry();
        StartCoroutine(ParryError());
    }

    IEnumerator ParryError() {
        FeedbackOnMiss();
        yield return new WaitForSeconds(timeAfterError);
        FeedbackCancel();
        locked = false;
    }

    /// <summary>
    /// Runs only while the window is open, because the handler is attached during that time.
    /// </summary>
    void CallbackParriedOK(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin) {
        FeedbackOnParrySuccess();
        // Cancels the pending miss timer, and any other coroutine on this component. The success
        // timer is started afterwards so it is not cancelled.
        StopAllCoroutines();
        DeassignParry();
        StartCoroutine(WaitAfterParrySuccess());
    }

    IEnumerator WaitAfterParrySuccess() {
        yield return new WaitForSeconds(timeAfterParry);
        FeedbackCancel();
        locked = false;
    }
    
    //---------------------------------------------
    // feedback
    //---------------------------------------------
    void FeedbackOnParry() {
        animator.SetTrigger(parryTriggerHash);
    }

    void FeedbackOnMiss() {
        animator.SetTrigger(failureTriggerHash);
    }

    void FeedbackOnParrySuccess() {
        animator.SetTrigger(successTriggerHash);
    }

    void FeedbackCancel() {
        animator.SetTrigger(returnToNormalTriggerHash);
        // Resets the Force float along with the return trigger, leaving the animator neutral for
        // the next charge.
        animator.SetFloat(forceFloatHash, 0f);
    }
}
