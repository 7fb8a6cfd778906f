/*
 * Accepts a 3D force applied with a Unity ForceMode.
 */
using UnityEngine;

public interface IForceable3D  
{
	void ApplyForce (Vector3 force, ForceMode mode);
}
