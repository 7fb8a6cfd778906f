/*
 * Sets a shared enabler to the value in a shared bool, and fails only when no enabler is assigned.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Switchable
{
    [TaskCategory("JalviVia/Switches/Enabler")]
    public class SetEnabler : Action
    {
        [RequiredField]
        public SharedEnabler enabler;
        public SharedBool value;
        
        public override TaskStatus OnUpdate()
        {
            if (enabler.Value == null)
            {
                return TaskStatus.Failure;
            }
            // An unset SharedBool is false, so by default the enabler is set to disabled.
            enabler.Value.SetEnabled(value.Value);
            return TaskStatus.Success;
        }
    }
}
