/*
 * A platform that takes a force plus origin, and can be enabled.
 */
using UnityEngine;

public interface IReactivePlatform
{
	void ApplyForce(Vector2 force, Vector2 forceOrigin);
    bool enabled { get; set; }
}
