using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using SmartLocalization;
using DG.Tweening;
using Dandara;
using Dandara.Audio;
using Rewired;
using Dandara.Analytics;
using PlatformerAction = RewiredConsts.Action;
using PlatformerActionCategory = RewiredConsts.Category;

public class GameManager : PersistentSingleton<GameManager>
{
    public const string PLAYER_BEAT_GAME_PLAYERPREF_ID = "GameBeaten";
    public static void SetPlayerBeatTheGame()
    {
        PlayerPrefsManager.instance.SetInt(PLAYER_BEAT_GAME_PLAYERPREF_ID, 1);
    }

    public static bool GetPlayerBeatTheGame()
    {
        return PlayerPrefsManager.instance.HasKey(PLAYER_BEAT_GAME_PLAYERPREF_ID);
    }

    public event PausedStateChange OnPausedStateChange;
    public event BaseCampChange OnBaseCampChange;
    public event DelOnSceneVisible OnSceneVisible;
    public event DelGameOver OnGameOverBlackScreen;

    [Serializable]
    public struct GameState
    {
        public string currentRoomNameID;

        public string currentScene;
        public SpawnID currentSpawnID;
        public string lastScene;
        public string baseCampScene;
        public float playedTime;
    }

    public const string SAVE_ID_GAME_STATE = "GameManager.GameState";

    public delegate void PausedStateChange(bool isPaused);
    public delegate void BaseCampChange();
    public delegate void DelOnSceneVisible();
    public delegate void DelGameOver();

    public UnityEvent OnGameBeaten;

    public Canvas blackScreenPrefab;
    public GameObject[] objectsToDeleteOnQuit;

    [Tooltip("All Damage Changers should check this out before trying to find a HealthContainer to damage in it's trigger.")]
    public LayerMask objectsThatNeverTakeDamage;

    public static bool gameHasStarted = false;

    private GameState _gameState;
    private PlayerController _player;
    private Tweener _timeScaleTweener;
    private float _unpausedTimeScale;
    private bool _isPaused;
    [Space(10)]
    public bool hideCursor;

    public void Start()
    {
        gameHasStarted = true;
        GetState();
        if (_gameState.currentScene != string.Empty)
        {
            GetPlayer().Lock("GameStart", true, true);
            ChangeRoom(_gameState.lastScene, _gameState.currentScene, _gameState.currentSpawnID, ScreenTransitionManager.TransitionStyle.Door, true);
        }
        GetPlayer().RewiredPlayer.AddInputEventDelegate(OnPauseAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)PlatformerAction.Pause);
        GetPlayer().RewiredPlayer.AddInputEventDelegate(OnUnpauseAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)PlatformerAction.Unpause);
    }

    void OnDestroy()
    {
        _player.RewiredPlayer.RemoveInputEventDelegate(OnPauseAction);
        _player.RewiredPlayer.RemoveInputEventDelegate(OnUnpauseAction);
    }

    void OnPauseAction(InputActionEventData data)
    {
        Pause();
    }

    void OnUnpauseAction(InputActionEventData data)
    {
        Unpause();
    }

    public void Update()
    {
        if (gameHasStarted && !IsPaused())
        {
            _gameState.playedTime += Time.unscaledDeltaTime;
        }
    }

    private void GetState()
    {
        _gameState = new GameState();
        string scene = string.Empty;
        if (MapManager.instance != null)
        {
            scene = MapManager.instance.map.initialRoom.GetMainScene();
        }
        SpawnID spawnID = SpawnID.Camp;

        _gameState.baseCampScene = _gameState.currentScene = _gameState.lastScene = scene;
        _gameState.currentSpawnID = spawnID;

        if (SaveManager.instance.Has(SAVE_ID_GAME_STATE))
        {
            _gameState = (GameState)SaveManager.instance.Get(SAVE_ID_GAME_STATE);
            CallAnalyticsSend();
        }
    }

    private void CallGameSave()
    {
        SaveManager.instance.Set(SAVE_ID_GAME_STATE, _gameState);
        SaveManager.instance.Save();
    }

    private void CallAnalyticsSend()
    {
        Debug.Log("[GAME MANAGER] Calling ANALYTICS, man!");
        AnalyticsManager.instance.PostAllSendables();
    }

    /// <summary>
    /// do not edit
    /// </summary>
    /// <returns>The current spawn point.</returns>
    public SpawnID GetCurrentSpawnPoint()
    {
        return _gameState.currentSpawnID;
    }

    /// <summary>
    /// do not edit
    /// </summary>
    /// <returns>The current scene.</returns>
    public string GetCurrentScene()
    {
        return _gameState.currentScene;
    }

    public void PlayerDied(bool stillHasLives)
    {
        if (stillHasLives)
        {
            _player.ConsumeLife();
            ChangeRoom(_gameState.lastScene, _gameState.currentScene, _gameState.currentSpawnID, ScreenTransitionManager.TransitionStyle.Dead);
        }
        else
        {
            ChangeRoom(_gameState.baseCampScene, SpawnID.Camp, ScreenTransitionManager.TransitionStyle.GameOver);
        }
        PlaythroughOnlySaver.ClearRecords();
        _player.LoseAllMoney();
    }


    #region Player-related functions
    public PlayerController GetPlayer()
    {
        if (_player == null)
        {
            GameObject goPlayer = GameObject.FindGameObjectWithTag("Player");
            if (goPlayer != null)
                _player = goPlayer.GetComponent<PlayerController>();
        }
        if (_player == null)
        {
            Debug.LogError("Ops! There should be a player tagged as Player and a Platformer component on it!");
        }

        return _player;
    }

    /// <summary>
    /// Directly ask the Abilities to refill ammo instantly.
    /// </summary>
    /// <param name="amount">Amount.</param>
    public void RefillAmmo(float amount)
    {
        PlayerController player = GetPlayer();
        if (player != null)
        {
            player.RefillAmmo(amount);
        }
    }

    public int AddMoney(int amount)
    {
        PlayerController player = GetPlayer();
        if (player != null)
        {
            return player.AddMoney(amount);
        }

        return -1;
    }

    #endregion

    #region Screen Transition
    public void ChangeRoom(string sceneToGo, SpawnID spawnID, ScreenTransitionManager.TransitionStyle style = ScreenTransitionManager.TransitionStyle.Door, bool saveNextRoom = true)
    {
        _gameState.lastScene = _gameState.currentScene;
        _gameState.currentScene = sceneToGo;
        _gameState.currentSpawnID = spawnID;
        MapRoom room = MapManager.instance.map.ChangingToScene(sceneToGo);
        if (room != null)
        {
            _gameState.currentRoomNameID = room.GetRoomNameID();
        }

        if (spawnID == SpawnID.Camp && sceneToGo != _gameState.baseCampScene)
        {
            SaveSceneAsBaseCamp(sceneToGo);
        }

        Transition.DelTransitionEvent transitionEvent = OnTransitionBlackScreen;
        if (style == ScreenTransitionManager.TransitionStyle.GameOver && OnGameOverBlackScreen != null)
        {
            transitionEvent += delegate ()
            {
                OnGameOverBlackScreen();
            };
        }
        if (saveNextRoom)
        {
            ScreenTransitionManager.instance.Transition(sceneToGo, style, transitionEvent, OnTransitionEnded);
        }
        else
        {
            ScreenTransitionManager.instance.Transition(sceneToGo, style, null, OnTransitionEnded);
        }
    }

    public void ChangeRoom(string sceneToComeFrom, string sceneToGo, SpawnID spawnID, ScreenTransitionManager.TransitionStyle style = ScreenTransitionManager.TransitionStyle.Door, bool saveNextRoom = true)
    {
        _gameState.currentScene = sceneToComeFrom;
        ChangeRoom(sceneToGo, spawnID, style, saveNextRoom);
    }

    private void OnTransitionBlackScreen()
    {
        CallGameSave();
    }

    private void OnTransitionEnded()
    {
        if (OnSceneVisible != null)
        {
            OnSceneVisible();
        }

        CallAnalyticsSend();
    }
    #endregion

    public void SaveSceneAsBaseCamp(string scene)
    {
        _gameState.baseCampScene = scene;
    }

    public void SetBaseCampRoom()
    {
        SaveSceneAsBaseCamp(_gameState.currentScene);
        if (SoundFXManager.instance != null)
        {
            SoundFXManager.instance.PlaySound(UISoundID.Rise_Flag);
        }

        if (OnBaseCampChange != null)
        {
            OnBaseCampChange();
        }
    }

    #region Save Management
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Pause();
        }
    }

    public void OnApplicationQuit()
    {
        CallGameSave();
    }

    public string GetLastScene()
    {
        return _gameState.lastScene;
    }

    public string GetBaseCampScene()
    {
        return _gameState.baseCampScene;
    }

    public bool IsInBaseCampRoom()
    {
        return (_gameState.baseCampScene == _gameState.currentScene);
    }
    #endregion

    #region Return To The Outside Area
    void BackToMenuPreparation(bool destroyObjects, bool shouldSave)
    {
        if (shouldSave)
        {
            CallGameSave();
        }
        Unpause();
        Time.timeScale = 1f;
        AudioManager.instance.TransitionToNormal();
    }


    void TransitionToMenuScene(string sceneName)
    {
        MusicManager.instance.ChangeMusic(MusicID.Nothing);

        if (ScreenTransitionManager.instance)
        {
            ScreenTransitionManager.instance.Transition(sceneName, ScreenTransitionManager.TransitionStyle.Door, delegate ()
                {
                    GameObject.Instantiate(blackScreenPrefab);
                    DestroyEveryPersistentObject(false);
                },
                null);
        }
        else
        {
            GameObject.Instantiate(blackScreenPrefab);
            DestroyEveryPersistentObject(true);
            SceneManager.LoadScene(sceneName);
        }
    }

    public void BeatTheGame()
    {
        SetPlayerBeatTheGame();
        StoryManager.instance.UnlockEvent(StoryEvent.Ended);
        OnGameBeaten.Invoke();
    }

    public void LeaveToMenu(bool shouldSave)
    {
        BackToMenuPreparation(false, shouldSave);
        TransitionToMenuScene("MainMenu");
    }

    public void LeaveToTitleScreen(bool shouldSave)
    {
        BackToMenuPreparation(false, shouldSave);
        TransitionToMenuScene("MainMenu");
    }

    public void DestroyEveryPersistentObject(bool immediate = true)
    {
        foreach (GameObject go in objectsToDeleteOnQuit)
        {
            if (immediate)
            {
                GameObject.DestroyImmediate(go);
            }
            else
            {
                GameObject.Destroy(go);
            }
        }

        if (gameObject != null)
        {
            if (immediate)
            {
                GameObject.DestroyImmediate(gameObject);
            }
            else
            {
                GameObject.Destroy(gameObject);
            }
        }
    }
    #endregion

    #region Pause Methods
    [Button]
    public void Pause()
    {
        if (IsPaused()) return;

        AudioListener.pause = true;
        _player.Lock("Pause", false, false);
        AudioManager.instance.TransitionToPause();
        SoundFXManager.instance.PlaySound(UISoundID.Pause);
        CallGameSave();
        CallAnalyticsSend();
        if (_timeScaleTweener != null)
            _timeScaleTweener.Pause();
        _unpausedTimeScale = Time.timeScale;
        Time.timeScale = 0f;
        _isPaused = true;
        if (OnPausedStateChange != null) OnPausedStateChange(IsPaused());
        RewiredCategoryAndLayoutManager.instance.SetMapsEnabled(true, (int)PlatformerActionCategory.MenuPause);
        RewiredCategoryAndLayoutManager.instance.SetMapsEnabled(true, (int)PlatformerActionCategory.MenuMap);
    }

    [Button]
    public void Unpause()
    {
        if (!IsPaused()) return;
        AudioListener.pause = false;
        RewiredCategoryAndLayoutManager.instance.SetMapsEnabled(false, (int)PlatformerActionCategory.MenuPause);
        RewiredCategoryAndLayoutManager.instance.SetMapsEnabled(false, (int)PlatformerActionCategory.MenuMap);
        AudioManager.instance.TransitionToUnpause();
        SoundFXManager.instance.PlaySound(UISoundID.Unpause);
        Time.timeScale = _unpausedTimeScale;
        if (_timeScaleTweener != null)
            _timeScaleTweener.Play();
        _isPaused = false;
        if (OnPausedStateChange != null) OnPausedStateChange(IsPaused());
        _player.Unlock("Pause");
    }

    public bool IsPaused()
    {
        return _isPaused;
    }

    /// <summary>
    /// Changes the time scale.
    /// </summary>
    /// <param name="timeScale">Time scale.</param>
    /// <param name="timeToAchieveTimeScale">Time to achieve time scale.</param>
    public void SetTimeScale(float timeScale, float timeToAchieveTimeScale = 0f)
    {
        if (IsPaused())
        {
            Debug.LogError("Trying to change time scale during pause NO NO NO NO!!!");
            return;
        }

        if (_timeScaleTweener != null)
            _timeScaleTweener.Kill();

        if (timeToAchieveTimeScale <= 0f)
        {
            Time.timeScale = timeScale;
        }
        else
        {
            _timeScaleTweener = DOTween.To(() => Time.timeScale, x => Time.timeScale = x, timeScale, timeToAchieveTimeScale);
        }
    }

    public void SetBackToRegularTimeScale(float timeToAchieveTimeScale = 0f)
    {
        SetTimeScale(1f, timeToAchieveTimeScale);
    }
    #endregion

    public void SetCampAsSpawnPoint()
    {
        _gameState.currentSpawnID = SpawnID.Camp;
    }

    #region HUD
    public string GetCurrentTimePlayed()
    {
        TimeSpan timePlayed = TimeSpan.FromSeconds(_gameState.playedTime);
        
        return timePlayed.ToString();
    }

    public float GetCurrentTimePlayedFloat()
    {
        return _gameState.playedTime;
    }
    #endregion
}
