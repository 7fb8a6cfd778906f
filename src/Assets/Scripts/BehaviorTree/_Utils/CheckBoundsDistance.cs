/*
 * Behavior tree conditional that succeeds when the shared check bounds' distance to its center
 * lies between successMinDistance and successMaxDistance, both inclusive, and a negative max
 * removes the upper limit. It fails with a warning when no check bounds is assigned or when a
 * nonnegative max is below min.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.CheckBounds
{
    [TaskCategory("JalviVia/CheckBounds")]
    [TaskDescription("Returns Success if the the checkbounds distance is within range from its target")]
    public class CheckBoundsDistance : Conditional
    {
        [SharedRequired] public SharedCheckBounds checkBounds;
        public SharedFloat successMinDistance = 0;
        [Tooltip("Use -1 to infinity")]
        public SharedFloat successMaxDistance = -1;

        public override TaskStatus OnUpdate()
        {
            if (checkBounds.Value == null)
            {
                Debug.LogWarning("Checkbounds is null");
                return TaskStatus.Failure;
            }

            if (successMaxDistance.Value >= 0 && successMaxDistance.Value < successMinDistance.Value)
            {
                Debug.LogWarning("maxDistance cant be less then minDistance");
                return TaskStatus.Failure;
            }

            float distToCenter = checkBounds.Value.DistanceToCenter();

            // Example: with min 2 and max 5, distances 3 and 5 succeed while 1 and 6 fail; with
            // max -1, any distance of 2 or more succeeds.
            if (distToCenter >= successMinDistance.Value)
            {
                if (successMaxDistance.Value < 0)
                {
                    return TaskStatus.Success;
                }
                else
                {
                    if (distToCenter <= successMaxDistance.Value)
                        return TaskStatus.Success;
                }
            }

            return TaskStatus.Failure;
        }
    }
}
