/*
 * Drives a switchable through the TurnOn and TurnOff hooks of TurnOnForAWhileAction using
 * SwitchTo. The invert flag swaps which state each hook requests.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Switchable
{
    [TaskCategory("JalviVia/Switches/Switchable")]
    public class TurnOnSwitchableForAWhile : TurnOnForAWhileAction
    {
        [RequiredField]
        public SharedSwitchable switchable;
        public SharedBool invert;
        
        protected override void TurnOn()
        {
            if (switchable.Value != null)
            {
                // Requests on when invert is false and off when it is true. With invert true the
                // on phase turns the switchable off.
                switchable.Value.SwitchTo(!invert.Value);
            }
        }

        protected override void TurnOff()
        {
            if (switchable.Value != null)
            {
                // Always the opposite request of TurnOn. An unassigned switchable makes both hooks
                // do nothing instead of failing.
                switchable.Value.SwitchTo(invert.Value);
            }
        }
    }
}
