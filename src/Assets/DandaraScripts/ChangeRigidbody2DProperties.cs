/*
 * While enabled with completelyStopWhileOn set, freezes the body's position, then restores its
 * earlier constraints on disable.
 */
using UnityEngine;

public class ChangeRigidbody2DProperties : MonoBehaviour {

    public Rigidbody2D body;

    [Header("What to do")]
    public bool completelyStopWhileOn;
    private RigidbodyConstraints2D constraintsBefore;

    void OnEnable()
    {
        if (completelyStopWhileOn)
        {
            constraintsBefore = body.constraints;
            // FreezePosition locks X and Y only, so rotation stays free.
            body.constraints = RigidbodyConstraints2D.FreezePosition ;
        }
    }

    void OnDisable()
    {
        if (completelyStopWhileOn)
        {
            body.constraints = constraintsBefore;
        }
    }
}
