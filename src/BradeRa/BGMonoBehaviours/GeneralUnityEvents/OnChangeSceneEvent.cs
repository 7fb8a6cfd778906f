/*
 * Fires the inherited event when a screen transition reaches its black screen, listening only
 * while enabled; the new scene name is ignored.
 */
using UnityEngine;

public class OnChangeSceneEvent : GeneralUnityEvent
{
    private void OnEnable()
    {
        ScreenTransitionManager.OnTransitionBlackScreen += OnBlackScreen;
    }

    private void OnDisable()
    {
        ScreenTransitionManager.OnTransitionBlackScreen -= OnBlackScreen;
    }

    private void OnBlackScreen(string newSceneName)
    {
        InvokeEvent();
    }
}
