/*
 * After the Remembrance stone event is unlocked, a collider entering turns this switchable on; it
 * turns off once every tracked collider has left, unless neverTurnsOff keeps it on.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Collider2D))]
public class StoneOfRemembranceArea : Switchable {

	[Header("Stone of Remembrance Area")]

	public bool neverTurnsOff;

	[Space(10f)]
	public SoundEffect sfx_OnActivate;

    /// <summary>
    /// Holds the colliders currently inside the trigger and ignores repeated enters or exits; for
    /// example, two colliders enter and one leaves, and the area stays on.
    /// </summary>
    private HashSet<Collider2D> _collidersSet = new HashSet<Collider2D>();

	void OnTriggerEnter2D(Collider2D col) {

        if (_collidersSet.Contains(col)) {
            return;
        }

        _collidersSet.Add(col);

        if (PersistentSingleton<StoryManager>.instance.GetEvent(StoryEvent.PU_Stone_Remembrance) && !IsOn(false)) {
            if (sfx_OnActivate != null) {
                sfx_OnActivate.PlaySound(this.transform);
            }

			TurnOn();

        }
	}

	new void OnTriggerExit2D(Collider2D col) {
        if (!_collidersSet.Contains(col)) {
            return;
        }

        _collidersSet.Remove(col);

        if (_collidersSet.Count <= 0) {
            TurnOff();
        }
	}

    [Button]
    public override void TurnOn() {
        base.TurnOn();
    }

    public override void TurnOff() {

        if (neverTurnsOff) {
            return;
        }

        base.TurnOff();
    }
}
