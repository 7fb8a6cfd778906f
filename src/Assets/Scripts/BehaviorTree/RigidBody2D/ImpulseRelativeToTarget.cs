/*
 * Behavior tree action that pushes the shared Rigidbody2D with one impulse aimed relative to
 * targetPosition: impulseTowards along the direction to the target and impulsePerpendicular along
 * that direction turned by 90 degrees. When targetPerpendicularOffset is nonzero, the aim point is
 * first shifted sideways by that offset. It fails with a warning when no body is assigned.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.RigidBody2D
{
    [TaskCategory("JalviVia/Movement/Rigidbody2D")]
    public class ImpulseRelativeToTarget : Action
    {
        [SharedRequired] public SharedRigidbody2D objectToMove;

        public SharedVector3 targetPosition;
        public SharedFloat impulseTowards = 1;
        public SharedFloat impulsePerpendicular = 0;
        public SharedFloat targetPerpendicularOffset = 0;

        public override TaskStatus OnUpdate()
        {
            if (objectToMove.Value == null)
            {
                Debug.LogWarning("No rigidbody2d to move on Follow keep distance");
                return TaskStatus.Failure;
            }

            objectToMove.Value.AddForce(GetImpulse(targetPosition.Value), ForceMode2D.Impulse);
            
            return TaskStatus.Success;
        }
        
        /// <summary>
        /// targetPos arrives from a Vector3, so its z is dropped. Example: body at (0,0), target
        /// (4,0), perpendicular (0,1) and offset 3 give the aim point (4,3) and a new towards
        /// direction of (0.8,0.6).
        /// </summary>
        Vector2 GetImpulse(Vector2 targetPos)
        {
            Vector2 towardsTargetDir = (targetPos - objectToMove.Value.position).normalized;
            Vector2 perpendicularDir = towardsTargetDir;
            perpendicularDir = perpendicularDir.Rotate(90);
            
            if (targetPerpendicularOffset.Value != 0)
            {
                Vector2 perpedTarget = targetPos  + perpendicularDir * targetPerpendicularOffset.Value;
                
                // Both directions are rebuilt from the shifted point, so the perpendicular impulse
                // is square to the new aim line and not to the original one; the green and yellow
                // lines draw those axes for one second.
                perpendicularDir = towardsTargetDir = (perpedTarget - objectToMove.Value.position).normalized;
                perpendicularDir = perpendicularDir.Rotate(90);
                
                Vector2 offSetLeftPos = perpedTarget - perpendicularDir;
                Vector2 offSetRightPos = perpedTarget + perpendicularDir;

                Debug.DrawLine(offSetLeftPos, offSetRightPos, Color.green, 1);
                Debug.DrawLine(perpedTarget - towardsTargetDir, perpedTarget + towardsTargetDir, Color.yellow, 1);
            }

            Vector2 impulse = Vector2.zero;
            if (impulseTowards.Value != 0)
            {
                impulse = towardsTargetDir * impulseTowards.Value;
            }
            if (impulsePerpendicular.Value != 0)
            {
                impulse += perpendicularDir * impulsePerpendicular.Value;
            }
            
            Debug.DrawRay(transform.position, impulse, Color.red, 1);
            return impulse;
        }
    }
}
