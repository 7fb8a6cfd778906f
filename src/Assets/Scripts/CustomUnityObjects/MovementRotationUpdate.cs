using UnityEngine;

public class MovementRotationUpdate : MovementRotation {
    [Header("On update (override tweens)")]
    public bool disableUpdate;

    public float currentRatioMovement;
    void Update()
    {
        if (disableUpdate)
            return;

        Vector3 endPos = GetDestinationPosition();
        Vector3 endRot = GetDestinationRotation().eulerAngles;
        // Re-expresses the end rotation as the shortest signed turn from the original, so original
        // x 350 and target 10 give endRot.x 370 (a 20-degree turn) instead of a 340-degree reverse
        // sweep.
        endRot = originalRotation + new Vector3(
            Mathf.DeltaAngle(originalRotation.x, endRot.x),
            Mathf.DeltaAngle(originalRotation.y, endRot.y),
            Mathf.DeltaAngle(originalRotation.z, endRot.z));

        Vector3 currentPos = Vector3.LerpUnclamped(originalPosition, endPos, currentRatioMovement);
        Vector3 currentRot = Vector3.LerpUnclamped(originalRotation, endRot, currentRatioMovement);

        if (!disablePosition)
            SetPosition(toMove, currentPos);
        if (!disableRotation)
            SetRotation(toMove, localRotation, currentRot);

        if (toDoTheSameMovement != null)
        {
            foreach (Transform toSameMov in toDoTheSameMovement)
            {
                if (toSameMov == null)
                    continue;

                if (!disablePosition)
                    SetPosition(toSameMov, currentPos);
                if (!disableRotation)
                    SetRotation(toSameMov, localRotation, currentRot);
            }
        }
    }

    public void SetCurrentRatioMovement(float ratio) {
        currentRatioMovement = ratio;
    }

    public void SetUpdateDisabled(bool disabled) {
        disableUpdate = disabled;
    }
}
