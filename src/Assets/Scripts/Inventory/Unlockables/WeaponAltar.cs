/*
 * Gives the player a weapon on interaction and shows the unlock presentation only the first time.
 * Its Switchable stays on while the weapon's story event is locked. It updates as soon as the
 * event unlocks, or after the interaction animation callback when animateWhenPlayerAnimationEnds
 * is set. The altar counts as used once unlocked and raises OnDisabled when it is disabled.
 */
using UnityEngine;

[RequireComponent(typeof(Switchable))]
[RequireComponent(typeof(DialogueSystem.DialogueController))]
public class WeaponAltar : PowerupInteractable, IInteractable {

	[Header("WeaponAltar")]
	public DialogueSystem.DialogueCharacter weaponChar;

	Switchable _switchable;
	DialogueSystem.DialogueController _dialogue;

	protected override void WhatToHappenOnInteract (PlayerController player) {
		
		if(!IsUnlocked()) {
			PersistentSingleton<PowerupManager>.instance.UnlockPowerupShow(weaponChar, transform, null);
		}

		// The weapon is added and the gun state reset on every interaction, not only the first.
		player.Weapons.AddNewWeapon(weaponChar.storyEvent);
		player.Gun.ResetState();
	}

	public event DelInteractableEvent OnDisabled;
	protected override void OnDisable() {
		base.OnDisable();
		if (OnDisabled != null) OnDisabled(this);
	}

	protected override void Start() {
		base.Start();
		_switchable = GetComponent<Switchable>();
		_dialogue = GetComponent<DialogueSystem.DialogueController>();

		// Subscribed here and removed in OnDestroy, where the removal is skipped if the story
		// manager instance is null.
		PersistentSingleton<StoryManager>.instance.OnEventUnlocked += OnEventUnlockedCallback;
		UpdateSwitchable();
	}

	public void OnDestroy() {
		if(PersistentSingleton<StoryManager>.instance != null)
			PersistentSingleton<StoryManager>.instance.OnEventUnlocked -= OnEventUnlockedCallback;
	}

	void OnEventUnlockedCallback(StoryEvent e) {

		if(!animateWhenPlayerAnimationEnds && weaponChar.storyEvent == e) { 
			UpdateAnimator();
			UpdateSwitchable();
		}
	}

    public override void InteractAnimationCallback() {
        base.InteractAnimationCallback();
        if(animateWhenPlayerAnimationEnds)
			UpdateSwitchable();
	}

	void UpdateSwitchable() {
		_switchable.SetState(!IsUnlocked());
	}

	bool IsUnlocked() {
		return PersistentSingleton<StoryManager>.instance.GetEvent(weaponChar.storyEvent);
	}

	protected override bool IsUsed() {
		return IsUnlocked();
	}
}
