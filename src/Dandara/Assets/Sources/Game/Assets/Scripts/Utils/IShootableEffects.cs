/*
 * An effect for shooting again, with CanDoEffect reporting whether it applies.
 */
using UnityEngine;

public interface IShootAgainEffect
{
	void OnShootAgain();
	bool CanDoEffect();
}
