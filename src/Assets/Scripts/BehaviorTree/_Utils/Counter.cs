/*
 * Behavior tree action that counts its own starts. OnAwake sets the count to zero, each OnStart
 * adds one, and each update succeeds at once; CountValue exposes the count.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Utils
{
    [TaskCategory("JalviVia")]
    public class Counter : Action
    {
        private int count;

        public int CountValue => count;

        public override void OnAwake()
        {
            base.OnAwake();
            count = 0;
        }

        public override void OnStart()
        {
            base.OnStart();
            count++;
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }
}
