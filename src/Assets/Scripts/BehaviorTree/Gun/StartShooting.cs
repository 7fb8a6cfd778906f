/*
 * Only starts firing and succeeds at once. Unlike the one-shot task, nothing here stops the gun
 * later.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Gun
{
    [TaskCategory("JalviVia/Gun")]
    public class StartShooting : Action
    {
        [RequiredField]
        public SharedGun gun;

        public override TaskStatus OnUpdate()
        {
            gun.Value.StartFiring();
            return TaskStatus.Success;
        }
    }
}
