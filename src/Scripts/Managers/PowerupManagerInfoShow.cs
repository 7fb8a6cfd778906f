/*
 * Shows the player's current level and the next purchase price, tinting the price when the player
 * can't afford it. It refreshes on every money change and every manager update, subscribing in
 * OnEnable and unsubscribing in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerupManagerInfoShow : MonoBehaviour
{
  public UnityEngine.UI.Text currentLevel;
  public UnityEngine.UI.Text nextLevelPrice;
  public UnityEngine.UI.Shadow nextLevelPriceShadow;

  /// <summary>
  /// Captured in Awake so the affordable colors can be restored after the unable-to-buy tint.
  /// </summary>
  private Color _nextLevelPriceDefaultColor;
  private Color _nextLevelPriceShadowDefaultColor;
  public Color unnableToBuyColor = Color.red;
  public Color unnableToBuyShadowColor = Color.black;

  public void Awake()
  {
    if (nextLevelPrice != null)
      _nextLevelPriceDefaultColor = nextLevelPrice.color;

    if (nextLevelPriceShadow != null)
      _nextLevelPriceShadowDefaultColor = nextLevelPriceShadow.effectColor;
  }

  public void OnEnable()
  {
    PersistentSingleton<GameManager>.instance.GetPlayer().OnMoneyChange += UpdateBuyInfo;
    PersistentSingleton<PowerupManager>.instance.onPowerupManagerUpdated += UpdateInfo;
    UpdateInfo();
  }

  public void OnDisable()
  {
    PersistentSingleton<GameManager>.instance.GetPlayer().OnMoneyChange -= UpdateBuyInfo;
    PersistentSingleton<PowerupManager>.instance.onPowerupManagerUpdated -= UpdateInfo;
  }

  /// <summary>
  /// The money argument is ignored: affordability and price are queried from PowerupManager, so it
  /// also works as the handler for updates that carry no money value.
  /// </summary>
  private void UpdateBuyInfo(int playerMoney)
  {
    if (currentLevel != null)
    {
      currentLevel.text = string.Empty + PersistentSingleton<PowerupManager>.instance.GetCurrentPlayerLevel();
    }

    if (nextLevelPrice != null)
    {
      if (!PersistentSingleton<PowerupManager>.instance.HasMoneyForNextPowerup()) {
        nextLevelPrice.color = unnableToBuyColor;
        nextLevelPriceShadow.effectColor = unnableToBuyShadowColor;
      }
      else {
        nextLevelPrice.color = _nextLevelPriceDefaultColor;
        nextLevelPriceShadow.effectColor = _nextLevelPriceShadowDefaultColor;
      }

      nextLevelPrice.text = string.Empty + PersistentSingleton<PowerupManager>.instance.PowerupPrice();
    }
  }

  private void UpdateInfo()
  {
    UpdateBuyInfo(PersistentSingleton<GameManager>.instance.GetPlayer().GetCurrentMoney());
  }
}
