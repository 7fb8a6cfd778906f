/*
 * A conditional that succeeds while a shared switchable's IsOn returns true. It fails when the
 * switchable is off or unassigned, so a missing one reads the same as off.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Switchable
{
    [TaskCategory("JalviVia/Switches/Switchable")]
    public class IsSwitchableOn : Conditional
    {
        [RequiredField]
        public SharedSwitchable switchable;
        
        public override TaskStatus OnUpdate()
        {
            // Checked before IsOn is called, so a missing switchable gives Failure instead of an
            // exception.
            if (switchable.Value == null)
            {
                return TaskStatus.Failure;
            }
            if (switchable.Value.IsOn())
            {
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Failure;
            }
        }
    }
}
