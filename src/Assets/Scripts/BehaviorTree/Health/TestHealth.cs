/*
 * Behavior tree conditional that compares the shared health container's health against amount with
 * the chosen operation and succeeds when the comparison holds. The health side is either current
 * health or the percentage, picked by useRatioInsteadOfFixedAmount on each tick. A missing
 * container returns Failure, the same as a false comparison, so a tree cannot tell the two apart.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Health
{
    [TaskCategory("JalviVia/Health")]
    public class TestHealth : Conditional
    {
        [RequiredField]
        public SharedHealthContainer health;
        
        public Operation howToCompare;
        public enum Operation { MoreThan, MoreThanOrEqual, LessThan, LessThanOrEqual, EqualAs, Different }
        public SharedBool useRatioInsteadOfFixedAmount;
        public SharedFloat amount;

        public override TaskStatus OnUpdate()
        {
            if (health.Value == null)
            {
                return TaskStatus.Failure;
            }
            if (Compare(health.Value))
            {
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Failure;
            }
        }
        
        /// <summary>
        /// Each case reads the health afresh. EqualAs and Different use exact float equality, so a
        /// computed ratio of 0.3333 does not equal an amount entered as 0.33. An operation value
        /// outside the switch falls through and returns true.
        /// </summary>
        bool Compare(HealthContainer health)
        {
            switch (howToCompare)
            {
                case Operation.MoreThan:
                    return GetHealthAmount(health) > amount.Value;
                case Operation.MoreThanOrEqual:
                    return GetHealthAmount(health) >= amount.Value;
                case Operation.LessThan:
                    return GetHealthAmount(health) < amount.Value;
                case Operation.LessThanOrEqual:
                    return GetHealthAmount(health) <= amount.Value;
                case Operation.EqualAs:
                    return GetHealthAmount(health) == amount.Value;
                case Operation.Different:
                    return !(GetHealthAmount(health) == amount.Value);
            }
            return true;
        }
        
        float GetHealthAmount(HealthContainer health)
        {
            if (useRatioInsteadOfFixedAmount.Value)
                return health.GetHealthPercentage();
            else
                return health.GetCurrentHealth();
        }
    }
}
