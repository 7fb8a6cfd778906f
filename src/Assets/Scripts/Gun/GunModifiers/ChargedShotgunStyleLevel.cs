/*
 * Holds one level's shell list so the powerup controller can collect it from child objects.
 */
using UnityEngine;

public class ChargedShotgunStyleLevel : MonoBehaviour {
	public ChargedShotgunStylePowerupController.Level level;
}
