/*
 * Mirrors the player's money in the HUDScore on the same object: while enabled it takes the player
 * from GameManager, follows its money-change event and pushes each amount, then unsubscribes on
 * disable.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(HUDScore))]
public class HUDMoney : MonoBehaviour {
    private HUDScore score;
    private PlayerController player;
    
    private void Awake() {
        score = GetComponent<HUDScore>();
    }

    private void OnEnable() {
        player = PersistentSingleton<GameManager>.instance.GetPlayer();
        if(player != null) {
            player.OnMoneyChange += MoneyChange;
            score.UpdateScore(player.GetCurrentMoney());
        }
    }

    /// <summary>
    /// Repeats the OnEnable update, because on the first enable OnEnable runs before Start.
    /// </summary>
    private void Start() {
        if(player != null)
            score.UpdateScore(player.GetCurrentMoney());
    }

    private void MoneyChange(int money)
    {
        score.UpdateScore(money);
    }

    private void OnDisable()
    {
        if(player != null) {
            player.OnMoneyChange -= MoneyChange;
            score.UpdateScoreImmediate(player.GetCurrentMoney());
        }
    }
}
