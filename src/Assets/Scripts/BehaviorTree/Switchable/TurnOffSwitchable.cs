/*
 * Turns a shared switchable off and succeeds, or fails without acting when none is assigned.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Switchable
{
    [TaskCategory("JalviVia/Switches/Switchable")]
    public class TurnOffSwitchable : Action
    {
        [RequiredField]
        public SharedSwitchable switchable;
        
        public override TaskStatus OnUpdate()
        {
            if (switchable.Value == null)
            {
                return TaskStatus.Failure;
            }
            // Calls TurnOff directly instead of SwitchTo(false), so no bool input is needed.
            switchable.Value.TurnOff();
            return TaskStatus.Success;
        }
    }
}
