/*
 * Mirrors a Hopper's hop events onto animator parameters, sounds and a sprite flip, with handlers
 * subscribed only while enabled. Commanded and start events face the target and set their bools.
 * Fail and finish events clear both bools, and a failed hop also fires a trigger. Animator writes
 * go through guards that skip a missing animator and any parameter left with an empty name.
 */
using UnityEngine;

[RequireComponent(typeof(Hopper))]
public class HopperFeedback : MonoBehaviour {

    private Hopper control;

    public FlipTool toFlip;
    public bool flips = true;

    [Header("Sounds")]
    public SoundEffect sfx_onCommandedHop;
    public SoundEffect sfx_onStartHop;
    public SoundEffect sfx_onEndHop;
    public SoundEffect sfx_onFailHop;

    [Header("Animation")]
    public Animator anim;

    public string commandedHopBool;
    private int commandedHopBoolHash;

    public string hoppingBool;
    private int hoppingBoolHash;

    public string failedHopTrigger;
    private int failedHopTriggerHash;

    private int nothingHash;

    private void Awake() {
        control = GetComponent<Hopper>();
        commandedHopBoolHash = Animator.StringToHash(commandedHopBool);
        hoppingBoolHash = Animator.StringToHash(hoppingBool);
        failedHopTriggerHash = Animator.StringToHash(failedHopTrigger);
        // Hash of an empty name, used as a marker for parameters left blank in the inspector.
        nothingHash = Animator.StringToHash(string.Empty);
    }

    private void OnEnable() {
        control.OnCommandedHop += OnCommandedHop;
        control.OnFailHop += OnFailHop;
        control.OnStartHop += OnStartHop;
        control.OnFinishHop += OnFinishHop;
    }

    private void OnDisable() {
        control.OnCommandedHop -= OnCommandedHop;
        control.OnFailHop -= OnFailHop;
        control.OnStartHop -= OnStartHop;
        control.OnFinishHop -= OnFinishHop;
    }

    /// <summary>
    /// Sets only the bool and the facing; no sound is played for a commanded hop.
    /// </summary>
    private void OnCommandedHop(Vector3 targetPos) {
        FlipToPosition(targetPos);
        SetBool(commandedHopBoolHash, true);
    }
    private void OnStartHop(Vector3 targetPos) {
        FlipToPosition(targetPos);
        SetBool(hoppingBoolHash, true);
        sfx_onStartHop.PlaySound(transform);
    }

    /// <summary>
    /// Clears both bools, so the animator leaves commanded or hopping states before the fail
    /// trigger fires.
    /// </summary>
    private void OnFailHop() {
        SetBool(commandedHopBoolHash, false);
        SetBool(hoppingBoolHash, false);
        SetTrigger(failedHopTriggerHash);
        sfx_onFailHop.PlaySound(transform);
    }

    private void OnFinishHop() {
        SetBool(commandedHopBoolHash, false);
        SetBool(hoppingBoolHash, false);
        sfx_onEndHop.PlaySound(transform);
    }

    private void SetBool(int hash, bool value) {
        if (anim != null && hash != nothingHash) {
            anim.SetBool(hash, value);
        }
    }

    private void SetTrigger(int hash) {
        if (anim != null && hash != nothingHash) {
            anim.SetTrigger(hash);
        }
    }

    /// <summary>
    /// Direction from the Hopper's Center to the hop target, handed to the FlipTool along with this
    /// transform. Nothing happens when flips is off.
    /// </summary>
    private void FlipToPosition(Vector3 positionToHop) {
        if (!flips) { return; }

        Vector3 forwardVector = positionToHop - control.Center;
        toFlip.CheckFlipAim(transform, forwardVector);
    }

}
