/*
 * Bridges GameManager to inspector-wired UnityEvents. It relays pause state changes to OnPaused
 * and OnUnpaused while enabled, and exposes GameManager actions as parameterless methods that do
 * nothing when no GameManager exists.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameManagerProxy : MonoBehaviour
{
    public UnityEvent OnPaused;
    public UnityEvent OnUnpaused;

    public void OnEnable()
    {
        // Equals(null) also skips a GameManager that has been destroyed but is still referenced,
        // for example during teardown.
        if (GameManager.instance != null && !GameManager.instance.Equals(null))
            GameManager.instance.OnPausedStateChange += OnPausedStateChange;
    }

    /// <summary>
    /// Unsubscribing must mirror OnEnable, so that a disabled proxy no longer receives pause
    /// callbacks.
    /// </summary>
    public void OnDisable()
    {
        if (GameManager.instance != null && !GameManager.instance.Equals(null))
            GameManager.instance.OnPausedStateChange -= OnPausedStateChange;
    }

    private void OnPausedStateChange(bool isPaused)
    {
        if (isPaused)
        {
            OnPaused.Invoke();
        }
        else
        {
            OnUnpaused.Invoke();
        }
    }

    #region UNITY EVENTS
    [Button]
    public void Pause()
    {
        if (GameManager.instance)
            GameManager.instance.Pause();
    }

    [Button]
    public void Unpause()
    {
        if (GameManager.instance)
            GameManager.instance.Unpause();
    }

    public void SetBaseCampRoom()
    {
        if (GameManager.instance)
            GameManager.instance.SetBaseCampRoom();
    }

    public void LeaveToTitleScreen()
    {
        // Passes true to LeaveToTitleScreen; what the flag controls is decided inside GameManager.
        if (GameManager.instance)
            GameManager.instance.LeaveToTitleScreen(true);
    }

    public void LeaveToMenu()
    {
        if (GameManager.instance)
            GameManager.instance.LeaveToMenu(true);
    }

    public void DeleteEveryPersistentObject()
    {
        if (GameManager.instance)
            GameManager.instance.DestroyEveryPersistentObject();
    }

    public void BeatTheGame()
    {
        if (GameManager.instance)
            GameManager.instance.BeatTheGame();
    }
    #endregion
}
