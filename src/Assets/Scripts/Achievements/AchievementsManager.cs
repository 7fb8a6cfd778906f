/*
 * Turns game, player, statistics and story events into AchievementInGameID values and broadcasts
 * them through onAchievementUnlock. Start subscribes to each manager found at that moment, caches
 * the player, and then runs one statistics check. Handlers keep no record of earlier unlocks. The
 * same ID is invoked again whenever its condition is checked and met. trophyLookups holds a
 * separate integer for every ID except None.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementsManager : PersistentSingleton<AchievementsManager> {

	#region Achievement in game ID

	/// <summary>
	/// The enum values are not consecutive, so they cannot be used as the lookup integers. None has
	/// no entry in trophyLookups.
	/// </summary>
	public enum AchievementInGameID
	{
		None = 0,
		// Story
		h_Scene_Crib = 1,
		h_Story_Finished = 20,
		h_Story_Stone_Creation = 21, 
		h_Story_Stone_Remembrance = 22,
		h_Story_Stone_Intention = 23,
		h_Story_Stone_Dreams = 24,
		h_Story_Boss_Augustus = 30,
		h_Story_Boss_Belia = 31,
		h_Story_Boss_Eldar = 32,
		// End game stats
		Chest_100 = 40,
		Map_100 = 50,
		Finish_All_100 = 60,
		Finish_Chest_High	= 61,
		Finish_Chest_Low	= 62,
		Finish_Map_Low		= 63,
		Time_Dev 			= 70,
		Time_Fast 			= 71,
		Salt_Carry_1		= 80,
		Salt_Carry_2		= 81,
		Salt_Carry_3		= 82 
	}

	// Mapping InG ID to our database.
	public static Dictionary<AchievementInGameID, int> trophyLookups = new Dictionary<AchievementInGameID, int>()
	{
		{ AchievementInGameID.h_Scene_Crib, 1 },
		{ AchievementInGameID.h_Story_Finished, 2 },
		{ AchievementInGameID.h_Story_Stone_Creation, 3 },
		{ AchievementInGameID.h_Story_Stone_Remembrance, 4 },
		{ AchievementInGameID.h_Story_Stone_Intention, 5},
		{ AchievementInGameID.h_Story_Stone_Dreams, 6 },
		{ AchievementInGameID.h_Story_Boss_Augustus, 7 },
		{ AchievementInGameID.h_Story_Boss_Belia, 8 },
		{ AchievementInGameID.h_Story_Boss_Eldar, 9 },
		{ AchievementInGameID.Chest_100, 10 },
		{ AchievementInGameID.Map_100, 11 },
		{ AchievementInGameID.Finish_All_100, 12 },
		{ AchievementInGameID.Finish_Chest_High, 13 },
		{ AchievementInGameID.Finish_Chest_Low, 14 },
		{ AchievementInGameID.Finish_Map_Low, 15 },
		{ AchievementInGameID.Time_Dev, 16 },
		{ AchievementInGameID.Time_Fast, 17 },
		{ AchievementInGameID.Salt_Carry_1, 18 },
		{ AchievementInGameID.Salt_Carry_2, 19 },
		{ AchievementInGameID.Salt_Carry_3, 20 }
	};

	#endregion

	/// <summary>
	/// A UnityEvent that carries the unlocked ID, marked serializable so listeners can be wired in
	/// the inspector.
	/// </summary>
	[System.Serializable]
	public class AchievementEvent : UnityEngine.Events.UnityEvent<AchievementInGameID>
	{
		
	}
	/// <summary>
	/// Invoked once for each check that passes, with no memory of earlier unlocks, so subscribers
	/// may receive the same ID many times.
	/// </summary>
	public AchievementEvent onAchievementUnlock;

	// Story

	[SceneInfo]
	public string sceneCrib;

	// Chests and map
	PlayerController _player;
	/// <summary>
	/// End-of-game thresholds compared with the run's ratios: ChestsRatio at least chestHigh,
	/// ChestsRatio at most chestLow, and ScenesRatio at most mapLow.
	/// </summary>
	public float chestHigh = 0.75f;
	public float chestLow = 0.2f;
	public float mapLow = 0.5f;
	/// <summary>
	/// Run time must be strictly below each limit. With these defaults, any time under timeDev is
	/// also under timeFast, so both fire.
	/// </summary>
	public float timeDev = 3600; // 1h
	public float timeFast = 5000;

	// Salt
	public int saltCarry1 = 20000;
	public int saltCarry2 = 50000;
	public int saltCarry3 = 100000;

	protected override void Awake()
	{
		// Created here if the inspector left it unset, so the Invoke calls in every handler have a
		// target.
		if (onAchievementUnlock == null)
		{
			onAchievementUnlock = new AchievementEvent();
		}

		base.Awake();
	}


	void Start () 
	{
		// Each manager is looked up only once, in Start. A manager that does not exist yet is
		// never subscribed to.
		if (GameManager.instance)
		{
			GameManager.instance.OnGameBeaten.AddListener( OnGameBeaten );			
			GameManager.instance.OnSceneVisible += OnSceneVisible;
			// The player is cached so OnDestroy can unsubscribe from the same instance.
			_player = GameManager.instance.GetPlayer();

			if( _player)
			{
				_player.OnMoneyChange += OnMoneyChange;
			}
			
		}

		// STATS EVENTS
		if (StatisticsManager.instance != null)
			StatisticsManager.instance.onStatisticsChanged.AddListener( OnStatisticsChange );

		if (StoryManager.instance)
		{
			StoryManager.instance.OnEventUnlocked += OnStoryEventUnlocked;
		}
		
		// Evaluates the current statistics once, because a ratio completed before this
		// subscription raised no event.
		OnStatisticsChange();
	}

	void OnDestroy()
	{
		if (GameManager.instance)
		{
			GameManager.instance.OnSceneVisible -= OnSceneVisible;
		}

		if( _player)
		{
			_player.OnMoneyChange -= OnMoneyChange;
		}

		if (StoryManager.instance)
		{
			StoryManager.instance.OnEventUnlocked -= OnStoryEventUnlocked;
		}
	}

	void OnSceneVisible()
	{
		if(!GameManager.instance)
			return;
		// CompareTo returns 0 only when the current scene name matches sceneCrib.
		if(sceneCrib.CompareTo(GameManager.instance.GetCurrentScene()) == 0)
		{
			onAchievementUnlock.Invoke(AchievementInGameID.h_Scene_Crib);
		}
	}

	void OnStoryEventUnlocked(StoryEvent e)
	{
		// Each check is independent and unmatched events are ignored. Boss_Kill_1, Boss_Kill_2 and
		// Boss_Kill_6 are the only boss events mapped.
		if (e == StoryEvent.Ended)
		{
			onAchievementUnlock.Invoke(AchievementInGameID.h_Story_Finished);
		}

		if (e == StoryEvent.PU_Stone_Creation)
		{
			onAchievementUnlock.Invoke(AchievementInGameID.h_Story_Stone_Creation);
		}
		if (e == StoryEvent.PU_Stone_Remembrance)
		{
			onAchievementUnlock.Invoke(AchievementInGameID.h_Story_Stone_Remembrance);
		}
		if (e == StoryEvent.PU_Stone_Intention)
		{
			onAchievementUnlock.Invoke(AchievementInGameID.h_Story_Stone_Intention);
		}
		if (e == StoryEvent.PU_Stone_Dreams)
		{
			onAchievementUnlock.Invoke(AchievementInGameID.h_Story_Stone_Dreams);
		}
		if (e == StoryEvent.Boss_Kill_1)
		{
			onAchievementUnlock.Invoke(AchievementInGameID.h_Story_Boss_Augustus);
		}

		if (e == StoryEvent.Boss_Kill_2)
		{
			onAchievementUnlock.Invoke(AchievementInGameID.h_Story_Boss_Belia);
		}
		
		if (e == StoryEvent.Boss_Kill_6)
		{
			onAchievementUnlock.Invoke(AchievementInGameID.h_Story_Boss_Eldar);
		}

	}

	void OnStatisticsChange()
	{
		if(!StatisticsManager.instance)
			return;

		StatisticsManager.RunState playerdata = StatisticsManager.instance.CurrentRunState;
		
		// A ratio of 1 or more counts as complete. This runs on every statistics change, so the ID
		// is sent again on each change after completion.
		if( playerdata.ChestsRatio >= 1)
		{
			onAchievementUnlock.Invoke(AchievementInGameID.Chest_100);
		}
		if( playerdata.ScenesRatio >= 1)
		{
			onAchievementUnlock.Invoke(AchievementInGameID.Map_100);
		} 
	}

	void OnGameBeaten()
	{
		if(StatisticsManager.instance)
		{
			StatisticsManager.RunState playerdata = StatisticsManager.instance.CurrentRunState;
			// Several IDs can fire together. For example, ChestsRatio 0.8 and ScenesRatio 0.4
			// yield Finish_Chest_High (0.8 ≥ 0.75) and Finish_Map_Low (0.4 ≤ 0.5).
			if( playerdata.ChestsRatio >= 1 && playerdata.ScenesRatio >= 1 )
			{
				onAchievementUnlock.Invoke(AchievementInGameID.Finish_All_100);
			}
			if( playerdata.ChestsRatio >= chestHigh )
			{
				onAchievementUnlock.Invoke(AchievementInGameID.Finish_Chest_High);
			}
			if( playerdata.ChestsRatio <= chestLow )
			{
				onAchievementUnlock.Invoke(AchievementInGameID.Finish_Chest_Low);
			}
			if( playerdata.ScenesRatio <= mapLow )
			{
				onAchievementUnlock.Invoke(AchievementInGameID.Finish_Map_Low);
			}	

			// Example: a time of 3000 unlocks both Time_Dev and Time_Fast, while 4000 unlocks only
			// Time_Fast.
			if( playerdata.time < timeDev )
			{
				onAchievementUnlock.Invoke(AchievementInGameID.Time_Dev);
			} 
			if( playerdata.time < timeFast)
			{
				onAchievementUnlock.Invoke(AchievementInGameID.Time_Fast);
			}
		}
	}

	void OnMoneyChange(int money)
	{
		// Tiers are cumulative and stop at the first one not reached. Money of 60000 fires
		// Salt_Carry_1 and Salt_Carry_2, then returns before the third check. Every money change
		// at or above a tier fires that tier again.
		if( money >= saltCarry1)
		{
			onAchievementUnlock.Invoke(AchievementInGameID.Salt_Carry_1);
		} else return;
		if( money >= saltCarry2)
		{
			onAchievementUnlock.Invoke(AchievementInGameID.Salt_Carry_2);
		}else return;
		if( money >= saltCarry3)
		{
			onAchievementUnlock.Invoke(AchievementInGameID.Salt_Carry_3);
		}
	}
}
