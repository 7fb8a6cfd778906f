/*
 * Accepts a 2D force applied with a Unity ForceMode2D.
 */
using UnityEngine;


public interface IForceable2D
{
	void ApplyForce (Vector2 force, ForceMode2D mode);
}
