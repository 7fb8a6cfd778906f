/*
 * Credits the inherited amount straight to the player, and does nothing when there is no player.
 */
using UnityEngine;

public class MoneyDropInstantGet : MoneyDrop {
    protected override void GetMoney() {
        var p = PersistentSingleton<GameManager>.instance.GetPlayer();
        if(p != null) {
            p.AddMoney(amount);
        }
    }
}
