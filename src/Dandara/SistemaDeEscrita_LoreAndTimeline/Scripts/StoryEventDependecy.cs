/*
 * Turns its switchables, game objects and behaviours on or off depending on whether one story
 * event has occurred; onWhenEvent picks which state means unlocked. The state is applied on every
 * enable and, unless checkOnlyOnStartup is set, again when StoryManager reports that event being
 * unlocked.
 */
using UnityEngine;

public class StoryEventDependency : MonoBehaviour {

	/// <summary>
	/// Behaviours that will be turned on or off depending on 
	/// narrative events unlocked.
	/// </summary>

	public StoryEvent eventToDependOn;
	public bool checkOnlyOnStartup;

	public Switchable[] switchables;
	public GameObject[] objs;
	public Behaviour[] behaviours;

	public bool onWhenEvent = true;

	void UpdateStatus(bool on) {

		foreach (Switchable s in switchables) {
			if (on) {
				s.TurnOn();
			}
			else {
				s.TurnOff();
			}
		}

		foreach (GameObject g in objs) {
			g.SetActive(on);
		}

		foreach (Behaviour b in behaviours) {
			b.enabled = on;
		}
	}

	public void Awake() {
		if (checkOnlyOnStartup) {
			return;
		}

		if (PersistentSingleton<StoryManager>.instance != null) {
			// It stays subscribed for the object's whole lifetime, matched by the removal in
			// OnDestroy, so unlocks still arrive while it is disabled.
			PersistentSingleton<StoryManager>.instance.OnEventUnlocked += OnEventUnlocked;
		}
	}

	public void OnDestroy() {
		if (checkOnlyOnStartup) {
			return;
		}

		if (PersistentSingleton<StoryManager>.instance != null) {
			PersistentSingleton<StoryManager>.instance.OnEventUnlocked -= OnEventUnlocked;
		}
	}

	public void OnEnable() {
		if (PersistentSingleton<StoryManager>.instance != null) {
			UpdateStatus(PersistentSingleton<StoryManager>.instance.GetEvent(eventToDependOn) ? onWhenEvent : !onWhenEvent);
		}
	}

	void OnEventUnlocked(StoryEvent e) {
		if (e == eventToDependOn) {
			UpdateStatus(onWhenEvent);
		}
	}
}
