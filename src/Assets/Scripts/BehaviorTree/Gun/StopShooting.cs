/*
 * Calls StopFiringAndAiming on a gun with a configurable flag and succeeds in one tick.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Gun
{
    [TaskCategory("JalviVia/Gun")]
    public class StopShooting : Action
    {
        [RequiredField]
        public SharedGun gun;
        public SharedBool shoot;

        public override void OnReset()
        {
            base.OnReset();
            // The flag defaults to true when the task is reset, the same as the one-shot task's
            // release default.
            shoot.Value = true;
        }

        public override TaskStatus OnUpdate()
        {
            gun.Value.StopFiringAndAiming(shoot.Value);
            return TaskStatus.Success;
        }
    }
}
