using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Utility component to do a camera zoom that is bound by an outside camera parameter.
/// </summary>
[RequireComponent(typeof(CameraMovement))]
[RequireComponent(typeof(Camera))]
public class CameraDramaticZoom : MonoBehaviour, ICameraOverrider {
    /// <summary>
    /// Subtract zoomamount to current parameter size, Multiply zoomamount by current size or becomes the zoomamount specified
    /// </summary>
    public enum ZoomAmountBehaviour {
        Subtract,
        Multiply,
        IsEqual
    }

    /// <summary>
    /// How the camera zoom will behave in relationship to the current camera parameter orthogonal size.
    /// </summary>
    [Serializable]
    public class ZoomParameters {
        /// <summary>
        /// Transform that will be zoomed, if null will zoom to gameobject account.
        /// </summary>
        public Transform target;
        /// <summary>
        /// Should the zoom amount specified be subtracted from original orthogonal size, multiplied by original orthogonal size or be the orthogonal size 
        /// goal (so by using IsEqual ort. size will go to zoomAmount size)?
        /// </summary>
        public ZoomAmountBehaviour howToZoom = ZoomAmountBehaviour.Multiply;
        /// <summary>
        /// Depending of <see cref="howToZoom"/>, will zoom to size that is originalOrthogonalSize - zoomAmount, originalOrthogonalSize * zoomAmount or
        /// zoomAmount.
        /// </summary>
        public float zoomAmount = 0.8f;
        /// <summary>
        /// Time that this zoom will take to complete.
        /// </summary>
        public float time = 10f;

        /// <summary>
        /// Make the size that the camera will be after the full zoom.
        /// </summary>
        /// <param name="originalSize">Original orthogonal size of the camera.</param>
        /// <returns>The size targed given the size of the orthogonal size of the camera before using this component.</returns>
        public float MakeTargetSize(float originalSize) {
            switch (howToZoom) {
                case ZoomAmountBehaviour.Subtract:
                    return originalSize - zoomAmount;
                case ZoomAmountBehaviour.Multiply:
                    return originalSize * zoomAmount;
                case ZoomAmountBehaviour.IsEqual:
                    return zoomAmount;
            }

            return originalSize;
        }
    }
    public Ease zoomEase = Ease.OutQuart;

    public ZoomParameters defaultZoomParameters;

    private Vector3 initialPosition;
    private float initialSize;
    private Tween zoomTween;
    private CameraMovement cameraMovement;
    private Camera myCamera;

    private void Awake() {
        cameraMovement = GetComponent<CameraMovement>();
        myCamera = GetComponent<Camera>();
        enabled = false;
    }

    private void OnEnable() {
        if (cameraMovement != null) {
            cameraMovement.enabled = false;
        }
        GetInitialZoomParameters();
        DramaticZoom();
    }

    private void OnDisable() {
        if (zoomTween != null && zoomTween.IsPlaying()) {
            zoomTween.Kill();
        }
        if (cameraMovement != null) {
            cameraMovement.enabled = true;
        }
    }

    private void LateUpdate() {
        if (cameraMovement != null) {
            cameraMovement.LerpParallaxCamera();
        }
    }

    public void DramaticZoom() {
        float targetSize = Mathf.Min(defaultZoomParameters.MakeTargetSize(initialSize), initialSize);
        Transform target = defaultZoomParameters.target == null ? transform : defaultZoomParameters.target;

        Rect currentRect = GetCameraRect(transform.position, initialSize);
        Rect targetRect = GetCameraRect(target.position, targetSize);

        CorrectInnerToBeInside(currentRect, ref targetRect);

        Vector3 targetPosition = myCamera.transform.position;
        targetPosition.x = targetRect.center.x;
        targetPosition.y = targetRect.center.y;

        Sequence zoom = DOTween.Sequence();
        zoom.Insert(0, transform.DOMove(targetPosition, defaultZoomParameters.time).SetEase(zoomEase));
        zoom.Insert(0, myCamera.DOOrthoSize(targetSize, defaultZoomParameters.time).SetEase(zoomEase));
        zoomTween = zoom;
    }

    private void GetInitialZoomParameters() {
        initialPosition = transform.position;
        initialSize = myCamera.orthographicSize;
    }

    private void CorrectInnerToBeInside(Rect outer, ref Rect inner) {
        Vector2 distanceFromMax = inner.max - outer.max;
        Vector2 distanceFromMin = (inner.min - outer.min);

        Vector2 toIncrement = Vector2.zero;
        if (distanceFromMax.x > 0f) {
            toIncrement.x -= distanceFromMax.x;
        } else if (distanceFromMin.x < 0f) {
            toIncrement.x -= distanceFromMin.x;
        }

        if (distanceFromMax.y > 0f) {
            toIncrement.y -= distanceFromMax.y;
        } else if (distanceFromMin.y < 0f) {
            toIncrement.y -= distanceFromMin.y;
        }

        inner.position += toIncrement;
    }

    private Rect GetCameraRect(Vector3 position, float orthogonalSize) {
        float height = orthogonalSize * 2f;
        Vector2 size = new Vector2(myCamera.aspect * height, height);
        return new Rect(Vector2.zero, size) {
            center = position
        };
    }

    /// <summary>
    /// Sets for the effect to happen.
    /// </summary>
    /// <param name="param">What change is going to happen? Keep default if you want to make it zoom to gameobject account with initial zoom amound 
    /// specified in inspector.</param>
    /// <param name="target">What should be the transform that the camera will aim? Should leave null to make it zoom on gameobject account.</param>
    public void SetParameters(ZoomParameters param, Transform target = null) {
        if (param != null) {
            defaultZoomParameters = param;
        }
        defaultZoomParameters.target = target;
    }

    public void Activate() {
        enabled = true;
    }

    bool ICameraOverrider.enabled {
        get { return enabled; }
        set { enabled = value; }
    }
}
