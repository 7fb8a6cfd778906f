/*
 * Matches this object's up axis to the main camera's every late update.
 */
using UnityEngine;

public class AlignWithCamera : MonoBehaviour 
{
	void LateUpdate () 
	{
		transform.up = Camera.main.transform.up;
	}
}
