/*
 * Moves the player obtained from GameManager to teleportTo's position, calling Fluctuate and
 * StopRigidbody on the player first. The player's rotation follows rotationMode. A camera DryCut
 * can optionally follow, and it is skipped when no CameraMovement instance exists.
 */
using UnityEngine;

public class PlayerTeleporter : MonoBehaviour
{
	public Transform teleportTo;
	public bool teleportOnEnable;
    public bool cameraDryCut;
	public enum RotationMode
	{
		Nothing,
		Identity,
		Camera,
		TeleportTo,
		ThisTransform
	}
	public RotationMode rotationMode = RotationMode.TeleportTo;
	public void OnEnable()
	{
		if (teleportOnEnable)
		{
			TeleportPlayer();
		}
	}

	public void TeleportPlayer()
	{
		var player = GameManager.instance.GetPlayer();
		player.Fluctuate();
		player.StopRigidbody();

		player.transform.position = teleportTo.position;
		player.transform.rotation = GetRotation();

        if (cameraDryCut && CameraMovement.instance != null)
        {
            CameraMovement.instance.DryCut();
        }
	}


	public Quaternion GetRotation()
	{
		switch (rotationMode)
		{
			case RotationMode.Identity:
				return Quaternion.identity;
			case RotationMode.Camera:
				// Depends on a camera tagged MainCamera being present.
				return Camera.main.transform.rotation;
			case RotationMode.TeleportTo:
				return teleportTo.rotation;
			case RotationMode.ThisTransform:
				return transform.rotation;
			default:
				// Reached by Nothing, which keeps the player's current rotation.
				return GameManager.instance.GetPlayer().transform.rotation;
		}
	}
}
