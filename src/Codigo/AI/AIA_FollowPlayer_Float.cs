/*
 * Adds floating movement to AIA_FollowPlayer. While the target is detected, each
 * BehaviourFixedUpdate turns toward it, and waits until facing it if needToRotateBeforeMoving is
 * set. It then pushes the body along the distance vector with a continuous force.
 */
using UnityEngine;

public class AIA_FollowPlayer_Float : AIA_FollowPlayer
{
    //
    // Variáveis Editor
    //

    #region Editor Variables
    [Header("Floating logic")]
    public float _floatingVelocity = 1;
    #endregion


    //
    // Métodos
    //

    #region Methods

    protected override void BehaviourFixedUpdate()
    {
        if (IsDetecting())
        {
            Vector3 distanceVector = GetDistance();
            RotateTowardsFollowee(distanceVector);

            if (needToRotateBeforeMoving && !IsRotatedTowardsPlayer())
            {
                // Wait to face the player until attacking
                return;
            }

            FloatUpdate(distanceVector);
        }
    }

    protected void FloatUpdate(Vector3 distanceVector)
    {
        // Normalizing keeps the force at _floatingVelocity however far away the target is.
        body.AddForce(distanceVector.normalized * _floatingVelocity, ForceMode2D.Force);
    }
    #endregion
}
