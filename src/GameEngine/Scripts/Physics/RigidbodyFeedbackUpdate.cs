/*
 * Every physics step, copies the body's velocity x, y and magnitude into animator float
 * parameters, skipping any parameter whose name is left empty.
 */
using UnityEngine;

public class RigidbodyFeedbackUpdate : RigidbodyFeedback {
    public string velocityXFloat = "VelocityX";
    public string velocityYFloat = "VelocityY";
    public string velocityMagnitudeFloat = "Velocity";
    int velocityXFloatHash;
    int velocityYFloatHash;
    int velocityMagnitudeHash;

    int empty;

    /// <summary>
    /// base.Awake runs first so that rb and hashNull are set before the hashes below are compared
    /// to hashNull.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        velocityXFloatHash = Animator.StringToHash( velocityXFloat );
        velocityYFloatHash = Animator.StringToHash( velocityYFloat );
        velocityMagnitudeHash = Animator.StringToHash( velocityMagnitudeFloat );
    }

    /// <summary>
    /// Runs in FixedUpdate so the animator values follow each physics step.
    /// </summary>
    void FixedUpdate() {
        SetVelocityFeedback();
    }

    void SetVelocityFeedback() {
        if( velocityXFloatHash != hashNull ) {
            anim.SetFloat( velocityXFloatHash, rb.velocity.x );
        }

        if( velocityYFloatHash != hashNull ) {
            anim.SetFloat( velocityYFloatHash, rb.velocity.y );
        }

        if( velocityMagnitudeHash != hashNull ) {
            anim.SetFloat( velocityMagnitudeHash, rb.velocity.magnitude );
        }
    }
}
