/*
 * Runs a movement and can return to the original position.
 */
using UnityEngine;

public interface IMovementRotation
{
	void DoTheMovement();

	void ReturnToOriginalPosition();
}
