/*
 * Raises OnNext whenever the player presses the dialogue advance action while this component is
 * enabled. OnEnable fetches the player from the game manager, subscribes to action 37, locks the
 * player and enables map category 9. OnDisable undoes each step, under the same lock key.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Scene that can be controlled by an animator or using the attached methods.
/// </summary>
public class GeneralDialogueController : MonoBehaviour {
    public UnityEvent OnNext;

    /// <summary>
    /// Stays null when no game manager exists, and then enabling and disabling do nothing.
    /// </summary>
    private PlayerController _player;

    private void OnEnable() {
        if (PersistentSingleton<GameManager>.instance != null) {
            _player = PersistentSingleton<GameManager>.instance.GetPlayer();
        }
        if (_player != null) {
            _player.RewiredPlayer.AddInputEventDelegate(OnNextDialoguePressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 37);
            _player.Lock("GeneralDialogueController", true, true);
            PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(true, 9);
        }
    }

    private void OnDisable() {
        if (_player != null) {
            _player.RewiredPlayer.RemoveInputEventDelegate(OnNextDialoguePressed);
            _player.Unlock("GeneralDialogueController");
            PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(false, 9);
        }
    }

    [Button]
    public void Next() {
        OnNext.Invoke();
    }

    private void OnNextDialoguePressed(InputActionEventData data) {
        Next();
    }

}
