/*
 * Drives vibration on the last active Rewired joystick for one listener position. The manager
 * calls Rumble, which scales strength by the asset multiplier. RumbleRewired then applies the
 * manager's platform multipliers, drops zero pulses, and drops non-priority pulses while a
 * priority pulse runs. RumbleJoystickRewired sends one SetVibration for each motor index derived
 * from positions. The head-tail offset in [-1, 1] becomes a 0..1 weight, so an offset of 0 plays
 * at half strength.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Dandara.Input;

namespace Dandara.Rumble
{
    /// <summary>
    /// Which motor side a listener drives. Undefined yields no motor index.
    /// </summary>
    public enum SerializedVibrationDevicePosition
    {
        Undefined,
        Left,
        Right
    }

    public class RumbleListener : MonoBehaviour
    {
        [System.Serializable]
        public class RumbleDopplerProperties
        {
            public float frequencyHighRange = 40;
            public float frequencyLowRange = 20;
            public float maxVelocityChange = 5;
        }

        public RumbleDopplerProperties defaultDopplerProperties;
        /// <summary>
        /// Left maps to motor 0 and Right to motor 1. The first listed side is the one that
        /// receives the stop flag.
        /// </summary>
        public SerializedVibrationDevicePosition[] positions;

        /// <summary>
        /// Time.time until which only priority pulses may play. A priority pulse sets it to the
        /// current time plus its unscaled duration.
        /// </summary>
        float rewiredRumblePriorityStamp;
        /// <summary>
        /// Null when the last active controller is not a joystick, such as a keyboard, which makes
        /// RumbleRewired do nothing.
        /// </summary>
        Rewired.Joystick lastActiveJoystick;

        public Dandara.ThreadSafeRandom Random { get; private set; }
        string ThreadName { get; set; }

        private void OnEnable()
        {
            // Registers only once Rewired is ready, then primes the cache with the current
            // controller so the first pulse has a target without waiting for a change.
            if (Rewired.ReInput.isReady)
            {
                Rewired.ReInput.controllers.AddLastActiveControllerChangedDelegate(OnChangeActiveController);
                OnChangeActiveController(Rewired.ReInput.controllers.GetLastActiveController());
            }
        }

        private void OnDisable()
        {
            if (Rewired.ReInput.isReady)
            {
                Rewired.ReInput.controllers.RemoveLastActiveControllerChangedDelegate(OnChangeActiveController);
            }
        }

        void OnChangeActiveController(Rewired.Controller c)
        {
            lastActiveJoystick = c as Rewired.Joystick;
        }

        void InitializeValues()
        {
            ThreadName = name;
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, 0.5f);
            var col = Gizmos.color;
            col.a = 0.5f;
            Gizmos.color = col;
        }

        void Awake()
        {
            InitializeValues();
        }

        void OnDestroy()
        {
        }

        public void Rumble(InstantRumbleProperties value, float factor = 1, float headTailOffset = 0)
        {
            // factor carries the caller's distance strength. For example, 0.8 from the manager
            // times a multiplier of 0.5 gives 0.4.
            factor *= value.strengthMultiplier;
            RumbleRewired(value.ifNotSwitch, factor, headTailOffset);
        }

        public void RumbleRewired(InstantRumbleRewiredProperties properties, float strengthFactor, float headTailOffset)
        {
            // Platform multipliers are read from RumbleListenerManager.instance on every pulse, so
            // the manager must exist before anything rumbles.
            strengthFactor *= RumbleListenerManager.instance.CurrentPlatformProperites.strengthMultiplier;
            var durationFactor = 1 * RumbleListenerManager.instance.CurrentPlatformProperites.durationMultiplier;

            // A zero anywhere in the chain gives no vibration, so the call ends before touching
            // the joystick or the priority stamp.
            if (strengthFactor == 0 || durationFactor == 0 || properties.duration == 0 || properties.strength == 0)
            {
                return;
            }

            if (!properties.priority)
            {
                // A non-priority pulse is dropped, not queued, while an earlier priority pulse is
                // still inside its window.
                if(rewiredRumblePriorityStamp > Time.time)
                {
                    return;
                }
            }

            if(lastActiveJoystick != null)
            {
                RumbleJoystickRewired(lastActiveJoystick, properties, strengthFactor, durationFactor, headTailOffset);
            }
        }

        void RumbleJoystickRewired(Rewired.Joystick j, InstantRumbleRewiredProperties properties, float strengthFactor, float durationFactor, float headTailOffset)
        {
            // Check if controller has vibration capability. If not, exit.
            if (!j.supportsVibration)
            {
                return;
            }

            // The stop flag goes only to the first motor set. It is then cleared, so later motors
            // in the loop do not cancel the one just started.
            var shouldStop = properties.stopOtherMotors;
            if (properties.priority)
            {
                // Claims the priority window before vibrating, so pulses arriving during it are
                // filtered in RumbleRewired.
                rewiredRumblePriorityStamp = Time.time + properties.duration;
            }

            foreach (var index in GetRewiredMotorIndexes(j))
            {
                if (j.vibrationMotorCount > 0)
                {
                    // Example: strength 1, strengthFactor 0.8 and offset 0.5 give 0.8 ×
                    // InverseLerp(-1, 1, 0.5) = 0.8 × 0.75 = 0.6. An offset of -1 gives 0.
                    j.SetVibration(index, properties.strength * strengthFactor * Mathf.InverseLerp(-1, 1, headTailOffset), properties.duration * durationFactor, shouldStop);
                }
                // Only stop the other ones.
                shouldStop = false;
            }
        }

        public IEnumerable<int> GetRewiredMotorIndexes(Rewired.Joystick j)
        {
            // A side listed twice yields its index twice, so one motor receives two SetVibration
            // calls.
            foreach (var pos in positions)
            {
                if (pos == SerializedVibrationDevicePosition.Left)
                {
                    yield return 0;
                }
                else if (pos == SerializedVibrationDevicePosition.Right)
                {
                    yield return 1;
                }
            }
        }


        /// <summary>
        /// Both outputs use the same 0..1 weight, and a side absent from positions stays 0. For
        /// example, positions [Left] with offset 0 gives left 0.5 and right 0.
        /// </summary>
        public void GetDirectionalStrength(float headTailsOffset, out float leftValue, out float rightValue)
        {
            leftValue = 0;
            rightValue = 0;
            foreach (var p in positions)
            {
                switch (p)
                {
                    case SerializedVibrationDevicePosition.Left:
                        leftValue = Mathf.InverseLerp(-1, 1, headTailsOffset);
                        break;
                    case SerializedVibrationDevicePosition.Right:
                        rightValue = Mathf.InverseLerp(-1, 1, headTailsOffset);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Instant rumble timing: a full-strength hold followed by a relaxing period shaped by
        /// relaxingCurve.
        /// </summary>
        [System.Serializable]
        public struct InstantRumbleDurationProperties
        {
            public float timeInFullResonance;
            public float timeRelaxing;
            public AnimationCurve relaxingCurve;

            public override string ToString()
            {
                return string.Format("[Time: {0} + {1}]", timeInFullResonance, timeRelaxing);
            }

            /// <summary>
            /// Defaults are no hold and 0.25 relaxing on a linear 0-to-1 curve, so GetTotalDuration
            /// returns 0 + 0.25 = 0.25.
            /// </summary>
            public static InstantRumbleDurationProperties Make()
            {
                InstantRumbleDurationProperties p = new InstantRumbleDurationProperties();
                p.timeInFullResonance = 0;
                p.timeRelaxing = 0.25f;
                p.relaxingCurve = AnimationCurve.Linear(0, 0, 1, 1);

                return p;
            }

            public float GetTotalDuration()
            {
                return timeInFullResonance + timeRelaxing;
            }
        }
    }
}
