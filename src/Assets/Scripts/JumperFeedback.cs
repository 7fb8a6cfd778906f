/*
 * Draws aiming feedback for a Jumper: a marker at the aimed jump point, a line along the aim ray,
 * a marker on the locked jump target, and a line to the raycast target. Awake subscribes to the
 * jump target events and hides everything. LateUpdate then shows or hides the aim pieces depending
 * on IsAiming, refreshing their positions when the update flags allow. The public Update methods
 * let other code refresh positions itself when those flags are off. Every visual is optional and
 * skipped when unassigned.
 */
using UnityEngine;

[RequireComponent(typeof(Jumper))]
public class JumperFeedback : MonoBehaviour {

    private Jumper _control;

    public Transform jumpPlaceFeedback;
    public FakeLineRenderer selectedRaycastTargetRay;
    public FakeLineRenderer aimRayFeedback;
    public Transform originOfLineFeedback;
    public Transform originOfLockLineFeedback;
    public Transform aimPositionFeedback;

    public bool updateAimInUpdate = true;
    public bool updateLockInUpdate = true;

    public float jumpAimImageMaxDistance = 0.5f;

    private void Awake() {
        _control = GetComponent<Jumper>();
        // Subscribed in Awake rather than OnEnable, so the target marker follows these events even
        // while this component is disabled.
        _control.OnChangeJumpTarget += OnSetJumpTarget;
        _control.OnUnsetJumpTarget += OnUnsetJumpTarget;
        DisableAimFeedback();
        DisableRaycastTargetFeedback();
        if (jumpPlaceFeedback != null) { jumpPlaceFeedback.gameObject.SetActive(false); }
    }

    private void OnUnsetJumpTarget() {
        if (jumpPlaceFeedback != null) { jumpPlaceFeedback.gameObject.SetActive(false); }
    }

    /// <summary>
    /// Only toggles the marker. Its position and rotation are set in UpdateLockFeedback.
    /// </summary>
    private void OnSetJumpTarget(Transform position) {
        if (jumpPlaceFeedback != null) { jumpPlaceFeedback.gameObject.SetActive(true); }
    }

    private void LateUpdate() {
        // Positions are updated before the pieces are enabled, so they do not show at stale
        // positions.
        if (_control.IsAiming()) {
             if (updateLockInUpdate) { UpdateLockFeedback(); }
             if (updateAimInUpdate) { UpdateAimFeedback(); }
            EnableAimFeedback();
        } else {
            DisableAimFeedback();
            DisableRaycastTargetFeedback();
        }
    }

    private void DisableAimFeedback() {
        if (aimPositionFeedback != null) { aimPositionFeedback.gameObject.SetActive(false); }
        if (aimRayFeedback != null) { aimRayFeedback.gameObject.SetActive(false); }
    }

    private void EnableAimFeedback() {
        if (aimPositionFeedback != null) { aimPositionFeedback.gameObject.SetActive(true); }
        if (aimRayFeedback != null) { aimRayFeedback.gameObject.SetActive(true); }
    }

    public void UpdateAllFeedback() {
        UpdateAimFeedback();
        UpdateLockFeedback();
    }
    
    public void UpdateAimFeedback() {

        Vector3 origin = _control.RaycastOriginPosition;

        //Jump Aim Feedback
        if (aimPositionFeedback != null) {
            // The marker sits along the aim direction at AimForce times jumpAimImageMaxDistance
            // from the origin. A direction of (1,0) with force 1 and distance 0.5 gives 0.5 units
            // to the right.
            aimPositionFeedback.position = (Vector2)origin + _control.AimDirection * _control.AimForce * jumpAimImageMaxDistance;
        }

        //Aim Raycast Line
        if (aimRayFeedback != null) {
            Vector3 newSource = originOfLineFeedback != null ? originOfLineFeedback.position : origin;
            // Vector2.zero is read as no block hit. In that case the line runs to the jumper's
            // maximum distance along the aim direction, measured from the raycast origin.
            if (_control.ValidRaycastBlock != Vector2.zero) {
                aimRayFeedback.SetPosition(newSource, _control.ValidRaycastBlock);
            } else {
                aimRayFeedback.SetPosition(newSource, origin + (Vector3)(_control.AimDirection * _control.GetMaximumDistance()));
            }
        }
    }

    public void UpdateLockFeedback() {

        //Lock Jump Target
        if (_control.IsJumpTargeted() && jumpPlaceFeedback != null) {
            Transform jump = _control.JumpTarget;
            jumpPlaceFeedback.transform.position = jump.position;
            jumpPlaceFeedback.transform.rotation = jump.rotation;
        }

        //Lock raycast Target
        if (CheckIfRaycastTargetFeedbackShouldBeEnabled()) {
            UpdateRaycastTargetFeedback();
        }
    }

    /// <summary>
    /// Returns false and hides the line when the jumper has no raycast target. Otherwise it shows
    /// the line and returns true.
    /// </summary>
    private bool CheckIfRaycastTargetFeedbackShouldBeEnabled() {
        if (_control.RaycastTarget == null) {
            DisableRaycastTargetFeedback();
            return false;
        }
        EnableRaycastTargetFeedback();
        return true;
    }

    private void DisableRaycastTargetFeedback() {
        if (selectedRaycastTargetRay != null) {
            // Checking activeSelf first avoids repeating SetActive calls every frame.
            if (selectedRaycastTargetRay.gameObject.activeSelf) {
                selectedRaycastTargetRay.gameObject.SetActive(false);
            }
        }
    }

    private void EnableRaycastTargetFeedback() {
        if (selectedRaycastTargetRay != null) {
            if (!selectedRaycastTargetRay.gameObject.activeSelf) {
                selectedRaycastTargetRay.gameObject.SetActive(true);
            }
        }
    }

    private void UpdateRaycastTargetFeedback() {
        Transform targeted = _control.RaycastTarget;
        if (selectedRaycastTargetRay != null) {
            Vector3 newSource = originOfLockLineFeedback != null ? originOfLockLineFeedback.position : _control.RaycastOriginPosition;
            // While the lock marker is shown, the line ends at the marker, so both point at the
            // same spot.
            Vector3 targetPos = jumpPlaceFeedback != null && jumpPlaceFeedback.gameObject.activeSelf ? jumpPlaceFeedback.position : targeted.position;
            selectedRaycastTargetRay.SetPosition(newSource, targetPos);
        }
    }
}
