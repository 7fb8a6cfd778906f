/*
 * Tracks how far each powerup has been unlocked, saves that progress, and runs unlock and purchase
 * flows for the player. On first use, the saved State is loaded from SaveManager or created empty,
 * and each child Powerup is started from its entry keyed by character.storyEvent. Unlocks go
 * through one of the TryUnlock variants, which raise onPowerupUnlock. Saved changes come back
 * through SavePowerupState, which writes the whole State and raises onPowerupManagerUpdated for UI
 * listeners. The price of the next purchase follows the summed level of level-counting powerups,
 * so buying any of them raises the price of all.
 */
using UnityEngine;
using System.Collections.Generic;
using Dandara.Audio;
using System;
using DG.Tweening;

public class PowerupManager : PersistentSingleton<PowerupManager>
{
  #region STATE
  public const string SAVE_STATE_ID = "PowerupManager.State";
  public Fade buyFadeFlash;

  public CanvasGroup notEnoughMoney;

  /// <summary>
  /// Serialized as one object under SAVE_STATE_ID; the four totals below are recomputed on each
  /// read by summing only the entries stored in powerupStates, filtered by the countsAsChest or
  /// countsForLevel flag of each entry.
  /// </summary>
  [System.Serializable]
  public class State
  {
    public Dictionary<StoryEvent, Powerup.State> powerupStates;

    public int CurrentChests
    {
      get
      {
        int numOut = 0;
        foreach (var kp in powerupStates)
          if (kp.Value.countsAsChest)
            numOut += kp.Value.currentCount;
        return numOut;
      }
    }

    public int MaxChests
    {
      get
      {
        int numOut = 0;
        foreach (var kp in powerupStates)
          if (kp.Value.countsAsChest)
            numOut += kp.Value.maxCount;
        return numOut;
      }
    }

    public int CurrentPlayerLevel
    {
      get
      {
        int numOut = 0;
        foreach (var kp in powerupStates)
          if (kp.Value.countsForLevel)
            numOut += kp.Value.currentCount;
        return numOut;
      }
    }

    public int MaxPlayerLevel
    {
      get
      {
        int numOut = 0;
        foreach (var kp in powerupStates)
          if (kp.Value.countsForLevel)
            numOut += kp.Value.maxCount;
        return numOut;
      }
    }
  }

  [Space]
  [SerializeField]
  private int[] preDefinedPrices;

  [Space]
  [SerializeField]
  private DialogueSystem.DialogueController _dialogueUnlockBase;
  [SerializeField]
  private DialogueSystem.DialogueController _dialogueAlreadyUnlocked;

  [Space]
  [SerializeField, ReadOnly]
  private int numberOfChestsTotal;

  /// <summary>
  /// Null until GetState runs; most public methods call CheckIfNotInitAndInit first so they work
  /// even when another object calls them before this Awake.
  /// </summary>
  private State _state;
  /// <summary>
  /// Doubles as the "initialized" flag for CheckIfNotInitAndInit.
  /// </summary>
  private List<Powerup> powerups;
  #endregion

  #region General Functions
  /// <summary>
  /// Raised after a successful unlock with the powerup's story event and its count after the
  /// unlock.
  /// </summary>
  public delegate void DelPowerupManagerUnlock(StoryEvent type, int quantity);
  public event DelPowerupManagerUnlock onPowerupUnlock;
  public delegate void DelPowerupManagerUpdated();
  public event DelPowerupManagerUpdated onPowerupManagerUpdated;

  public float timeToMusicOff = .5f;
  public UISoundID sfxUnlockPowerup = UISoundID.Powerup_Fanfarre;
  public UISoundID sfxBuyPowerup = UISoundID.ButtonBuy;
  public UISoundID sfxNotPossibleToBuy = UISoundID.NoMoneyEnough;

  protected override void Awake()
  {
    base.Awake();
    CheckIfNotInitAndInit();
  }

  /// <summary>
  /// Lazy init keyed on powerups being null: GetState fills that list, so the dialogue listeners
  /// are added only once. Both dialogues finish in the same handler, so a pending callback runs
  /// whichever one played.
  /// </summary>
  private void CheckIfNotInitAndInit()
  {
    if (powerups == null)
    {
      GetState();

      _dialogueUnlockBase.onFinish.AddListener(PowerupUnlockShowFinished);
      _dialogueAlreadyUnlocked.onFinish.AddListener(PowerupUnlockShowFinished);
    }
  }

  private void GetState()
  {
    // A saved State whose dictionary came back null gets an empty one, so the lookups below never
    // see null.
    if (SaveManager.instance.Has(SAVE_STATE_ID))
    {
      _state = (State)SaveManager.instance.Get(SAVE_STATE_ID);
      if (_state.powerupStates == null)
        _state.powerupStates = new Dictionary<StoryEvent, Powerup.State>();
    }
    else
    {
      _state = new State();
      _state.powerupStates = new Dictionary<StoryEvent, Powerup.State>();
    }

    powerups = new List<Powerup>(transform.childCount);
    // Powerups are found as child components, so a Powerup not parented under this object is
    // unknown to the manager.
    GetComponentsInChildren(powerups);

    foreach (var p in powerups)
    {
      // A powerup without a saved entry starts from its own defaults; one with an entry resumes
      // from it.
      if (!_state.powerupStates.ContainsKey(p.character.storyEvent))
        p.StartState();
      else
        p.StartState(_state.powerupStates[p.character.storyEvent]);
    }
  }

  private void StateChanged()
  {
    // Saves the whole State object every time, not only the changed entry.
    SaveManager.instance.Set(SAVE_STATE_ID, _state, false);

    if (onPowerupManagerUpdated != null)
      onPowerupManagerUpdated();
  }

  public void SavePowerupState(Powerup powerup, Powerup.State state)
  {
    // Keyed by story event, so two powerups sharing an event overwrite each other's entry.
    _state.powerupStates[powerup.character.storyEvent] = state;
    StateChanged();
  }

  public bool IsUnlocked(Powerup powerup)
  {
    return powerup.IsUnlocked();
  }
  public bool IsUnlocked(Powerup powerup, string lockID)
  {
    return powerup.IsUnlocked(lockID);
  }

  /// <summary>
  /// Returns false for a null powerup without playing anything. When the powerup can't unlock, it
  /// still stores onFinished and plays the already-unlocked dialogue, so the caller's callback runs
  /// when that dialogue ends.
  /// </summary>
  public bool TryUnlock(Powerup powerup, string uniquePowerupID, Transform centerIn, DelPowerupUnlockFinished onFinished = null)
  {
    if (powerup == null)
    {
      Debug.LogWarning("Trying to unlock a null powerup!");
      return false;
    }

    if (powerup.CanUnlock(uniquePowerupID))
    {
      powerup.Unlock(uniquePowerupID);

      if (onPowerupUnlock != null)
        onPowerupUnlock(powerup.character.storyEvent, powerup.CurrentCount());

      UnlockPowerupShow(powerup.character, centerIn, onFinished);
      return true;
    }

    onFinishedCurrentCallback = onFinished;
    _dialogueAlreadyUnlocked.Play();
    return false;
  }

  /// <summary>
  /// Unlike TryUnlock, the success path hands onFinished to the given zoom controller instead of
  /// the unlock dialogue, and the failure path plays the already-unlocked dialogue without storing
  /// any callback.
  /// </summary>
  public bool TryUnlockCustomShow(Powerup powerup, string uniquePowerupID, DramaticZoomController customZoom, DG.Tweening.TweenCallback onFinished = null)
  {
    CheckIfNotInitAndInit();

    if (powerup == null)
    {
      Debug.LogWarning("Trying to unlock a null powerup!");
      return false;
    }

    if (powerup.CanUnlock(uniquePowerupID))
    {
      powerup.Unlock(uniquePowerupID);

      if (onPowerupUnlock != null)
        onPowerupUnlock(powerup.character.storyEvent, powerup.CurrentCount());

      customZoom.DoFunctionDuringZoom(onFinished);
      return true;
    }

    _dialogueAlreadyUnlocked.Play();
    return false;
  }

  /// <summary>
  /// No CanUnlock check or presentation: success depends only on the bool returned by Unlock, and
  /// the event is raised only then.
  /// </summary>
  public bool TryUnlockWithoutShow(Powerup powerup, string uniquePowerupID)
  {
    CheckIfNotInitAndInit();

    if (powerup.Unlock(uniquePowerupID))
    {
      if (onPowerupUnlock != null)
        onPowerupUnlock(powerup.character.storyEvent, powerup.CurrentCount());

      return true;
    }

    return false;
  }

  public bool TryUnlockWithoutShow(Powerup powerup)
  {
    CheckIfNotInitAndInit();

    if (powerup.Unlock())
    {
      if (onPowerupUnlock != null)
        onPowerupUnlock(powerup.character.storyEvent, powerup.CurrentCount());

      return true;
    }

    return false;
  }

  /// <summary>
  /// Only presents the unlock and changes no powerup state. It hides the HUD, lowers the music,
  /// zooms on centerIn, locks the player under "PowerupUnlock", and rewrites the first line of the
  /// first dialogue to show c. That dialogue must therefore hold at least one dialogue with one
  /// line.
  /// </summary>
  public void UnlockPowerupShow(DialogueSystem.DialogueCharacter c, Transform centerIn, DelPowerupUnlockFinished onFinished = null)
  {
    CheckIfNotInitAndInit();

    HUDManager.instance.HideImmediate();
    AudioManager.instance.TurnMusicDown(timeToMusicOff);
    SoundFXManager.instance.PlaySound(sfxUnlockPowerup);
    CameraMovement.instance.StartDramaticZoom(ScreenFXManager.DramaticZoomStyle.Interact, centerIn);

    var player = GameManager.instance.GetPlayer();

    player.Lock("PowerupUnlock", true);

    onFinishedCurrentCallback = onFinished;

    _dialogueUnlockBase.dialogues[0].lines[0].character = c;
    _dialogueUnlockBase.dialogues[0].lines[0].textID = c.characterInfoID;
    _dialogueUnlockBase.Play();
  }

  /// <summary>
  /// Single slot: starting a second show before the first one finishes replaces the earlier
  /// callback.
  /// </summary>
  private DelPowerupUnlockFinished onFinishedCurrentCallback;

  /// <summary>
  /// Reverses UnlockPowerupShow: it releases the "PowerupUnlock" lock and stops the zoom, then runs
  /// the stored callback before restoring the audio. The callback is cleared afterwards so it can't
  /// fire twice.
  /// </summary>
  private void PowerupUnlockShowFinished()
  {
    var player = GameManager.instance.GetPlayer();

    player.Unlock("PowerupUnlock");

    CameraMovement.instance.StopDramaticZoom();

    if (onFinishedCurrentCallback != null)
      onFinishedCurrentCallback();

    AudioManager.instance.TransitionToNormal();
    onFinishedCurrentCallback = null;
  }

  public delegate void DelPowerupUnlockFinished();

  public int GetCurrentPlayerLevel()
  {
    CheckIfNotInitAndInit();

    return _state.CurrentPlayerLevel;
  }

  public int GetCurrentPlayerMaxLevel()
  {
    CheckIfNotInitAndInit();

    return _state.MaxPlayerLevel;
  }

  public int GetCurrentChests()
  {
    CheckIfNotInitAndInit();

    return _state.CurrentChests;
  }

  public int GetMaxChests()
  {
    CheckIfNotInitAndInit();

    return _state.MaxChests;
  }

  #endregion

  #region Purchases
  /// <summary>
  /// Price coefficients used once the level passes the end of preDefinedPrices.
  /// </summary>
  [SerializeField]
  private float formulaA = 10f;
  [SerializeField]
  private float formulaB = 60f;
  [SerializeField]
  private float formulaC = 1150f;
  [SerializeField]
  private float formulaExp = 2f;

  // Returns whether we have spent the money after the unlock
  public bool PurchasePowerup(Powerup powerup)
  {
    CheckIfNotInitAndInit();

    if (HasMoneyForNextPowerup() && powerup.CanUnlock())
    {
      var player = GameManager.instance.GetPlayer();

      if (player.SpendMoney(PowerupPrice()))
      {
        powerup.Unlock();
        if (onPowerupUnlock != null)
          onPowerupUnlock(powerup.character.storyEvent, powerup.CurrentCount());
        // Resets the flash to its in color and then fades it out, giving a quick flash on each
        // purchase.
        buyFadeFlash.SetColor(buyFadeFlash.inColor);
        buyFadeFlash.FadeOut();

        if(SoundFXManager.instance != null)
        {
          SoundFXManager.instance.PlaySound(sfxBuyPowerup);
        }
        return true;
      }
    }
    else if ((!HasMoneyForNextPowerup() && !DOTween.IsTweening(notEnoughMoney)))
    {
      notEnoughMoney.DOFade(1f, .5f);
      notEnoughMoney.DOFade(0f, .3f).SetDelay(1.6f);
    }

		if(SoundFXManager.instance != null)
		{
      SoundFXManager.instance.PlaySound(sfxNotPossibleToBuy);
		}

    return false;
  }

  /// <summary>
  /// Levels inside the table use it directly; later levels use a*x^exp + b*x + c, where x counts
  /// from the table's end, truncated to int. With 5 table entries, level 7 gives x = 2 and, with
  /// the default coefficients, 10*4 + 60*2 + 1150 = 1310. Level 5 gives x = 0 and 1150.
  /// </summary>
  public int PowerupPriceForLevel(int lvl)
  {
    CheckIfNotInitAndInit();

    if (preDefinedPrices.Length > lvl)
      return preDefinedPrices[lvl];

    lvl -= preDefinedPrices.Length;
    return (int) (formulaA * Mathf.Pow(lvl, formulaExp) + formulaB * lvl + formulaC);
  }

  public int PowerupPrice()
  {
    CheckIfNotInitAndInit();

    return PowerupPriceForLevel(_state.CurrentPlayerLevel);
  }

  public bool HasMoneyForNextPowerup()
  {
    CheckIfNotInitAndInit();

    // Having exactly the price is enough.
    return PowerupPrice() <= GameManager.instance.GetPlayer().GetCurrentMoney();
  }
  #endregion

  /// <summary>
  /// Returns a new array on each call, holding only the powerups that count toward the player
  /// level.
  /// </summary>
  public Powerup[] GetPurchasablePowerups()
  {
    CheckIfNotInitAndInit();

    return powerups.FindAll(powerup => powerup.CountsForLevel()).ToArray();
  }

  /// <summary>
  /// Linear search that returns the first powerup with that story event, or null if none has it.
  /// </summary>
  public Powerup GetPowerup(StoryEvent type)
  {
    CheckIfNotInitAndInit();

    foreach (var p in powerups)
      if (p.character.storyEvent == type)
        return p;
    return null;
  }

  /// <summary>
  /// Returns 0 both for an unknown event and for a powerup with a count of 0.
  /// </summary>
  public int GetPowerupAmount(StoryEvent type)
  {
    CheckIfNotInitAndInit();

    foreach (var p in powerups)
      if (p.character.storyEvent == type)
        return p.CurrentCount();
    return 0;
  }

  public Powerup[] GetPowerups()
  {
    CheckIfNotInitAndInit();

    return powerups.ToArray();
  }

  [Button]
  private void RecountChests()
  {
    numberOfChestsTotal = 0;

    var pups = GetComponentsInChildren<Powerup>();
    foreach (var pup in pups)
    {
      if (pup.CountsAsChest())
        numberOfChestsTotal += pup.StartingMaxCount;
    }
  }
}
