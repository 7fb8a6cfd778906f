/*
 * Moves an object by a scaled part of each camera move to give a parallax look. On enable it first
 * shifts the object so its layout matches where the camera actually is, relative to the camera
 * spot it was designed around.
 */
using UnityEngine;

public class FakeParallax : MonoBehaviour
{
    private CameraMovement cameraMove;

    [Header("Relative to the camera how")]
    public Vector3	initialCameraPositionRelative;

    public float	cameraSize;
    public float	cameraRotation;

    public Vector3	movementMultiplier = Vector3.one;

    private void OnDrawGizmosSelected()
    {
        if (!this.enabled) return;

        var color = Color.blue;
        color.a = 0.25f;
        Gizmos.color = color;

        CameraGizmoHelper.DrawCameraGizmos(GetInitialCameraPosition(), Quaternion.Euler(0f, 0f, cameraRotation), cameraSize * 2f, 4f / 3f, 16f / 9f);
    }

    private void Awake()
    {
        // Cached here because OnEnable and OnDisable both use it.
        cameraMove = CameraMovement.instance;
    }

    private void Start()
    {
    }

    private Vector3 GetInitialCameraPosition()
    {
        return transform.position + initialCameraPositionRelative;
    }

    private void OnEnable()
    {
        // Example: multiplier (1,1,0), object at (10,0,0), zero relative offset and camera at
        // (4,0,-10). diff is (6,0,10), and the object moves to (4,0,0).
        Vector3 diff = GetInitialCameraPosition() - cameraMove.transform.position;
        transform.position = transform.position - new Vector3(diff.x * movementMultiplier.x, diff.y * movementMultiplier.y, diff.z * movementMultiplier.z);

        cameraMove.OnCameraMove += OnCameraMove;
    }
    private void OnDisable()
    {
        cameraMove.OnCameraMove -= OnCameraMove;
    }

    private void OnCameraMove(Vector3 movement)
    {
        // Scaling is per component: multiplier (0.5,0.5,0) turns a camera move of (2,2,0) into
        // (1,1,0).
        transform.position += new Vector3(movement.x * movementMultiplier.x, movement.y * movementMultiplier.y, movement.z * movementMultiplier.z);
    }
}
