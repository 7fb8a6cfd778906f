/*
 * Aims a gun at the current position of a shared transform, and fails without aiming when that
 * transform is unset.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Gun
{
    [TaskCategory("JalviVia/Gun")]
    public class AimToTarget : Action
    {
        [RequiredField]
        public SharedGun gun;
        [RequiredField]
        public SharedTransform target;

        public override TaskStatus OnUpdate()
        {
            // Unity's overloaded == also treats a destroyed transform as null, so that case fails
            // too.
            if (target.Value == null)
            {
                return TaskStatus.Failure;
            }

            // The position is read on every run, so a moving target is followed only while the
            // tree keeps running this task.
            gun.Value.SetAim(target.Value.position);
            return TaskStatus.Success;
        }
    }
}
