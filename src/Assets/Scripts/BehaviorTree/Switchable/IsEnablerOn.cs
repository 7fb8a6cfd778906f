/*
 * A conditional that succeeds while a shared enabler reports Enabled. It fails when the enabler is
 * disabled or unassigned, so a missing enabler reads the same as off.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Switchable
{
    [TaskCategory("JalviVia/Switches/Enabler")]
    public class IsEnablerOn : Conditional
    {
        [RequiredField]
        public SharedEnabler enabler;
        
        public override TaskStatus OnUpdate()
        {
            // Checked before Enabled is read, so a missing enabler gives Failure instead of an
            // exception.
            if (enabler.Value == null)
            {
                return TaskStatus.Failure;
            }
            if (enabler.Value.Enabled)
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
