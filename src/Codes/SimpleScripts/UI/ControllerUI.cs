/*
 * Shows the input icon for an action, taken from InputModeManager, along with a translated label.
 * The icon is refreshed whenever the manager signals a controller UI map change. When no sprite
 * exists and setGameObjectInactiveIfNoImage is set, the whole object is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using Dandara.Input;
using Rewired;

public class ControllerUI : MonoBehaviour {
    [ActionIdProperty(typeof(RewiredConsts.Action))]
    public int action;
    [TranslationID]
    public string translationID;
    public Image icon;
    public Text text;
    public bool setGameObjectInactiveIfNoImage = true;

    void Start() {
        PersistentSingleton<InputModeManager>.instance.OnChangeControllerUIMap += OnChangeControllerUIMap;

        if(text != null) {
            // The label is translated once in Start and is not updated on map changes.
            text.text = Translate.Get(translationID, "ControllerUI");
        }
        // Applies the current mapping at once, since the event reports only later changes.
        OnChangeControllerUIMap();
    }

    void OnDestroy() {
        // The manager may already be gone during teardown, so unsubscribing is skipped then.
        if(PersistentSingleton<InputModeManager>.instance != null) {
            PersistentSingleton<InputModeManager>.instance.OnChangeControllerUIMap -= OnChangeControllerUIMap;
        }
    }

    void OnChangeControllerUIMap() {
        var temp = PersistentSingleton<InputModeManager>.instance.GetUIForAction(action);
        if(temp == null) {
            if(setGameObjectInactiveIfNoImage) {
              // The object stays subscribed while inactive, so a later map change that has an icon
              // reactivates it.
              gameObject.SetActive(false);
            }
            return;
        }

        if(setGameObjectInactiveIfNoImage) {
              gameObject.SetActive(true);
            }

        if(icon != null) {
            icon.sprite = temp;
            // Resizes the image to the new sprite's pixel size.
            icon.SetNativeSize();
        }
    }
}
