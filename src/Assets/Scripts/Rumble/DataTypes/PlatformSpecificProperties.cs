/*
 * Per-controller-map multipliers that RumbleListener applies to the strength and duration of every
 * Rewired pulse. A zero multiplier skips the pulse.
 */
using UnityEngine;
using Dandara.Input;
using System;

namespace Dandara.Rumble
{
    [Serializable]
    public class PlatformSpecificProperties
    {
        public Dandara.Input.InputModeManager.ControllerUIMapID mapID;

        [Space]
        public float strengthMultiplier = 1;
        public float durationMultiplier = 1;
    }
}
