using UnityEngine;

/// <summary>
/// A one-shot action (an attack) another AI starts with Activate: it turns itself on and its caller off,
/// does its move, and on Deactivate gives the control back to the caller.
/// </summary>
public class AI_SingleMove : AI_Agent
{
    protected MonoBehaviour origin;
    protected Transform target;

    public virtual void Activate(MonoBehaviour origin, Transform target)
    {
        this.origin = origin;
        this.target = target;

        if (origin != null && origin != this)
            origin.enabled = false;

        enabled = true;
    }

    public virtual void Deactivate()
    {
        enabled = false;

        if (origin != null && origin != this)
            origin.enabled = true;

        origin = null;
    }
}
