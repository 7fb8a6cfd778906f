/*
 * Holds the inspector references and translation IDs for a powerup purchase panel: title, buy
 * button and its text, and a container of division switchables.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PowerupPurchaseShow : MonoBehaviour
{
  public StoryEvent powerupEvent;

  public Text powerupTitle;
  public GreyableButton buyButton;
  public RectTransform divisionsContainer;
  public Switchable divisionPrefab;
  public Text buyButtonText;

  [TranslationID]
  public string buyTextNormal;
  [TranslationID]
  public string buyTextLevel;
  [TranslationID]
  public string buyTextMax;

  private List<Switchable> _divisions;
}
