using UnityEngine;

/// <summary>
/// Free movement of the camera (CameraMovement.StartFreeMovement/StopFreeMovement enable and disable it).
/// While enabled, the CameraMovement lets go of the camera and the player's stick moves it around;
/// when disabled again, the CameraMovement follows as before.
/// </summary>
[RequireComponent(typeof(CameraMovement))]
[RequireComponent(typeof(Camera))]
public class FreeCamera : MonoBehaviour {
    /// <summary>
    /// Units per second the camera moves with the stick fully pushed.
    /// </summary>
    public float movementVelocity = 15f;

    private CameraMovement cameraMovement;
    private Rewired.Player _player;

    private void Awake() {
        cameraMovement = GetComponent<CameraMovement>();
        enabled = false;
    }

    private void OnEnable() {
        if (cameraMovement != null) {
            cameraMovement.enabled = false;
        }
    }

    private void OnDisable() {
        if (cameraMovement != null) {
            cameraMovement.enabled = true;
        }
    }

    private void Update() {
        if (_player == null) {
            _player = Rewired.ReInput.players.GetPlayer(0);
        }

        Vector3 input = new Vector3(_player.GetAxis(RewiredConsts.Action.UIHorizontal), _player.GetAxis(RewiredConsts.Action.UIVertical), 0f);
        transform.position += transform.rotation * input * movementVelocity * Time.unscaledDeltaTime;
    }

    private void LateUpdate() {
        if (cameraMovement != null) {
            cameraMovement.LerpParallaxCamera();
        }
    }
}
