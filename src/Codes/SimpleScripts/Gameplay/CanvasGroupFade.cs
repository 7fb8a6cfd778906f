using UnityEngine;
using DG.Tweening;

// Fades a CanvasGroup out (LaunchGame fades its loading canvas with it once the menu is loaded).
[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupFade : MonoBehaviour {
    public float fadeDuration = 0.5f;

    private CanvasGroup _canvasGroup;

    void Awake() {
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    public void TurnOff() {
        _canvasGroup.DOFade(0f, fadeDuration);
    }
}
