/*
 * Drives an enabler through the TurnOn and TurnOff hooks of TurnOnForAWhileAction. The invert flag
 * swaps which enabled state each hook sets.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Switchable
{
    [TaskCategory("JalviVia/Switches/Enabler")]
    public class TurnOnEnablerForAWhile : TurnOnForAWhileAction
    {
        [RequiredField]
        public SharedEnabler enabler;
        public SharedBool invert;
        
        protected override void TurnOn()
        {
            if (enabler.Value != null)
            {
                // With invert false this enables; with invert true it disables, so the on phase
                // can mean disabled.
                enabler.Value.SetEnabled(!invert.Value);
            }
        }

        protected override void TurnOff()
        {
            if (enabler.Value != null)
            {
                // Always the opposite of TurnOn. An unassigned enabler makes both hooks do
                // nothing.
                enabler.Value.SetEnabled(invert.Value);
            }
        }
    }
}
