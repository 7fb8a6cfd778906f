/*
 * Action that turns the gun's aim direction about the Z axis by a fixed angle plus random jitter,
 * and fails only when no gun is set.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Gun
{
    [TaskCategory("JalviVia/Gun")]
    public class RotateAim : Action
    {
        [RequiredField]
        public SharedGun gun;
        public SharedFloat rotateAmount;
        public SharedFloat randomRotateAmount;

        public override TaskStatus OnUpdate()
        {
            if(gun.Value == null)
            {
                return TaskStatus.Failure;
            }

            gun.Value.SetAim((Quaternion.Euler(0, 0, GetRotation()) * gun.Value.AimDirection), 1);
            return TaskStatus.Success;
        }

        /// <summary>
        /// Degrees: rotateAmount plus a value within plus or minus half of randomRotateAmount; e.g.
        /// 10 and 20 give an angle from 0 to 20.
        /// </summary>
        float GetRotation()
        {
            return rotateAmount.Value + Random.Range(-randomRotateAmount.Value, randomRotateAmount.Value) * 0.5f;
        }
    }
}
