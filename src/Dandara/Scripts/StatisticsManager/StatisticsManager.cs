/*
 * Tracks the current run's played time and its chest and scene discovery ratios, and keeps saved
 * snapshots of the first and latest beaten runs. Awake loads the saved state, and Start subscribes
 * to the game, map and powerup managers and pulls the starting counts. Each chest or map update
 * refreshes the in-memory current run, writes the saved state and raises onStatisticsChanged.
 * Update copies the played time every frame. Separately, a PlayerPrefs key records whether
 * statistics are shown, and changes are announced through onStatisticsShowEnabledChanged.
 */
using System;
using Dandara.Cheat;
using UnityEngine;
using UnityEngine.Events;

public class StatisticsManager : PersistentSingleton<StatisticsManager> {
	[Serializable]
	public class BoolEvent : UnityEvent<bool> {}

	[Serializable]
	public struct StatisticsState {
		public bool finishedFirstRun;
		public RunState lastRunState;
		public RunState firstRunState;
		[Obsolete("Kept for retro-compatibility reasons. Shoudnt be used")]
		public bool finishedSecondRun;
	}

	[Serializable]
	public struct RunState {
		/// <summary>
		/// Setters are private, so counts and ratios change only through SetChests and SetScenes,
		/// which keep each ratio in step with its pair.
		/// </summary>
		public int NChests { get; private set; } // Retro-compatibility
		public int MaxChests { get; private set; } // Retro-compatibility
		public float ChestsRatio { get; private set; } // Retro-compatibility
		public int NScenes { get; private set; } // Retro-compatibility
		public int MaxScenes { get; private set; } // Retro-compatibility
		public float ScenesRatio { get; private set; } // Retro-compatibility
		public float time;

		public void SetChests(int nChests, int maxChests) {
			NChests = nChests;
			MaxChests = maxChests;
			// Float division, so 3 of 12 chests gives 0.25; a maxChests of 0 gives NaN for 0
			// chests, or Infinity otherwise, instead of throwing.
			ChestsRatio = (float) NChests / MaxChests;
		}

		public void SetScenes(int nScenes, int maxScenes) {
			NScenes = nScenes;
			MaxScenes = maxScenes;
			ScenesRatio = (float) NScenes / MaxScenes;
		}
	}

	public enum RunType {
		Current,
		First,
		Last
	}

	/// <summary>
	/// Only the presence of this key matters; the stored value is never read.
	/// </summary>
	public const string SHOW_STATISTICS_PLAYER_PREFS = "ShowStatistics";

	public BoolEvent onStatisticsShowEnabledChanged;
	public UnityEvent onStatisticsChanged;

	/// <summary>
	/// Static, so it works before the manager exists; the PlayerPrefs key is written either way,
	/// and the event fires only when an instance is present.
	/// </summary>
	public static void SetStatisticsShowEnabled(bool show = false) {
	    if (show) {
	        PersistentSingleton<PlayerPrefsManager>.instance.SetInt(SHOW_STATISTICS_PLAYER_PREFS, 1);
	    }
	    else {
	        PersistentSingleton<PlayerPrefsManager>.instance.DeleteKey(SHOW_STATISTICS_PLAYER_PREFS);
        }

		if (PersistentSingleton<StatisticsManager>.instance != null) {
			PersistentSingleton<StatisticsManager>.instance.StatisticsShowEnabledChanged(show);
		}
	}

	public static bool GetStatisticsShowEnabled() {
		return PersistentSingleton<PlayerPrefsManager>.instance.HasKey(SHOW_STATISTICS_PLAYER_PREFS);
	}
	public const string SAVE_ID_STATISTICS_STATE = "StatisticsManager.StatisticsState";

	/// <summary>
	/// _state is the saved part; _currentState is rebuilt each session from the managers and enters
	/// _state only when the game is beaten.
	/// </summary>
	private StatisticsState _state;
	private RunState _currentState;

	public RunState CurrentRunState {
		get {
			return _currentState;
		}
	}

	public RunState FirstRunState {
		get {
			// Until a run has been beaten, both First and Last fall back to the live current run,
			// so callers always get a value.
			return _state.finishedFirstRun ? _state.firstRunState : CurrentRunState;
		}
	}

	public RunState LastRunState {
		get {
			return _state.finishedFirstRun ? _state.lastRunState : CurrentRunState;
		}
	}

	/// <summary>
	/// Returns struct copies, so changing the result does not touch the manager; an enum value
	/// outside the three cases falls back to the current run.
	/// </summary>
	public RunState GetRun(RunType type) {
		switch (type) {
			case RunType.Current:
				return _currentState;
			case RunType.First:
				return FirstRunState;
			case RunType.Last:
				return LastRunState;
		}
		return _currentState;
	}

	protected override void Awake() {
		if (onStatisticsShowEnabledChanged == null) {
			onStatisticsShowEnabledChanged = new BoolEvent();
		}

		base.Awake();
		// Loading here, before any Start runs, lets the First and Last runs reflect saved data
		// from the first frame.
		GetState();
    }

	void Start() {
		if (PersistentSingleton<GameManager>.instance) {
            PersistentSingleton<GameManager>.instance.OnGameBeaten.AddListener(OnGameBeaten);
		}

		if (PersistentSingleton<MapManager>.instance != null) {
			PersistentSingleton<MapManager>.instance.map.onMapStateUpdated.AddListener(OnMapStateUpdated);
		}

        if(PersistentSingleton<PowerupManager>.instance) {
            PersistentSingleton<PowerupManager>.instance.onPowerupUnlock += OnPowerupManagerUpdated;
        }

        // Called directly so chest and scene counts are filled at startup even without a later
        // notification; each handler returns early if its manager is absent.
        OnPowerupManagerUpdated();

        OnMapStateUpdated();
		StatisticsShowEnabledChanged(GetStatisticsShowEnabled());
	}

    void OnDestroy() {
		if (PersistentSingleton<PowerupManager>.instance) {
            // Removes the delegate so PowerupManager stops calling into this destroyed object.
            PersistentSingleton<PowerupManager>.instance.onPowerupUnlock -= OnPowerupManagerUpdated;
        }
    }



    void GetState()
    {
        if (PersistentSingleton<SaveManager>.instance && PersistentSingleton<SaveManager>.instance.Has(SAVE_ID_STATISTICS_STATE))
        {
            // The cast needs the stored object to be a StatisticsState; any other type throws
            // InvalidCastException.
            _state = (StatisticsState)PersistentSingleton<SaveManager>.instance.Get(SAVE_ID_STATISTICS_STATE);
        }
        else
        {
            _state = new StatisticsState();
        }
    }

    void StateUpdated()
    {
        // Persists only _state; the live current run is not written here.
        PersistentSingleton<SaveManager>.instance.Set(SAVE_ID_STATISTICS_STATE, _state, false);
        onStatisticsChanged.Invoke();
    }

    void Update() {
		if (!PersistentSingleton<GameManager>.instance) {
			return;
		}

		// Overwrites rather than adds, so time always mirrors the GameManager's total.
		_currentState.time = PersistentSingleton<GameManager>.instance.GetCurrentTimePlayedFloat();
	}

	void StatisticsShowEnabledChanged(bool val) {
		if (onStatisticsShowEnabledChanged != null) {
			onStatisticsShowEnabledChanged.Invoke(val);
		}
	}

	/// <summary>
	/// Default parameters let Start call it with no arguments while it still fits the
	/// onPowerupUnlock delegate; the arguments are ignored.
	/// </summary>
	void OnPowerupManagerUpdated(StoryEvent type = StoryEvent.None, int quantity = 0) {
	    if (!PersistentSingleton<PowerupManager>.instance) {
	        return;
	    }

		_currentState.SetChests(
			PersistentSingleton<PowerupManager>.instance.GetCurrentChests(),
			PersistentSingleton<PowerupManager>.instance.GetMaxChests()
		);

		StateUpdated();
	}

	void OnMapStateUpdated() {
		if (!PersistentSingleton<MapManager>.instance) {
			return;
		}

		_currentState.SetScenes(
			PersistentSingleton<MapManager>.instance.map.GetNScenesDiscovered(),
			PersistentSingleton<MapManager>.instance.map.GetDiscoverableScenesCount()
		);

		StateUpdated();
	}

	void OnGameBeaten() {
		// The first-run snapshot is taken once; if the game is beaten twice, firstRunState keeps
		// the first run and lastRunState gets the second.
		if (!_state.finishedFirstRun) {
			_state.finishedFirstRun = true;
			_state.firstRunState = _currentState;
		}

		_state.lastRunState = _currentState;
		StateUpdated();
	}
}
