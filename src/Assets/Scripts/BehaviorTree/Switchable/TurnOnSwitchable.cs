/*
 * Turns a shared switchable on and succeeds, or fails without acting when none is assigned.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Switchable
{
    [TaskCategory("JalviVia/Switches/Switchable")]
    public class TurnOnSwitchable : Action
    {
        [RequiredField]
        public SharedSwitchable switchable;
        
        public override TaskStatus OnUpdate()
        {
            if (switchable.Value == null)
            {
                return TaskStatus.Failure;
            }
            // Calls TurnOn directly instead of SwitchTo(true), so no bool input is needed.
            switchable.Value.TurnOn();
            return TaskStatus.Success;
        }
    }
}
