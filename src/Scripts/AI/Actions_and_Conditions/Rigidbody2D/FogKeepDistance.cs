/*
 * Action that pushes a Rigidbody2D each update toward a point at distanceToKeep from
 * targetPosition, on the line between body and target, so the body hovers at that range instead of
 * reaching the target. The force grows with the gap and is clamped between minForce and maxForce.
 * It keeps Running, or succeeds once within range when successWhenReachedDistance is set.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Rigidbody2D
{
    [TaskCategory("JalviVia/Movement/Rigidbody2D")]
    public class FollowKeepDistance : Action
    {
        public SharedFloat distanceToKeep;
        [SharedRequired]
        public SharedRigidbody2D objectToMove;
        public SharedVector3 targetPosition;

        public SharedBool successWhenReachedDistance;

        [Header("About the force applied")]
        public SharedFloat maxForce = 10;
        public SharedFloat minForce = 0f;
        public SharedFloat forceFactor = 1f;

        public override TaskStatus OnUpdate()
        {
            if (objectToMove.Value == null)
            {
                Debug.LogWarning("No rigidbody2d to move on Follow keep distance");
                return TaskStatus.Failure;
            }

            Vector2 pos = objectToMove.Value.position;

            objectToMove.Value.AddForce(GetForce(pos, targetPosition.Value));
            if(successWhenReachedDistance.Value)
            {
                // pos becomes a Vector3 with z 0, so the target's z also counts here; the force
                // for this frame is already applied when Success is returned.
                if(Vector3.Distance(pos, targetPosition.Value) <= distanceToKeep.Value)
                {
                    return TaskStatus.Success;
                }
            }
            return TaskStatus.Running;
        }

        private Vector2 GetForce(Vector2 pos, Vector2 targetPos)
        {
            Vector2 dist = targetPos - pos;

            // Example: body at (0,0), target (10,0) and distanceToKeep 3 give spot (7,0) and force
            // (7,0) with forceFactor 1; a body at (8,0) gets (-1,0), pushing it back out.
            Vector2 targetSpot = ((-dist.normalized) * distanceToKeep.Value) + targetPos;

            Vector2 forceVector = targetSpot - pos;


            Vector2 forceToApply = forceVector * forceFactor.Value;
            

            Debug.DrawLine(pos, targetSpot);

            float magnitude = forceToApply.magnitude;
            // A zero force stays zero in the minForce branch, since normalizing a zero vector
            // yields zero.
            if (magnitude > maxForce.Value)
                forceToApply = forceToApply.normalized * maxForce.Value;
            else if (magnitude < minForce.Value)
                forceToApply = forceToApply.normalized * minForce.Value;

            return forceToApply;
        }
    }
}
