/*
 * Unlocks each event in toUnlock through StoryManager, when Edit is called, or on every enable if
 * editOnEnable is set.
 */
using UnityEngine;

public class StoryEventEditor : MonoBehaviour {

	public StoryEvent[] toUnlock;
	public bool editOnEnable;

	public void OnEnable() {
		if (editOnEnable) {
			Edit();
		}
	}

	public void Edit() {
		StoryManager manager = PersistentSingleton<StoryManager>.instance;

		if (manager == null) {
			return;
		}

		foreach (StoryEvent e in toUnlock) {
			manager.UnlockEvent(e);
		}
	}
}
