/*
 * Behavior tree action that copies the bounds checker's distance vector into targetDirection,
 * normalized when the normalized flag is set. It succeeds only while the checker reports InBounds;
 * otherwise it fails and leaves targetDirection unchanged.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.CheckBounds
{
    [TaskCategory("JalviVia/CheckBounds")]
    public class GetDistanceToTarget : Action
    {
        [RequiredField]
        public SharedCheckBounds boundsChecker;

        [RequiredField]
        public SharedVector3 targetDirection;
        public SharedBool normalized;

        public override TaskStatus OnUpdate()
        {
            if (boundsChecker.Value.InBounds)
            {
                // Normalizing gives a unit direction; a zero vector stays zero.
                if (normalized.Value)
                    targetDirection.Value = boundsChecker.Value.DistanceVector().normalized;
                else
                    targetDirection.Value = boundsChecker.Value.DistanceVector();
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
