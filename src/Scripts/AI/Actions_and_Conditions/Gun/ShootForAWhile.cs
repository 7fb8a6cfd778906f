/*
 * Timed action built on TurnOnForAWhileAction: the gun starts firing when the task starts and
 * stops when the task ends, with shootOnEnd passed on to StopFiringAndAiming.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Gun
{
    [TaskCategory("JalviVia/Gun")]
    public class ShootForAWhile : TurnOnForAWhileAction
    {
        [RequiredField]
        public SharedGun gun;
        public SharedBool shootOnEnd;

        public override void OnReset()
        {
            base.OnReset();
            // Editor default applied whenever the task is reset; the base OnReset runs first.
            shootOnEnd.Value = true;
        }

        protected override void TurnOn()
        {
            if(gun.Value != null)
            {
                gun.Value.StartFiring();
            }
        }

        protected override void TurnOff()
        {
            if (gun.Value != null)
            {
                gun.Value.StopFiringAndAiming(shootOnEnd.Value);
            }
        }
    }
}
