/*
 * Coordinates the RumbleListeners under this object and chooses the platform multipliers they
 * read. Platform properties reset to the default on enable and then follow InputModeManager's
 * current UI map ID. RumbleRadial measures each listener's distance to an origin and sorts nearest
 * first. Each listener gets a strength that falls off between minDistance and maxDistance. The
 * nearest and farthest receive opposite head-tail offsets scaled by their spread. Pausing disables
 * the component, which blocks only the two-argument RumbleRadial.
 */
using UnityEngine;
using Dandara.Input;

using System;
using System.Linq;

namespace Dandara.Rumble
{
    public class RumbleListenerManager : Singleton<RumbleListenerManager>
    {
        /// <summary>
        /// The low band spans 40 to 640, so LowFrequencyDelta is 600. The high band spans 80 to
        /// 1280, so HighFrequencyDelta is 1200.
        /// </summary>
        public const float LowFrequencyMin = 40;
        public const float LowFrequencyMax = 40 * 16;
        public const float HighFrequencyMin = 80;
        public const float HighFrequencyMax = 1280;

        public const float LowFrequencyDelta = LowFrequencyMax - LowFrequencyMin;
        public const float HighFrequencyDelta = HighFrequencyMax - HighFrequencyMin;

        public static float timeDelta;

        /// <summary>
        /// Strength is 1 at or below minDistance and 0 at or beyond maxDistance, after distance is
        /// scaled by distanceMultiplier. maxDistanceDelta is the nearest-to-farthest spread that
        /// gives the full offset, and a value of zero or less turns distance weighting off.
        /// </summary>
        [Serializable]
        public class RadialRumbleProperties
        {
            public float minDistance = 1;
            public float maxDistance = 16;
            public float maxDistanceDelta = 2;
            public float distanceMultiplier = 1;
        }

        [SerializeField]
        RadialRumbleProperties defaultRadialRumble;

        public RumbleLoader loader;
        /// <summary>
        /// Captured once in Awake from active children. Listeners added later are not included, and
        /// tempOrderData is sized to this array.
        /// </summary>
        RumbleListener[] listeners;
        /// <summary>
        /// Scratch array reused across radial rumbles. Each sort reorders it, so its indices are
        /// rewritten before every use.
        /// </summary>
        ListenerOrderData[] tempOrderData;

        public RumbleListener.InstantRumbleDurationProperties defaultInstantRumbleDuration = RumbleListener.InstantRumbleDurationProperties.Make();
        public float radialInstantRumbleMaxChangeTime = 0.5f;

        /// <summary>
        /// Keeps a listener's array index beside its distance so the link survives sorting.
        /// </summary>
        struct ListenerOrderData
        {
            public int index;
            public float distance;
        }    

        PlatformSpecificProperties currentPlatformProperties;
        public PlatformSpecificProperties defaultPlatformProperties;
        public PlatformSpecificProperties[] specificPlatformProperties;
        public bool debugRewiredRumble;

        public bool debugAllRumbles;

        public static RumbleListenerManager threadSafeInstance
        {
            get
            {
                return instance;
            }
        }

        public RadialRumbleProperties DefaultRadial
        {
            get { return defaultRadialRumble; }
        }

        void Awake()
        {
            AssignInstance(this);

            listeners = GetComponentsInChildren<RumbleListener>();

            // The pause subscription is made only if GameManager exists at Awake and is not
            // retried later.
            if (GameManager.instance)
            {
                GameManager.instance.OnPausedStateChange += OnPaused;
            }
        }

        void OnEnable()
        {
            // Resets to the default first, so the multipliers stay valid even without an
            // InputModeManager.
            currentPlatformProperties = defaultPlatformProperties;

            if (Rewired.ReInput.isReady)
            {
                OnChangeController(Rewired.ReInput.controllers.GetLastActiveController());
                Rewired.ReInput.controllers.AddLastActiveControllerChangedDelegate(OnChangeController);
            }

            if (InputModeManager.instance)
            {
                // Applies the current map ID at once, then follows later changes.
                OnChangeMapID();
                InputModeManager.instance.OnChangeControllerUIMap += OnChangeMapID;
            }

            if (ScreenTransitionManager.instance != null)
            {
                ScreenTransitionManager.OnTransitionBlackScreen += OnTransitionBlackScreen;
            }
        }

        void Start()
        {
        }

        void OnDisable()
        {
        }

        void OnDestroy()
        {
            if (GameManager.instance != null)
            {
                GameManager.instance.OnPausedStateChange -= OnPaused;
            }
        }

        void OnPaused(bool isPaused)
        {
            // Disabling blocks the two-argument RumbleRadial. RumbleAll and the three-argument
            // overload do not check enabled.
            this.enabled = !isPaused;
        }

        void OnTransitionBlackScreen(string newSceneName)
        {
        }

        void ChoosePlatformSpecificProperties(Dandara.Input.InputModeManager.ControllerUIMapID mapID)
        {
            // The first entry with a matching mapID wins, and later duplicates are ignored. No
            // match falls back to the default.
            foreach (var s in specificPlatformProperties)
            {
                if(s.mapID == mapID)
                {
                    currentPlatformProperties = s;
                    return;
                }
            }

            currentPlatformProperties = defaultPlatformProperties;
        }

        void OnChangeMapID()
        {
            ChoosePlatformSpecificProperties(InputModeManager.instance.CurrentUIMapID);
        }

        void OnChangeController(Rewired.Controller controller)
        {
        }

        public void RumbleRadial(Transform origin, InstantRumbleProperties value, RadialRumbleProperties properties)
        {
            // Without an origin there is no distance, so every listener rumbles at full strength
            // with offset 0.
            if (origin == null)
            {
                RumbleAll(value);
                return;
            }

            // Built only once, with its length fixed to the listener count from Awake.
            if (tempOrderData == null)
            {
                tempOrderData = new ListenerOrderData[listeners.Length];
                for (int i = 0; i < tempOrderData.Length; i++)
                {
                    tempOrderData[i].index = i;
                }
            }

            if (properties.maxDistanceDelta <= 0)
            {
                // Restores identity order, which an earlier sort may have permuted, because
                // distances are ignored in this mode.
                for (int i = 0; i < tempOrderData.Length; i++)
                {
                    tempOrderData[i].index = i;
                }

                RumbleInOrder(listeners, tempOrderData, origin, value, properties);
                return;
            }

            // Rewrites the index and distance for listener i at slot i, since the previous sort
            // left the slots in another order.
            for (int i = 0; i < tempOrderData.Length; i++)
            {
                if (listeners[i] == null)
                    continue;

                tempOrderData[i].index = i;
                tempOrderData[i].distance = Vector3.Distance(listeners[i].transform.position, origin.position);
            }

            // OrderBy is stable, so equal distances keep listener order. ToArray replaces the
            // scratch array with the sorted copy.
            tempOrderData = tempOrderData.OrderBy(x => x.distance).ToArray();

            RumbleInOrder(listeners, tempOrderData, origin, value, properties);
        }

        void RumbleInOrder(RumbleListener[] listenersToDo, ListenerOrderData[] listenersOrder, Transform origin, InstantRumbleProperties value, RadialRumbleProperties properties)
        {
            var count = listenersOrder.Length;

            if (properties.maxDistanceDelta <= 0)
            {
                for (int i = 0; i < count; i++)
                {
                    listenersToDo[listenersOrder[i].index].Rumble(value);
                }
            }
            else
            {
                float factor = 0;
                // With a single listener, factor stays 0, so it gets offset 0 and a half-strength
                // weight in RumbleListener.
                if (count > 1)
                {
                    // Example: nearest 2, farthest 3 and maxDistanceDelta 2 give a delta of 1 and
                    // a factor of 0.5. A spread of 2 or more caps factor at 1.
                    var delta = listenersOrder[count - 1].distance - listenersOrder[0].distance;
                    if (delta < properties.maxDistanceDelta)
                    {
                        factor = delta / properties.maxDistanceDelta;
                    }
                    else
                    {
                        factor = 1;
                    }
                }

                for (int i = 0; i < count; i++)
                {
                    var r = listenersToDo[listenersOrder[i].index];
                    var distance = listenersOrder[i].distance;
                    // With the defaults (min 1, max 16, multiplier 1), distance 4 gives
                    // InverseLerp 0.2 and strength 0.8.
                    var strength = 1 - Mathf.InverseLerp(properties.minDistance, properties.maxDistance, distance * properties.distanceMultiplier);

                    // The nearest listener gets +factor and the farthest -factor. In
                    // RumbleListener, factor 0.5 becomes weights 0.75 and 0.25, and middle
                    // listeners get 0.5.
                    if (i == 0)
                    {
                        r.Rumble(value, strength, factor);
                    }
                    else if (i == listenersOrder.Length - 1)
                    {
                        r.Rumble(value, strength, -factor);
                    }
                    else
                    {
                        r.Rumble(value, strength);
                    }
                }
            }
        }

        public void RumbleRadial(Transform origin, InstantRumbleProperties value)
        {
            // The only entry point that honors the paused state.
            if(enabled == false)
            {
                return;
            }

            RumbleRadial(origin, value, defaultRadialRumble);
        }

        public void RumbleAll(InstantRumbleProperties data)
        {
            // Every listener gets the same data at factor 1 and offset 0.
            foreach (RumbleListener r in listeners)
            {
                r.Rumble(data);
            }
        }

        public PlatformSpecificProperties CurrentPlatformProperites
        {
            get
            {
                return currentPlatformProperties;
            }
        }
    }
}
