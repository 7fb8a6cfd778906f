/*
 * Adds the camera parameters when the component is enabled and removes them when it is disabled.
 * When lockPlayerController is set, it locks the player through GameManager while enabled and
 * unlocks it on disable.
 */
using UnityEngine;
/// <summary>
/// Changes camera on MonoBehaviour being enabled.
/// </summary>
public class CameraChangerOnEnable : CameraChanger {
    /// <summary>
    /// The same id is used to lock and unlock, so the pair matches.
    /// </summary>
    const string playerLockID = "cameraChangerEnable";
    /// <summary>
    /// Should the player controller be locked when trigger is enabled?
    /// </summary>
    public bool lockPlayerController;

    public void OnEnable() {
        if (lockPlayerController) {
            LockController();
        }
        ChangeCamera(cameraParameters);
    }

    public override void OnDisable() {
        if (lockPlayerController) {
            UnlockController();
        }
        base.OnDisable();
    }

    public void LockController() {
        // Skipped silently when there is no GameManager or player.
        if (GameManager.instance != null) {
            PlayerController player = GameManager.instance.GetPlayer();
            if (player != null) {
                player.Lock(playerLockID, true, true);
            }
        }
    }

    public void UnlockController() {
        if (GameManager.instance != null) {
            PlayerController player = GameManager.instance.GetPlayer();
            if (player != null) {
                player.Unlock(playerLockID);
            }
        }
    }
}
