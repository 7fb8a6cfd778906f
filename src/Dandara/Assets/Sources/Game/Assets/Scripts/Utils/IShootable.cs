/*
 * Shoots from a Gun; direction offset and extra speed default to 0.
 */
using UnityEngine;

public interface IShootable
{
	void Shoot(Gun gun, float directionOffset = 0f, float addSpeed = 0f);

}
