/*
 * Character info panel for a powerup, with a buy button and a progress bar. It resolves the
 * powerup from the character's story event. It refreshes whenever money changes or PowerupManager
 * reports an update, greying the button when the next purchase isn't possible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Dandara.Input;

public class PowerupShow : CharacterInfoShow
{
  [Header("Powerup stuff")]
  public bool onlyGamepadButton;
  public Button button;

  public GameObject canPurchaseObject;
  public GameObject maxedObject;

  private Powerup _powerup;

  public PowerupBar powerupBar;

  #region Unity and update functions
  public void OnEnable()
  {
    PersistentSingleton<GameManager>.instance.GetPlayer().OnMoneyChange += OnMoneyChange;
    PersistentSingleton<PowerupManager>.instance.onPowerupManagerUpdated += ResetInfo;

    if (button != null)
      button.onClick.AddListener(OnBuy);

    base.OnEnable();
  }

  public void OnDisable()
  {
    PersistentSingleton<GameManager>.instance.GetPlayer().OnMoneyChange -= OnMoneyChange;
    PersistentSingleton<PowerupManager>.instance.onPowerupManagerUpdated -= ResetInfo;

    if (button != null)
      button.onClick.RemoveListener(OnBuy);
  }
  #endregion

  /// <summary>
  /// A null character is ignored. The bar is sized to the powerup's maximum count before the base
  /// class applies the character.
  /// </summary>
  public override void SetCharacter(DialogueSystem.DialogueCharacter c)
  {
    if (c == null)
      return;

    _powerup = PersistentSingleton<PowerupManager>.instance.GetPowerup(c.storyEvent);
    if (_powerup == null)
    {
      Debug.LogError("Character given to Pwerup Show is not a powerup: " + c);
    }

    if (powerupBar != null)
      powerupBar.SetSize(_powerup.MaxCount());

    base.SetCharacter(c);
  }

  #region Updates
  /// <summary>
  /// Buying requires the powerup to be already unlocked. With onlyGamepadButton set, clicks count
  /// only in gamepad input mode.
  /// </summary>
  void OnBuy()
  {
    if (!_powerup.IsUnlocked())
      return;

    if (!onlyGamepadButton || InputModeManager.instance.Mode == InputModeManager.InputMode.Gamepad)
      PersistentSingleton<PowerupManager>.instance.PurchasePowerup(_powerup);
  }

  /// <summary>
  /// The button is disabled when the player can't afford the next purchase or the powerup can't
  /// unlock any further. Only the second case switches from the purchasable object to the maxed
  /// one.
  /// </summary>
  protected override void ResetInfo()
  {
    base.ResetInfo();

    if (_powerup == null)
    {
      Debug.Log("Powerup is null in this powerup show");
      return;
    }

    if (powerupBar != null)
      powerupBar.UpdateFillAmount(_powerup.CurrentCount());

    var current = _powerup.CurrentCount();
    var max = _powerup.MaxCount();

    var valid = true;

    if (!PersistentSingleton<PowerupManager>.instance.HasMoneyForNextPowerup())
      valid = false;

    if (!_powerup.CanUnlock())
    {
      valid = false;

      if (canPurchaseObject != null)
        canPurchaseObject.SetActive(false);
      if (maxedObject != null)
        maxedObject.SetActive(true);
    }
    else
    {
      if (canPurchaseObject != null)
        canPurchaseObject.SetActive(true);
      if (maxedObject != null)
        maxedObject.SetActive(false);
    }

    // Greying only happens when the assigned Button is a GreyableButton.
    var greyButton = button as GreyableButton;
    if (greyButton != null)
    {
      greyButton.SetGrayed(!valid);
    }
  }

  private void OnMoneyChange(int money)
  {
    ResetInfo();
  }
  #endregion
}
