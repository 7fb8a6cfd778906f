 using UnityEngine;
 using System.Collections.Generic;
 using Dandara.Analytics;

public class StoryManager : PersistentSingleton<StoryManager> {

    public const string SAVE_ID_STORY_STATE = "StoryManager.StoryState";

    /// <summary>
    /// OnEventUnlocked is called when a new event is paisses from false to true
    /// </summary>
    public delegate void EventUnlocked(StoryEvent e);
	public event EventUnlocked OnEventUnlocked;

	/// <summary>
	/// Handlers are forwarded to the current instance; if none exists yet, the handler is dropped
	/// and never attached later.
	/// </summary>
	public static event EventUnlocked eventUnlocked {
		add {
			if (PersistentSingleton<StoryManager>.instance != null) {
				PersistentSingleton<StoryManager>.instance.OnEventUnlocked += value;
			}
		}
		remove {
			if (PersistentSingleton<StoryManager>.instance != null) {
				PersistentSingleton<StoryManager>.instance.OnEventUnlocked -= value;
			}
		}
	}

	private HashSet<StoryEvent> ocurredEvents;
	
	protected override void Awake() {
		base.Awake();
        // The set must be loaded first, because StateUpdated copies it and fails while it is null.
        GetState();
        StateUpdated();
	}

	public void StateUpdated() {
		List<StoryEvent> aL = new List<StoryEvent>(ocurredEvents);
		PersistentSingleton<SaveManager>.instance.Set(SAVE_ID_STORY_STATE, aL, false);
	}


	/// <summary>
	/// Gets the current state from loaded file.
	/// </summary>
	private void GetState() {

        if (PersistentSingleton<SaveManager>.instance.Has(SAVE_ID_STORY_STATE))
        {
            List<StoryEvent> seList = (List<StoryEvent>)PersistentSingleton<SaveManager>.instance.Get(SAVE_ID_STORY_STATE);
            ocurredEvents = new HashSet<StoryEvent>(seList);
        }
        else
        {
            ocurredEvents = new HashSet<StoryEvent>();
        }

	}

    /// <summary>
    /// Everytime we call this script with an event id, if it is not unlocked still, it gets unlocked and siggnals the scene to
    /// seek for changes.
    /// </summary>

    public bool UnlockEvent(StoryEvent eventID) {
        // The set is loaded lazily in case this is called before Awake has run.
        if (ocurredEvents == null) {
			GetState();
		}

        // Add returns false for a duplicate, so saving, listeners and analytics run once per
        // event.
        if (eventID != StoryEvent.None && ocurredEvents.Add(eventID)) {
			StateUpdated();

			if (OnEventUnlocked != null) {
				OnEventUnlocked(eventID);
			}

			if (PersistentSingleton<AnalyticsManager>.instance) {
				PersistentSingleton<AnalyticsManager>.instance.OnEventUnlocked(eventID);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Gets an event, returns true if its on, and false if its off.
	/// </summary>

	public bool GetEvent(StoryEvent eventID) {
        if (eventID == StoryEvent.None) {
			return true;
		}

		if (ocurredEvents == null) {
			GetState();
		}

        return ocurredEvents.Contains(eventID);
	}

	public HashSet<StoryEvent> GetCurrentOcurredEvents(){
		if (ocurredEvents == null) {
			GetState();
		}

		// A copy is returned so callers cannot change the stored set.
		HashSet<StoryEvent> returnedSet = new HashSet<StoryEvent>(ocurredEvents);

		return returnedSet;      
	}

	public void RemoveUnlockedEvent(StoryEvent eventID) {
		if (ocurredEvents == null) {
			GetState();
		}

		if (eventID != StoryEvent.None) {
			// This changes memory only; the save keeps the event until StateUpdated runs again,
			// and no listener is told.
			ocurredEvents.Remove(eventID);
		}
	}
}
