/*
 * Drives one save-slot button, bound to the slot in saveSlotName. All widgets share a static mode,
 * Load or Try_Delete, and a static event. ChangeCurrentBehaviour sets the mode and notifies every
 * enabled widget, which then updates its pre-removal and removal feedback. In Load mode a press
 * loads the slot; in Try_Delete mode it opens the removal prompt and returns every widget to Load.
 */
using UnityEngine;
using UnityEngine.UI;
using Dandara.Audio;
using Rewired;
using UnityEngine.EventSystems;

public class GameSaveWidget : FileMenuWidget
{
	public string saveSlotName;
	public Text newGameText;
	[TranslationID]
	public string newGameTranslationID;
	[Space]
	public UISoundID sfxWhenPreDelete;
	public UISoundID sfxWhenCancelDelete;
	[Space]
	public Switchable preRemovalFeedback;
	public Switchable whenRemoveSwitchable;
	[Space]
	public GameObject deactivateWhenNoFile;
	public GameObject activateWhenNoFile;

	public delegate void DelGameSaveWidgetEvent();
	public static event DelGameSaveWidgetEvent OnChangeCurrentBehaviour;

	public static GameSaveButtonBehaviour CurrentBehaviour = GameSaveButtonBehaviour.Load;

	public enum GameSaveButtonBehaviour
	{
		Load,
		Try_Delete,
	}

	void OnEnable()
	{
		OnChangeCurrentBehaviour += WhenChangeCurrentBehaviour;
		// Listens on player 0 for a just-pressed action with id 15; OnDisable removes the listener
		// only while ReInput is ready.
		ReInput.players.GetPlayer(0).AddInputEventDelegate(OnActionDelete, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 15);
	}

	void OnDisable()
	{
		OnChangeCurrentBehaviour -= WhenChangeCurrentBehaviour;
		if (ReInput.isReady)
		{
			ReInput.players.GetPlayer(0).RemoveInputEventDelegate(OnActionDelete);
		}
	}

	void OnActionDelete(InputActionEventData data)
	{
		// Resets every widget to Load first, which cancels a pending Try_Delete mode.
		ChangeCurrentBehaviour(GameSaveButtonBehaviour.Load);

		// Only the widget whose load button holds the UI selection reacts, and an empty slot just
		// plays the cancel sound.
		if (loadButton.gameObject == EventSystem.current.currentSelectedGameObject)
		{
			if (SaveManager.HasSave(saveSlotName))
			{
				SetPromptToRemove(true);
				PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxWhenPreDelete);
			}
			else
			{
				PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxWhenCancelDelete);
			}
		}
	}

	protected override SaveManager.SaveState GetSaveState()
	{
		return SaveManager.LoadSaveState(saveSlotName);
	}

	protected override bool HasSaveState()
	{
		return SaveManager.HasSave(saveSlotName);
	}

	public static void ChangeCurrentBehaviour(GameSaveButtonBehaviour behaviour)
	{
		CurrentBehaviour = behaviour;
		if (OnChangeCurrentBehaviour != null)
		{
			OnChangeCurrentBehaviour();
		}
	}

	void WhenChangeCurrentBehaviour()
	{
		switch (CurrentBehaviour)
		{
			case GameSaveButtonBehaviour.Load:
				SetPrepromptToRemove(false);
				break;
			case GameSaveButtonBehaviour.Try_Delete:
				SetPrepromptToRemove(true);
				SetPromptToRemove(false);
				break;
			default:
				break;
		}
	}

	protected override void OnPressLoadButton()
	{
		switch (CurrentBehaviour)
		{
			case GameSaveButtonBehaviour.Load:
			{
				ChangeDefaultSpriteButton();

				// In Load mode this hides the current menu and hands off to the base press
				// handling, then clears both removal prompts on this widget.
				Singleton<MainMenuManager>.instance.TurnOffCurrentMenu();
				base.OnPressLoadButton();
				SetPrepromptToRemove(false);
				SetPromptToRemove(false);
				break;
			}
			case GameSaveButtonBehaviour.Try_Delete:
				if (SaveManager.HasSave (saveSlotName)) {
					SetPromptToRemove (true);
					PersistentSingleton<SoundFXManager>.instance.PlaySound (sfxWhenPreDelete);
				}
				else
				{
					PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxWhenCancelDelete);
				}
				// Returning to Load notifies all widgets, but that only turns the pre-removal
				// feedback off, so the prompt just opened stays on.
				ChangeCurrentBehaviour(GameSaveButtonBehaviour.Load);
				break;
			default:
				break;
		}
	}

	public override void UpdateInfo()
	{
		base.UpdateInfo();

		if (!HasSaveState())
		{
			// With no save, the base text is replaced with the translated new-game label, falling
			// back to the given default.
			roomInfoText.text = Translate.Get(newGameTranslationID, "Menu new game");

			if (activateWhenNoFile)
			{
				activateWhenNoFile.SetActive(true);
			}
			if (deactivateWhenNoFile)
			{
				deactivateWhenNoFile.SetActive(false);
			}
		}
		else
		{
			if (activateWhenNoFile)
			{
				activateWhenNoFile.SetActive(false);
			}
			if (deactivateWhenNoFile)
			{
				deactivateWhenNoFile.SetActive(true);
			}
		}
	}

	public override void Load()
	{
		SaveManager.SetCurrentSaveName(saveSlotName);
		GoToInitScene();
	}

	public void Remove()
	{
		SaveManager.RemoveSave(saveSlotName);
		UpdateInfo();
	}

	public void SetPrepromptToRemove(bool value)
	{
		// Does nothing when the slot has no save or no feedback is assigned. Otherwise it turns on
		// only while clickedOnButtonAnimator is not playing, and is turned off in every other
		// case.
		if (SaveManager.HasSave(saveSlotName) && preRemovalFeedback != null)
		{
			if (value && !clickedOnButtonAnimator.IsPlaying())
			{
				preRemovalFeedback.TurnOn();
			}
			else
			{
				preRemovalFeedback.TurnOff();
			}
		}
	}

	public void SetPromptToRemove(bool value)
	{
		if (SaveManager.HasSave(saveSlotName) && whenRemoveSwitchable != null)
		{
			if (value)
			{
				whenRemoveSwitchable.TurnOn();
			}
			else
			{
				whenRemoveSwitchable.TurnOff();
			}
		}
	}
}
