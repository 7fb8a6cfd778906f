/*
 * Pushes a set of camera parameters onto the shared CameraMovement instance and removes it again,
 * and draws editor gizmos of the framed area. Subclasses call ChangeCamera when they take effect;
 * OnDisable always calls UnchangeCamera. Entry uses the onEntry settings and leaving uses onLeave,
 * while hasPriority and priorityValue go unchanged to both calls. Gizmos show the view between 4:3
 * and 16:9 widths at the configured orthogonal size, an orientation line and any restriction area.
 */
using System;
using UnityEngine;
using DG.Tweening;

public abstract class CameraChanger : MonoBehaviour {
    /// <summary>
    /// Width-to-height ratios passed to CameraGizmoHelper alongside the view height; with
    /// orthogonalSize 5 the height is 10.
    /// </summary>
    protected const float minWidthCameraProportion = 4f / 3f;
    protected const float maxWidthCameraProportion = 16f / 9f;
    [Serializable]
    public struct HowToChangeCamera {
        public bool doDryCut;
        public float timeWithoutBounds;
    }

    public bool hasPriority;
    public int priorityValue;
    public HowToChangeCamera onEntry;
    public HowToChangeCamera onLeave;
    public CameraParameters cameraParameters;
    public bool alwaysDrawGizmos;

    private bool _awakened;

    protected virtual void OnDrawGizmos() {
        if (alwaysDrawGizmos) {
            OnDrawGizmosSelected();
        }
    }

    protected virtual void OnDrawGizmosSelected() {
        if (cameraParameters == null) {
            return;
        }

        Gizmos.color = Color.gray;
        // Orthographic size is half the view height, so 5 gives a height of 10.
        float cameraHeight = cameraParameters.orthogonalSize * 2f;

        Transform cameraPositionToDraw = cameraParameters.positionAndOrientation != null ? cameraParameters.positionAndOrientation : transform;
        CameraGizmoHelper.DrawCameraGizmos(cameraPositionToDraw, cameraHeight, minWidthCameraProportion, maxWidthCameraProportion);
        Gizmos.color = Color.magenta;
        // A 10-unit line along local up, turned by the drawn transform's rotation, shows how the
        // view is rotated.
        Vector2 thingToRotate = Vector2.up * 10f;
        thingToRotate = cameraPositionToDraw.rotation * thingToRotate;
        Gizmos.DrawLine(cameraPositionToDraw.position, cameraPositionToDraw.position + (Vector3)thingToRotate);
        Gizmos.DrawSphere(cameraPositionToDraw.position, 0.5f);

        if(cameraParameters.cameraRestriction != null) {
            cameraParameters.cameraRestriction.DrawRestrictionGizmos(cameraPositionToDraw.position, cameraPositionToDraw.localRotation, cameraParameters.orthogonalSize, new Color(1, 0.8f, 0.2f, 1));
        }
    }

    public void DrawCameraGizmos() {
        Transform cameraPositionToDraw = cameraParameters.positionAndOrientation != null ? cameraParameters.positionAndOrientation : transform;
        float cameraHeight = cameraParameters.orthogonalSize * 2f;
        CameraGizmoHelper.DrawCameraGizmos(cameraPositionToDraw, cameraHeight, minWidthCameraProportion, maxWidthCameraProportion);
    }

    public virtual CameraParameters GetCameraParameters() {
        // Runs Awake while the _awakened flag is false, so an empty positionAndOrientation is
        // filled before the parameters are returned.
        if(!_awakened) {
            Awake();
        }
        return cameraParameters;
    }

    public virtual Transform GetCameraPositionAndOrientation() {
        if (cameraParameters.positionAndOrientation != null)
            return cameraParameters.positionAndOrientation;
        return transform;
    }

    protected void ChangeCamera(CameraParameters param) {
        // Does nothing when no CameraMovement instance exists.
        if (CameraMovement.instance) {
            CameraMovement.instance.AddNewParameter(param, hasPriority, priorityValue, onEntry.timeWithoutBounds, onEntry.doDryCut);
        }
    }

    protected void UnchangeCamera(CameraParameters param) {
        if (CameraMovement.instance) {
            CameraMovement.instance.RemoveParameter(param, hasPriority, priorityValue, onLeave.timeWithoutBounds, onLeave.doDryCut);
        }
    }

    protected virtual void Awake() {
        if (_awakened)
            return;
        // GetCameraPositionAndOrientation returns this transform when the field is null, so this
        // fills the field with that fallback.
        if (cameraParameters.positionAndOrientation == null) {
            cameraParameters.positionAndOrientation = GetCameraPositionAndOrientation();
        }
    }

    [ContextMenu("Get Parameters from Camera")]
    public void GetParametersFromCamera() {
        // Returns silently if no MainCamera-tagged object exists or it has no CameraMovement.
        GameObject cameraObj = GameObject.FindGameObjectWithTag("MainCamera");
        CameraMovement cam = null;
        if (cameraObj != null) {
            cam = cameraObj.GetComponent<CameraMovement>();
        }
        if (cam == null)
            return;
        CameraParameters newParam = cam.optionBase.Copy();
        cameraParameters = newParam;
    }

    [ContextMenu("What camera is going to see")]
    void AssignCameraToParameters() {
        Camera cam = Camera.main;
        Transform posAndOr = cameraParameters.positionAndOrientation != null ? cameraParameters.positionAndOrientation : transform;
        Vector3 prevPosition = cam.transform.position;
        float zMemory = prevPosition.z;
        // The Vector2 result becomes a Vector3 with z 0, so the saved z is restored next.
        prevPosition = cameraParameters.cameraRestriction.CorrectToRestriction(cam.transform.position, posAndOr.position, posAndOr.rotation, cam.aspect, cameraParameters.orthogonalSize);
        prevPosition.z = zMemory;
        cam.transform.position = prevPosition;
        cam.transform.rotation = cameraParameters.positionAndOrientation != null ? cameraParameters.positionAndOrientation.rotation : transform.rotation;
        cam.orthographicSize = cameraParameters.orthogonalSize;
    }

    /// <summary>
    /// Subclasses that override this must call base so the parameters are removed.
    /// </summary>
    public virtual void OnDisable() {
        UnchangeCamera(cameraParameters);
    }
}
