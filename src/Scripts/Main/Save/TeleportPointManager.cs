/*
 * Holds the scene names discovered as teleport points, in order of discovery. The list is loaded
 * lazily from SaveManager, and the whole state is written back each time a name is added. Every
 * public method calls Load first, so they work even before this object's Awake has run. After
 * saving a new name, the manager fires onTeleportPointDiscovered with that name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TeleportPointManager : PersistentSingleton<TeleportPointManager> {

    public const string TELEPORT_STATE_ID = "TeleportPointState";

    [ReadOnly]
    private TeleportPointState _currentState;

    public TeleportPointDiscoveredEvent onTeleportPointDiscovered;

    private bool _isLoaded = false;

    [Serializable]
    public class TeleportPointDiscoveredEvent : UnityEngine.Events.UnityEvent<string>
    { }

    [Serializable]
    public class TeleportPointState
    {
        /// <summary>
        /// The list itself allows duplicates; only the Has check in SaveNewTeleportPoint keeps them
        /// out.
        /// </summary>
        public List<string> teleportPointToGoTo = new List<string>(3);

        public string GetLog()
        {
            // Produces text such as "Teleport point state! (a, b, )", with a separator after every
            // entry, including the last.
            string log = "Teleport point state! (";

            foreach (string teleportPoint in teleportPointToGoTo)
            {
                log += teleportPoint + ", ";
            }

            log += ")";

            return log;
        }
    }

    protected override void Awake() 
    {
        base.Awake();
        Load();
    }

    private void Load()
    {
        // The flag makes the body run once; every later call returns immediately.
        if (_isLoaded)
        {
            return;
        }

        if (PersistentSingleton<SaveManager>.instance != null && PersistentSingleton<SaveManager>.instance.Has(TELEPORT_STATE_ID))
        {
            _currentState = PersistentSingleton<SaveManager>.instance.Get(TELEPORT_STATE_ID) as TeleportPointState;
        }
        else
        {
            // With no SaveManager, or nothing saved under the key, the state starts empty.
            _currentState = new TeleportPointState();
        }

        _isLoaded = true;
    }

    public bool Has(string sceneName)
    {
        Load();
        return _currentState.teleportPointToGoTo.Contains(sceneName);
    }

    public IList<string> GetAvailablePoints()
    {
        Load();
        // Callers get a read-only view over the live list, so it shows later additions but cannot
        // be changed through it.
        return _currentState.teleportPointToGoTo.AsReadOnly();
    }
        
    public bool SaveNewTeleportPoint(string sceneName)
    {
        Load();
        // Returns false for a name already present and also when no SaveManager exists, so nothing
        // is added in memory without also being saved.
        if (!Has(sceneName) && PersistentSingleton<SaveManager>.instance)
        {
            _currentState.teleportPointToGoTo.Add(sceneName);
            PersistentSingleton<SaveManager>.instance.Set(TELEPORT_STATE_ID, _currentState, false);

            onTeleportPointDiscovered.Invoke(sceneName);

            return true;
        }

        return false;
    }
}
