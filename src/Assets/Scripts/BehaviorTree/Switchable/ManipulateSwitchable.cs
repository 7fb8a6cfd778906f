/*
 * Sets a switchable to the state held in turnOn through SwitchTo, and fails only when no
 * switchable is assigned.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Switchable
{
    [TaskCategory("JalviVia/Switches/Switchable")]
    public class ManipulateSwitchable : Action
    {
        [RequiredField]
        public SharedSwitchable switchable;
        public SharedBool turnOn;
        
        public override TaskStatus OnUpdate()
        {
            if (switchable.Value == null)
            {
                return TaskStatus.Failure;
            }
            // True asks for on and false for off. An unset SharedBool is false, so by default this
            // requests off.
            switchable.Value.SwitchTo(turnOn.Value);
            return TaskStatus.Success;
        }
    }
}
