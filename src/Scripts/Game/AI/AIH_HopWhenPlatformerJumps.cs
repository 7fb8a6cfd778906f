/*
 * Makes a hopper hop toward a jumper while that jumper is inside the checker's bounds. Entering
 * the bounds subscribes to the jumper's state updates and leaving unsubscribes. Each update
 * compares the jumper's grounded state with the last one seen.
 */
using UnityEngine;
public class AIH_HopWhenPlatformerJumps : AI_Hopper
{
    public CheckBounds checker;
    public bool hopWhenGrounded;
    Jumper jumperTarget;
    bool wasGrounded;

    protected override void OnEnable()
    {
        base.OnEnable();
        checker.OnInsideBounds += OnDetectPlayer;
        checker.OnOutsideBounds += OnUndetectPlayer;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        checker.OnInsideBounds -= OnDetectPlayer;
        checker.OnOutsideBounds -= OnUndetectPlayer;
        // Drops any jumper subscription so a disabled hopper stops reacting.
        OnUndetectPlayer();
    }

    void OnDetectPlayer()
    {
        if (!enabled)
            return;
        if (checker.Target != null)
        {
            jumperTarget = checker.Target.GetComponent<Jumper>();
            jumperTarget.OnStateUpdated += OnPlatformerStateUpdated;
            wasGrounded = jumperTarget.IsGrounded();
        }
    }

    void OnUndetectPlayer()
    {
        if (jumperTarget != null)
        {
            jumperTarget.OnStateUpdated -= OnPlatformerStateUpdated;
        }
    }

    void OnPlatformerStateUpdated()
    {
        if (checker.Target != null && jumperTarget != null)
        {
            bool state = jumperTarget.IsGrounded();
            // Hops only on the change into the chosen state: with hopWhenGrounded false,
            // wasGrounded true and state false, it hops as the jumper takes off.
            if (wasGrounded != state && state == hopWhenGrounded)
            {
                // Aims at RaycastTarget when it is set, otherwise at the jumper's own position.
                hopperControl.HopOn(jumperTarget.RaycastTarget != null ? jumperTarget.RaycastTarget.position : jumperTarget.transform.position);
            }
            wasGrounded = state;
        }
    }
}
