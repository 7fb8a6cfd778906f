/*
 * Shows or hides its own GameObject according to the current input mode reported by the
 * InputModeManager singleton. It applies the mode once in Awake and again on every mode change.
 * The subscription lives from Awake to OnDestroy, so it keeps working while the object is inactive
 * and can switch the object back on.
 */
using UnityEngine;

namespace Dandara.Input {
    public class OnlyActiveOnInputMode : MonoBehaviour {

        public bool gamepad;
        public bool touch;
        public bool mouseAndKeyboard;

        void Awake() {
            if(PersistentSingleton<InputModeManager>.instance != null) {
                PersistentSingleton<InputModeManager>.instance.OnChangeInputMode += OnChangeInputMode;
                // Applies the current mode immediately, because the event fires only on later
                // changes.
                OnChangeInputMode(PersistentSingleton<InputModeManager>.instance.Mode);
            }
        }

        void OnDestroy() {
            if(PersistentSingleton<InputModeManager>.instance != null) {
                PersistentSingleton<InputModeManager>.instance.OnChangeInputMode -= OnChangeInputMode;
            }
        }

        /// <summary>
        /// A mode that none of these cases handles leaves the object's active state as it is.
        /// </summary>
        void OnChangeInputMode(InputModeManager.InputMode mode) {
            switch(mode) {
            case InputModeManager.InputMode.Gamepad:
                gameObject.SetActive(gamepad);
                break;
            case InputModeManager.InputMode.Touch:
                gameObject.SetActive(touch);
                break;
            case InputModeManager.InputMode.MouseAndKeyboard:
                gameObject.SetActive(mouseAndKeyboard);
                break;
            }
        }
    }
}
