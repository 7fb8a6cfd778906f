/*
 * Behavior tree action that writes the bounds checker's target position into targetPosition and
 * succeeds while the checker is in bounds; out of bounds it fails and keeps the previous
 * targetPosition value.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.CheckBounds
{
    [TaskCategory("JalviVia/CheckBounds")]
    public class GetTargetPosition : Action
    {
        [RequiredField]
        public SharedCheckBounds boundsChecker;
        [RequiredField]
        public SharedVector3 targetPosition;

        public override TaskStatus OnUpdate()
        {
            if (boundsChecker.Value.InBounds)
            {
                targetPosition.Value = boundsChecker.Value.GetTargetPosition();
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
