/*
 * Once the Creation stone story event is unlocked, a Jumper whose collider enters this trigger
 * gets a boost and this switchable turns on; leaving stops the boost and turns it off.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class StoneOfCreationArea : Switchable {

	[Space(10f)]
	public SoundEffect sfx_OnActivate;

	void OnTriggerEnter2D(Collider2D col) {
		if (PersistentSingleton<StoryManager>.instance.GetEvent(StoryEvent.PU_Stone_Creation)) {
			Jumper j = col.GetComponentInParent<Jumper>();

            if (j != null) {
                if(sfx_OnActivate != null) {
                    sfx_OnActivate.PlaySound(this.transform);
                }

				j.StartBoost();
			}

			TurnOn();
		}
	}

	void OnTriggerExit2D(Collider2D col) {
		Jumper j = col.GetComponentInParent<Jumper>();

		if (j != null) {
			j.StopBoost();
		}

		TurnOff();
	}
}
