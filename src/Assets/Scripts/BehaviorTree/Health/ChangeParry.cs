/*
 * Behavior tree action that sets the parry state of the shared health container to the value of
 * changeToParry and succeeds at once, failing only when no container is assigned.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Health
{
    [TaskCategory("JalviVia/Health")]
    public class ChangeParry : Action
    {
        [RequiredField]
        public SharedHealthContainer health;
        public SharedBool changeToParry;
        
        public override TaskStatus OnUpdate()
        {
            if (health.Value == null)
            {
                return TaskStatus.Failure;
            }

            health.Value.SetParry(changeToParry.Value);
            return TaskStatus.Success;
        }
    }
}
