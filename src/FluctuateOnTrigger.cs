/*
 * While a Jumper's collider stays inside this trigger, calls its Fluctuate on every physics step
 * that CanFlucutuate allows.
 */
using UnityEngine;

public class FluctuateOnTrigger : MonoBehaviour {
    public bool needToBeStopped;

    private void OnTriggerStay2D(Collider2D collision)
    {
        Jumper jumper = collision.GetComponentInParent<Jumper>();

        if (jumper != null && CanFlucutuate(jumper))
            jumper.Fluctuate(false, 10);
    }

    private bool CanFlucutuate(Jumper jumper)
    {
        // A jumper in the air never qualifies, and when needToBeStopped is set a moving one
        // doesn't either.
        if(jumper.IsGrounded() == false)
            return false;

        if(needToBeStopped && jumper.IsMoving())
            return false;

        return true;
    }
}
