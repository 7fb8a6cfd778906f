/*
 * Passes Switch, TurnOn and TurnOff calls on to a Switchable that is assigned separately and can
 * be replaced through SetSwitchable. Every call does nothing while no target is set.
 */
using UnityEngine;

    public class SwitchableToggler : MonoBehaviour, ISwitchable
    {
        public Switchable switchableToToggle;
        
        public void SetSwitchable(Switchable switchable)
        {
            switchableToToggle = switchable;
        }
        
        /// <summary>
        /// Works the same as Switch.
        /// </summary>
        public void Toggle()
        {
            Switch();
        }
        
        public void Switch()
        {
            if (switchableToToggle != null)
            {
                switchableToToggle.Switch();
            }
        }

        public void TurnOff()
        {
            if (switchableToToggle != null)
            {
                switchableToToggle.TurnOff();
            }
        }

        public void TurnOffImmediate()
        {
            if (switchableToToggle != null)
            {
                // Uses SetState directly instead of TurnOff.
                switchableToToggle.SetState(false);
            }
        }

        public void TurnOn()
        {
            if (switchableToToggle != null)
            {
                switchableToToggle.TurnOn();
            }
        }

        public void TurnOnImmediate()
        {
            if (switchableToToggle != null)
            {
                // Uses SetState directly instead of TurnOn.
                switchableToToggle.SetState(true);
            }
        }
    }
