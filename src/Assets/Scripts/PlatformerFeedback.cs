/*
 * Reflects a Platformer's grounded and moving state in animator bools and plays a sound when
 * either value changes. OnStateUpdated runs on the platformer's state event while enabled, and
 * once directly in OnEnable. It detects transitions by comparing against the values stored on the
 * previous call. Subclasses extend parameter setup and state handling through the two virtual
 * methods.
 */
using UnityEngine;

public class PlatformerFeedback : MonoBehaviour {

    public Platformer platformer;

    public Animator animator;

    public bool invertMovingBool;
    protected int animParamGrounded;
    public string animatorBoolGrounded = "Grounded";

    protected int animParamMoving;
    public string animatorBoolMoving = "Moving";

    private int animParamNothing;

    public SoundEffect sfx_grounded;
    public SoundEffect sfx_notGrounded;
    public SoundEffect sfx_moving;
    public SoundEffect sfx_notMoving;

    private bool wasGrounded;
    private bool wasMoving;

    /// <summary>
    /// Fills references in the editor. Awake repeats the same lookups for anything still unassigned
    /// at runtime.
    /// </summary>
    private void Reset() {
        if (platformer == null) { platformer = GetComponentInParent<Platformer>(); }
        if (animator == null) { animator = GetComponentInChildren<Animator>(); }
    }

    #region Unity API
    public void Awake() {
        if (platformer == null) { platformer = GetComponentInParent<Platformer>(); }
        if (animator == null) { animator = GetComponentInChildren<Animator>(); }
        // Runs after the references are filled, because subclasses read platformer inside
        // MakeParams.
        MakeParams();
    }

    public void OnEnable() {
        platformer.OnStateUpdated += OnStateUpdated;
        // Syncs the animator right away. wasGrounded and wasMoving start false, so the first call
        // while grounded plays sfx_grounded.
        OnStateUpdated();

    }

    public void OnDisable() {
        platformer.OnStateUpdated -= OnStateUpdated;
    }
    #endregion

    protected virtual void MakeParams() {
        animParamGrounded = Animator.StringToHash(animatorBoolGrounded);
        animParamMoving = Animator.StringToHash(animatorBoolMoving);
        // Hash of an empty name, used to skip parameters left blank.
        animParamNothing = Animator.StringToHash(string.Empty);
    }

    protected virtual void OnStateUpdated() {

        bool isMoving = platformer.IsMoving();
        bool isGrounded = platformer.IsGrounded();

        //Animator
        if (animator != null) {
            if (animParamGrounded !=  animParamNothing) {
                animator.SetBool(animParamGrounded, isGrounded);
            }

            if (animParamMoving != animParamNothing) {
                // invertMovingBool lets an animator use the bool as "not moving".
                animator.SetBool(animParamMoving, invertMovingBool ? !isMoving: isMoving);
            }
        }

        //SFX
        if (isGrounded != wasGrounded) {
            if (isGrounded) {
                sfx_grounded.PlaySound(platformer.transform);
            } else {
                sfx_notGrounded.PlaySound(platformer.transform);
            }
        }
        if (isMoving != wasMoving) {
            if (isMoving) {
                sfx_moving.PlaySound(platformer.transform);
            } else {
                sfx_notMoving.PlaySound(platformer.transform);
            }
        }

        // Stored last, so the next call compares against this call's values.
        wasGrounded = isGrounded;
        wasMoving = isMoving;
    }
}
