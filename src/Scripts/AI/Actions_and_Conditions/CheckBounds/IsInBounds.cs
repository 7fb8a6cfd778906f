/*
 * Conditional task mirroring the bounds checker's InBounds flag: Success while it is true and
 * Failure otherwise, so it can guard or abort other branches.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.CheckBounds
{
    [TaskCategory("JalviVia/CheckBounds")]
    public class IsInBounds : Conditional
    {
        [RequiredField]
        public SharedCheckBounds boundsChecker;

        public override TaskStatus OnUpdate()
        {
            if (boundsChecker.Value.InBounds)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
