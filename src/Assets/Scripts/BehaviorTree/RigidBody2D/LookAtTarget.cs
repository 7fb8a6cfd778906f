/*
 * Behavior tree action that turns the shared Rigidbody2D to face targetPosition, plus agleOffset
 * degrees. Without damp it sets the final angle at once and succeeds. With damp it eases toward
 * that angle over several ticks, returning Running until it is within snapAngleDif degrees, then
 * snaps to the exact angle and succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Rigidbody2D
{
    [TaskCategory("JalviVia/Movement/Rigidbody2D")]
    public class LookAtTarget : Action
    {
        [SharedRequired] public SharedRigidbody2D objectToMove;
        public SharedVector3 targetPosition;
        public SharedFloat agleOffset;
        public bool damp;
        public SharedFloat smoothTime;
        public float snapAngleDif;
        /// <summary>
        /// Angular speed that SmoothDampAngle carries from one tick to the next, including across
        /// separate runs of this task.
        /// </summary>
        float _currentSpeed;

        public override TaskStatus OnUpdate()
        {
            if (objectToMove.Value == null)
            {
                Debug.LogWarning("No rigidbody2d to move on LookAtTarget");
                return TaskStatus.Failure;
            }

            Vector2 dir = (Vector2)targetPosition.Value - objectToMove.Value.position;
            // Atan2 gives the direction's angle from the +x axis, so a target up and to the right
            // along (1,1) gives 45 degrees before the offset.
            float desiredAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg + agleOffset.Value;

            if (damp)
            {
                float rotZ = Mathf.SmoothDampAngle(objectToMove.Value.rotation, desiredAngle, ref _currentSpeed, smoothTime.Value);
                if (Mathf.Abs(Mathf.DeltaAngle(rotZ, desiredAngle)) <= snapAngleDif)
                {

                    objectToMove.Value.MoveRotation(desiredAngle);
                    return TaskStatus.Success;
                }
                else
                {
                    objectToMove.Value.MoveRotation(rotZ);
                    return TaskStatus.Running;
                }
            }
            else
            {
                objectToMove.Value.MoveRotation(desiredAngle);
                return TaskStatus.Success;
            }
        }
    }
}
