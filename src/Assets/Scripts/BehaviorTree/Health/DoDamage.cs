/*
 * Behavior tree action that applies amountOfDamage to the shared health container through Change,
 * tagged with typeOfDamage (Damage unless set otherwise), and succeeds in the same tick; it fails
 * when no container is assigned.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Health
{
    [TaskCategory("JalviVia/Health")]
    public class DoDamage : Action
    {
        [RequiredField]
        public SharedHealthContainer health;
        [RequiredField]
        public SharedInt amountOfDamage;
        public HealthEffectType typeOfDamage = HealthEffectType.Damage;
        
        public override TaskStatus OnUpdate()
        {
            if (health.Value == null)
            {
                return TaskStatus.Failure;
            }
            health.Value.Change(amountOfDamage.Value, typeOfDamage);
            return TaskStatus.Success;
        }
    }
}
