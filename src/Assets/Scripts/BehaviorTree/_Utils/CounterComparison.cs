/*
 * Behavior tree conditional that compares the start count of a referenced Counter task with
 * compareToWhat and succeeds when the chosen relation holds. CountValue is read fresh on each
 * tick, so LessThan with 3 succeeds while the counter shows 0, 1 or 2 and fails from 3 on.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Utils
{
    [TaskCategory("JalviVia")]
    public class CounterComparison : Conditional
    {
        public Counter counterTask;
        public Operation operation;
        public SharedInt compareToWhat;

        public enum Operation { LessThan, LessThanOrEqualTo, EqualTo, NotEqualTo, GreaterThanOrEqualTo, GreaterThan }

        public override TaskStatus OnUpdate()
        {
            switch (operation)
            {
                case Operation.LessThan:
                    return (counterTask.CountValue < compareToWhat.Value) ? TaskStatus.Success : TaskStatus.Failure;
                case Operation.LessThanOrEqualTo:
                    return (counterTask.CountValue <= compareToWhat.Value) ? TaskStatus.Success : TaskStatus.Failure;
                case Operation.EqualTo:
                    return (counterTask.CountValue == compareToWhat.Value) ? TaskStatus.Success : TaskStatus.Failure;
                case Operation.NotEqualTo:
                    return (counterTask.CountValue != compareToWhat.Value) ? TaskStatus.Success : TaskStatus.Failure;
                case Operation.GreaterThanOrEqualTo:
                    return (counterTask.CountValue >= compareToWhat.Value) ? TaskStatus.Success : TaskStatus.Failure;
                case Operation.GreaterThan:
                    return (counterTask.CountValue > compareToWhat.Value) ? TaskStatus.Success : TaskStatus.Failure;
            }

            // Reached only for an operation value outside the enum, and that case counts as
            // failure.
            return TaskStatus.Failure;
        }
    }
}
