/*
 * Aims a gun along a configured direction, first turned by a fixed angle and then by a random
 * angle when those are non-zero, and succeeds after one aim call.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Gun
{
    [TaskCategory("JalviVia/Gun")]
    public class AimToDirection : Action
    {
        [RequiredField]
        public SharedGun gun;
        public SharedVector3 direction;
        public SharedFloat directionOffset;
        public SharedFloat directionRandomCone;

        public override TaskStatus OnUpdate()
        {
            gun.Value.SetAim(GetDirection(), 1f);
            return TaskStatus.Success;
        }
        
        Vector2 GetDirection()
        {
            // Converting to Vector2 drops z, so only the x and y of the shared vector take part.
            Vector2 dir = direction.Value;
            if (directionOffset.Value != 0)
            {
                // Rotates about the z axis in degrees; for example (1, 0) with an offset of 90
                // becomes (0, 1).
                dir = Quaternion.Euler(0, 0, directionOffset.Value) * dir;
            }
            if (directionRandomCone.Value != 0)
            {
                // The random turn comes after the offset and is drawn from -|cone| to +|cone|
                // degrees, so a negative cone acts like a positive one.
                dir = Quaternion.Euler(0, 0,
                    Random.Range(-Mathf.Abs(directionRandomCone.Value), Mathf.Abs(directionRandomCone.Value))) * dir;
            }

            return dir;
        }
    }
}
