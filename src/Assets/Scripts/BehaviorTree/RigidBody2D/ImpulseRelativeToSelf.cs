/*
 * Behavior tree action that gives the shared Rigidbody2D one impulse built from this task's own
 * transform: impulseUp along its up axis plus impulseRight along its right axis. It fails with a
 * warning when no body is assigned and otherwise succeeds after a single AddForce.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.RigidBody2D
{
    [TaskCategory("JalviVia/Movement/Rigidbody2D")]
    public class ImpulseRelativeToSelf : Action
    {
        [SharedRequired] public SharedRigidbody2D objectToMove;

        public SharedFloat impulseUp = 0;
        public SharedFloat impulseRight = 0;

        public override TaskStatus OnUpdate()
        {
            if(objectToMove.Value == null)
            {
                Debug.LogWarning("No rigidbody2d to move on Follow keep distance");
                return TaskStatus.Failure;
            }

            objectToMove.Value.AddForce(GetImpulse(), ForceMode2D.Impulse);
            
            return TaskStatus.Success;
        }

        /// <summary>
        /// Example: up (0,1,0), right (1,0,0), impulseUp 2 and impulseRight 3 give (3,2); the
        /// result is drawn as a red ray for one second.
        /// </summary>
        Vector2 GetImpulse()
        {
            Vector3 impulse = Vector3.zero;
            if (impulseUp.Value != 0)
            {
                impulse = transform.up * impulseUp.Value;
            }
            if (impulseRight.Value != 0)
            {
                impulse += transform.right * impulseRight.Value;
            }
            
            Debug.DrawRay(transform.position, impulse, Color.red, 1);

            return impulse;
        }
    }
}
