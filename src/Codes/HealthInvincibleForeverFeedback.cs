/*
 * Shows this object only while the player's health reports being invincible forever. It subscribes
 * to that change in Start and applies the current state at once, and it hides itself when there is
 * no GameManager.
 */
using UnityEngine;

public class HealthInvincibleForeverFeedback : MonoBehaviour {
    private PlayerController _player;

    void Start() {
        if (PersistentSingleton<GameManager>.instance == null) {
            gameObject.SetActive(false);
            return;
        }
        _player = PersistentSingleton<GameManager>.instance.GetPlayer();
        _player.Health.OnInvincibleForeverChange += OnInvincibleForeverChange;
        // Applies the current state immediately, because the event only reports later changes.
        OnInvincibleForeverChange(PersistentSingleton<GameManager>.instance.GetPlayer().Health.IsInvincibleForever());
    }

    void OnDestroy() {
        // Skips unsubscribing when Start returned early and never subscribed.
        if (PersistentSingleton<GameManager>.instance == null || _player == null) { return; }
        _player.Health.OnInvincibleForeverChange -= OnInvincibleForeverChange;
    }

    void OnInvincibleForeverChange(bool val) {
        // Deactivating this object does not unsubscribe it, so a later change can reactivate it.
        gameObject.SetActive(val);
    }
}
