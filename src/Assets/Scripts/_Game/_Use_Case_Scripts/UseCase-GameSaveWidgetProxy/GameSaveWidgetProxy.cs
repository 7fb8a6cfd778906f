/*
 * Lets scene objects drive the shared GameSaveWidget mode: on enable and disable it applies a
 * configured change, and its public methods set or toggle the mode. Each change goes through
 * GameSaveWidget.ChangeCurrentBehaviour, so every enabled widget is notified.
 */
using UnityEngine;
using Dandara.Audio;

public class GameSaveWidgetProxy : MonoBehaviour
{
	public enum Change
	{
		DoNothing,
		ChangeToLoad,
		ChangeToTryDelete,
		ChangeToTryDeleteThenLoad,
		Toggle,
	};

	public Change doOnEnable;
	public Change doOnDisable;
	public bool playSoundsOnToggle;
	public UISoundID sfxOnPreDelete;
	public UISoundID sfxOnCancelDelete;

	void MakeChange(Change change)
	{
		switch (change)
		{
			case Change.DoNothing:
				break;
			case Change.ChangeToLoad:
				GameSaveWidget.ChangeCurrentBehaviour(GameSaveWidget.GameSaveButtonBehaviour.Load);
				PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxOnCancelDelete);
				break;
			case Change.ChangeToTryDelete:
				GameSaveWidget.ChangeCurrentBehaviour(GameSaveWidget.GameSaveButtonBehaviour.Try_Delete);
				PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxOnPreDelete);
				break;
			// Sends two notifications in a row. Widgets first hide any open removal prompt under
			// Try_Delete, then turn pre-removal feedback off under Load, ending with both off and
			// the mode at Load. No sound is played.
			case Change.ChangeToTryDeleteThenLoad:
				GameSaveWidget.ChangeCurrentBehaviour(GameSaveWidget.GameSaveButtonBehaviour.Try_Delete);
				GameSaveWidget.ChangeCurrentBehaviour(GameSaveWidget.GameSaveButtonBehaviour.Load);
				break;
			case Change.Toggle:
				ToggleCurrentBehaviour();
				break;
			default:
				break;
		}
	}

	void OnEnable()
	{
		MakeChange(doOnEnable);
	}

	void OnDisable()
	{
		MakeChange(doOnDisable);
	}

	public void ChangeCurrentButtonBehaviour(GameSaveWidget.GameSaveButtonBehaviour behaviour)
	{
		GameSaveWidget.ChangeCurrentBehaviour(behaviour);
	}

	public void ToggleCurrentBehaviour()
	{
		// Load becomes Try_Delete, and Try_Delete becomes Load.
		GameSaveWidget.GameSaveButtonBehaviour newBehaviour = (GameSaveWidget.CurrentBehaviour == GameSaveWidget.GameSaveButtonBehaviour.Load) ? GameSaveWidget.GameSaveButtonBehaviour.Try_Delete : GameSaveWidget.GameSaveButtonBehaviour.Load;

		// The sound matches the new mode and plays before widgets are notified; unlike the enable
		// and disable changes, it is optional.
		if (playSoundsOnToggle)
		{
			if (newBehaviour == GameSaveWidget.GameSaveButtonBehaviour.Load)
			{
				PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxOnCancelDelete);
			}
			else if (newBehaviour == GameSaveWidget.GameSaveButtonBehaviour.Try_Delete)
			{
				PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxOnPreDelete);			
			}
		}

		GameSaveWidget.ChangeCurrentBehaviour(newBehaviour);
	}

}
