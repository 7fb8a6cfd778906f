using System;
using UnityEngine;
using UnityEngine.UI;

// A file (save slot) button of the main menu. It shows where the file's game is (the room's name and the time played) and,
// when its button is pressed, plays the click feedback and loads the file: the menu-to-game transition carries this
// widget to the game scene. Subclasses say which file they show (GetSaveState/HasSaveState) and what Load does.
public abstract class FileMenuWidget : MonoBehaviour
{
    public Button loadButton;
    public Text roomInfoText;
    [Tooltip("Played when the button is pressed; the slot does not show other prompts while it plays.")]
    public VFX clickedOnButtonAnimator;

    protected virtual void Start()
    {
        loadButton.onClick.AddListener(OnPressLoadButton);
        UpdateInfo();
    }

    protected abstract SaveManager.SaveState GetSaveState();

    protected abstract bool HasSaveState();

    protected virtual void OnPressLoadButton()
    {
        if (clickedOnButtonAnimator != null)
        {
            clickedOnButtonAnimator.Play();
        }
        Load();
    }

    /// <summary>Shows the file's room and, below it, the time played; a new file shows nothing.</summary>
    public virtual void UpdateInfo()
    {
        string info = string.Empty;

        if (HasSaveState())
        {
            SaveManager.SaveState state = GetSaveState();
            object saved;
            if (state != null && state.savedObjects.TryGetValue(GameManager.SAVE_ID_GAME_STATE, out saved))
            {
                GameManager.GameState gameState = (GameManager.GameState)saved;
                TimeSpan played = TimeSpan.FromSeconds(gameState.playedTime);
                info = string.Format("{0}\n{1:00}:{2:00}:{3:00}", Translate.Get(gameState.currentRoomNameID, gameState.currentScene),
                    (int)played.TotalHours, played.Minutes, played.Seconds);
            }
        }

        roomInfoText.text = info;
    }

    public abstract void Load();

    /// <summary>Keeps the button looking pressed while it travels with the transition to the game.</summary>
    protected void ChangeDefaultSpriteButton()
    {
        if (loadButton.image != null && loadButton.spriteState.pressedSprite != null)
        {
            loadButton.image.sprite = loadButton.spriteState.pressedSprite;
        }
    }

    protected void GoToInitScene()
    {
        PersistentSingleton<GameMenuTransitionManager>.instance.TransitionMainMenuToGame(gameObject);
    }
}
