/*
 * Once the Intention stone story event is unlocked, the player can interact to toggle this
 * switchable; touching it plays a sound and turns on the preInteractFeedback switchables, and
 * leaving it turns them off again.
 */
using UnityEngine;

public class StoneOfIntentionArea : Switchable, IInteractable {

	[Space(10f)]
	[Header("Pre Interact feedback")]
	public Switchable[] preInteractFeedback;

	[Space(10f)]
	public SoundEffect sfx_OnActivate;

    public event DelInteractableEvent OnDisabled;

    /// <summary>
    /// After the base disable logic runs, OnDisabled subscribers are told about this instance.
    /// </summary>
    public override void OnDisable() {
        base.OnDisable();

        if (OnDisabled != null){
            OnDisabled(this);
        }
    }

    public void Interact(PlayerController player) {
		Switch();
	}

	public void InteractAnimationCallback() {
	}

	/// <summary>
	/// Returns the HUD's check icon, or null when no HUDManager instance exists.
	/// </summary>
	public Sprite GetInteractIcon() {

        HUDManager hud = PersistentSingleton<HUDManager>.instance;

        if (hud != null) {
            return hud.GetInteractIcon(HUDManager.InteractIconID.Check);
        }

        return null;
    }

	public void PreInteractFeedback(float amountOfFeedback) {
	}

	public void TouchedFeedback() {


		if (PersistentSingleton<StoryManager>.instance.GetEvent(StoryEvent.PU_Stone_Intention)) {
            if (sfx_OnActivate != null) {
                sfx_OnActivate.PlaySound(this.transform);
            }

			foreach (Switchable s in preInteractFeedback) {
				s.TurnOn();
			}
		}
	}

	public void UntouchedFeedback() {
		// This runs even while the event is locked.
		foreach (Switchable s in preInteractFeedback) {
			s.TurnOff();
		}
	}

	public bool CanInteract() {
		return PersistentSingleton<StoryManager>.instance.GetEvent(StoryEvent.PU_Stone_Intention);
	}

	#region IInteract implementation

	Transform IInteractable.transform {
		get {
			return transform;
		}
	}

	#endregion

}
