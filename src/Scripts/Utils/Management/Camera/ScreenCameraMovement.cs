using UnityEngine;
using System;
using DG.Tweening;

[Serializable]
public class CameraParameters {
    //orientation and position
    public Transform positionAndOrientation;
    public Transform notPlayerFollowee;
    [Range(0.0f, 1.0f)]
    public float followeeToChangerRatio;
    public CameraRestriction cameraRestriction;

    Collider2D trigger;
    [Range(0.0f, 1.0f)]
    public float innerColliderRadius = 0.5f;
    public float zoomVelocity = 3f;
    public float rotationVelocity = 5f;
    public float positionLerpTime = 0.25f;
    [Range(6.25f, 25f)]
    public float orthogonalSize = 8.25f;
    public bool doesItZoom = true;

    /// <summary>
    /// Establishes trigger of Camera Parameters.
    /// </summary>
    /// <param name="col">Collider that will be stored as trigger.</param>
    public void SetTrigger(Collider2D col) {
        trigger = col;
    }

    /// <summary>
    /// Gets unclamped lerp value based on distance from trigger.
    /// </summary>
    /// <param name="pos">Position that maybe are close to trigger.</param>
    /// <returns>Value representing how far the position is from the trigger.</returns>
    public float GetDistanceLerp(Vector2 pos) {
        if (trigger == null)
            return 0f;
        // Mathf.InverseLerp returns 0 when both bounds are equal, so ratio 1 is handled here as
        // full strength.
        if(innerColliderRadius == 1f)
            return 1f;
        float distance = (pos - GetColliderCenter(trigger)).magnitude;
        float innerRadius = GetColliderRadius(trigger) * innerColliderRadius;
        // 0 at the outer radius or beyond, 1 at the inner radius or closer. Example: radius 4 with
        // innerColliderRadius 0.5 gives inner 2, and distance 3 yields 0.5.
        return Mathf.Clamp01(Mathf.InverseLerp(GetColliderRadius(trigger), innerRadius, distance));
    }

    /// <summary>
    /// Calculates the position correction that should be applied to camera position to be inside restriction.
    /// </summary>
    public Vector2 GetCorrection(Vector3 pos, float aspectRatio) {
        return cameraRestriction == null || positionAndOrientation == null ?
            Vector2.zero : cameraRestriction.CorrectToRestriction(pos, positionAndOrientation.position, positionAndOrientation.rotation, aspectRatio, orthogonalSize);
    }

    public Vector2 GetColliderCenter(Collider2D col) {
        return col.bounds.center;
    }

    public float GetColliderRadius(Collider2D col) {
        CircleCollider2D circle = col as CircleCollider2D;
        if(circle != null) {
            // This is the local radius, not scaled by the transform, unlike the world bounds used
            // below. Other shapes use half the world bounds diagonal: 6 by 8 gives 5.
            return circle.radius;
        }
        //On BoxCollider2D, the radius will be half of the diagonal
        return (col.bounds.max - col.bounds.min).magnitude * 0.5f;
    }

    public CameraParameters Copy() {
        // Transforms and trigger are shared. Only cameraRestriction is duplicated, and it must not
        // be null.
        return new CameraParameters {
            positionAndOrientation = positionAndOrientation,
            notPlayerFollowee = notPlayerFollowee,
            innerColliderRadius = innerColliderRadius,
            followeeToChangerRatio = followeeToChangerRatio,
            cameraRestriction = cameraRestriction.Copy(),
            orthogonalSize = orthogonalSize,
            doesItZoom = doesItZoom,
            zoomVelocity = zoomVelocity,
            rotationVelocity = rotationVelocity,
            positionLerpTime = positionLerpTime,
            trigger = trigger
        };
    }
}
