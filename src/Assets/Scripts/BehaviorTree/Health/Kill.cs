/*
 * Behavior tree action that calls Kill on the shared health container and succeeds in the same
 * tick, or fails when no container is assigned.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Health
{
    [TaskCategory("JalviVia/Health")]
    public class Kill : Action
    {
        [RequiredField]
        public SharedHealthContainer health;
        public HealthEffectType typeOfDamage = HealthEffectType.Damage;
        
        public override TaskStatus OnUpdate()
        {
            if (health.Value == null)
            {
                return TaskStatus.Failure;
            }
            health.Value.Kill();
            return TaskStatus.Success;
        }
    }
}
