/*
 * Lets the positive and negative presses of one Rewired action cycle a HUDSwipeSwitchable on the
 * same object, one option per press. Each press seeds the selection from the player's equipped
 * weapon when none is held, steps it forward or back, fires the new option's effect and reopens
 * the menu showing it.
 */
using UnityEngine;
using Rewired;

[RequireComponent(typeof(HUDSwipeSwitchable))]
public class HUDWeaponChangeCommands : MonoBehaviour {

	HUDSwipeSwitchable swiper;
	PlayerController player;

	private void Awake() {
		swiper = GetComponent<HUDSwipeSwitchable>();
		// player stays null without a GameManager, and OnEnable and OnDisable dereference it, so a
		// GameManager must exist when Awake runs.
		if (GameManager.instance != null) {
			player = GameManager.instance.GetPlayer();
		}
	}

	void OnEnable()
	{
		player.RewiredPlayer.AddInputEventDelegate(OnPlusWeapon, 
				UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 31);

		player.RewiredPlayer.AddInputEventDelegate(OnMinusWeapon, 
				UpdateLoopType.Update, InputActionEventType.NegativeButtonJustPressed, 31);
	}

	void OnDisable()
	{
		player.RewiredPlayer.RemoveInputEventDelegate(OnPlusWeapon, 
				UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 31);

		player.RewiredPlayer.RemoveInputEventDelegate(OnMinusWeapon, 
				UpdateLoopType.Update, InputActionEventType.NegativeButtonJustPressed, 31);
	}

	private void OnPlusWeapon (InputActionEventData inputData) {
		CheckSelectingAndSelectCurrentWeapon();
		swiper.SelectNext();
		swiper.SelectedEffect();
		swiper.ShowSelected();
	}

	private void OnMinusWeapon (InputActionEventData inputData) {
		CheckSelectingAndSelectCurrentWeapon();
		swiper.SelectBefore();
		swiper.SelectedEffect();
		swiper.ShowSelected();
	}

	private void CheckSelectingAndSelectCurrentWeapon() {
		// The seeded selection gives SelectNext and SelectBefore a current index to step from.
		if (swiper.IsSelecting()) {
			return;
		}
		swiper.Select(player.Weapons.CurrentEquippedWeaponStoryEvent);
	}

}
