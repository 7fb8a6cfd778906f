/*
 * Behavior tree action that reads the shared health container and writes either its current health
 * or its health percentage into result, then succeeds; when no container is assigned it fails and
 * leaves result unchanged.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Health
{
    [TaskCategory("JalviVia/Health")]
    public class GetHealthAmount : Action
    {
        [RequiredField]
        public SharedHealthContainer health;
        [RequiredField]
        public SharedFloat result;
        public SharedBool useRatioInsteadOfFixedAmount;
        
        public override TaskStatus OnUpdate()
        {
            if (health.Value == null)
            {
                return TaskStatus.Failure;
            }
            result.Value = GetCorrectAmount(health.Value);
            return TaskStatus.Success;
        }

        /// <summary>
        /// The flag is read on every call, so switching it on the blackboard changes what the next
        /// run writes.
        /// </summary>
        float GetCorrectAmount(HealthContainer health)
        {
            if (useRatioInsteadOfFixedAmount.Value)
                return health.GetHealthPercentage();
            else
                return health.GetCurrentHealth();
        }
    }
}
