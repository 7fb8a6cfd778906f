/*
 * Points a gun at a world position held in a shared vector and succeeds in the same tick.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Gun
{
    [TaskCategory("JalviVia/Gun")]
    public class AimToPosition : Action
    {
        [RequiredField]
        public SharedGun gun;
        public SharedVector3 target;

        public override TaskStatus OnUpdate()
        {
            // The full Vector3 goes to the gun, unlike the direction task, which reduces its input
            // to two components.
            gun.Value.SetAim(target.Value);
            return TaskStatus.Success;
        }
    }
}
