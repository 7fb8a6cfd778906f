/*
 * Behavior tree conditional that mirrors the shared check bounds' InBounds flag, succeeding when
 * it is set and failing otherwise; a missing check bounds also fails, after logging a warning.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.CheckBounds
{
    [TaskCategory("JalviVia/CheckBounds")]
    [TaskDescription("Returns Success if there is a target inBounds")]
    public class CheckBoundsInBounds : Conditional
    {
        [SharedRequired] public SharedCheckBounds checkBounds;

        public override TaskStatus OnUpdate()
        {
            if (checkBounds.Value == null)
            {
                Debug.LogWarning("Checkbounds is null");
                return TaskStatus.Failure;
            }

            if (checkBounds.Value.InBounds)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
