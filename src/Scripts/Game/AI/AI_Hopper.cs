using UnityEngine;

/// <summary>
/// Base of the AIs that command a Hopper.
/// </summary>
public abstract class AI_Hopper : AI_Agent
{
    protected Hopper hopperControl;

    protected override void Awake()
    {
        base.Awake();
        hopperControl = GetComponentInParent<Hopper>();
    }
}
