using UnityEngine;

/// <summary>
/// Base of the AIs that command a Walker.
/// </summary>
public abstract class AI_Walker : AI_Agent
{
    protected Walker walker;

    protected override void Awake()
    {
        base.Awake();
        walker = GetComponentInParent<Walker>();
    }
}
