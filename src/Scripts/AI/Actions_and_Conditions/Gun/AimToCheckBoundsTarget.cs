/*
 * Action that points a gun at the bounds checker's target and fails when the checker is out of
 * bounds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Gun
{
    [TaskCategory("JalviVia/Gun")]
    public class AimToCheckBoundsTarget : Action
    {
        [RequiredField]
        public SharedGun gun;
        [RequiredField]
        public SharedCheckBounds checkBounds;

        public override TaskStatus OnUpdate()
        {
            if(!checkBounds.Value.InBounds)
            {
                return TaskStatus.Failure;
            }

            gun.Value.SetAim(checkBounds.Value.GetTargetPosition());
            // The first call aims at the world position; the second feeds the resulting
            // AimDirection back with the extra argument 1, the same form RotateAim uses.
            gun.Value.SetAim(gun.Value.AimDirection, 1);
            return TaskStatus.Success;
        }
    }
}
