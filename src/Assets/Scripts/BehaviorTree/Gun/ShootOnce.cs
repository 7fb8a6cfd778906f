/*
 * Fires a gun for a short burst: firing starts when the task starts, and it stops on a later fixed
 * step or when the task ends. The canRelease flag links the fixed-step and update callbacks, so
 * the task reports Running until at least one fixed step has passed.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Gun
{
    [TaskCategory("JalviVia/Gun")]
    public class ShootOnce : Action
    {
        [RequiredField]
        public SharedGun gun;
        public SharedBool shootOnRelease;

        /// <summary>
        /// False from start until the first fixed step after it. It decides both when firing is
        /// released and when the task succeeds.
        /// </summary>
        private bool canRelease;

        public override void OnReset()
        {
            base.OnReset();
            // Makes true the default for the flag passed to StopFiringAndAiming.
            shootOnRelease.Value = true;
        }

        public override void OnStart()
        {
            base.OnStart();
            StartShooting();
            
            // Cleared after starting so that the first fixed step only arms the release instead of
            // stopping at once.
            canRelease = false;
        }

        public override void OnFixedUpdate()
        {
            base.OnFixedUpdate();
            if (canRelease)
            {
                StopShooting();
            }

            // On the first fixed step this only arms the flag; on a later step the check above
            // stops firing.
            canRelease = true;
        }

        public override TaskStatus OnUpdate()
        {
            if (!canRelease)
            {
                return TaskStatus.Running;
            }

            return TaskStatus.Success;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            // Covers a task that ends before a fixed step released the gun, for example when it is
            // aborted.
            StopShooting();
        }

        void StartShooting()
        {
            if (gun.Value)
            {
                gun.Value.StartFiring();
            }
        }
        
        void StopShooting()
        {
            // The IsShooting check avoids a second stop call once a fixed step has already
            // released the gun.
            if (gun.Value && gun.Value.IsShooting)
            {
                gun.Value.StopFiringAndAiming(shootOnRelease.Value);
            }
        }
    }
}
