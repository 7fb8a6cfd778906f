/*
 * Plays a scripted sequence of steps. CutsceneEvent holds one step: delays, an optional camera to
 * switch to, an enabler, a UnityEvent and sub-switchables. Cutscene builds combinedTimeline in
 * Awake from its own list followed by the events of CutsceneTimelineEvent children. A coroutine
 * then walks that list in order while the player is locked under a per-object key. Through
 * ISwitchable, TurnOn plays the sequence and TurnOff hides the after-cutscene enabler. The
 * immediate variants skip playback and pass the call on to every sub-switchable.
 */
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class CutsceneEvent {
	public string name;
	public UnityEvent whatToHappen;
	public Enabler whatToEnable;
	public CameraChanger cameraChangerToEnable;
	public bool waitForCameraToGetThere = true;
	public GameObject[] subSwitchables;
	public float delayBefore;
	public float delayAfterCamera;
	public float delayAfter;

	/// <summary>
	/// Runs the step's effects in one frame. Cutscene.CutsceneRoutine handles the camera and all of
	/// the delays around it.
	/// </summary>
	public void Do() {
		whatToHappen.Invoke();
		whatToEnable.SetActive(true);
		var subsw = GetAllSubSwitchables();
		if(subsw != null) {
			foreach(var sw in subsw) {
				sw.TurnOn();
			}
		}
	}

	/// <summary>
	/// Filled on the first call and never rebuilt afterwards, so edits to subSwitchables made later
	/// are not picked up. The empty case returns null without caching.
	/// </summary>
	List<ISwitchable> subSwitchablesCache;
	public List<ISwitchable> GetAllSubSwitchables() {
		if(subSwitchablesCache != null) {
			return subSwitchablesCache;
		}

		if(subSwitchables == null || subSwitchables.Length == 0) {
			return null;
		}
		subSwitchablesCache = new List<ISwitchable>(subSwitchables.Length);
		foreach(var go in subSwitchables) {
			// One GameObject can carry several ISwitchable components, so the list can be longer
			// than the array.
			foreach(var sw in go.GetComponents<ISwitchable>()) {
				subSwitchablesCache.Add(sw);
			}
		}

		return subSwitchablesCache;
	}
}

public class Cutscene : MonoBehaviour, ISwitchable {
	bool showed;
	bool cutsceneRunning;
	CameraChanger cameraNow;

	public List<CutsceneEvent> timeline;
	[Header("This also gets all subswitchables automatically from Cutscene Events in children.")]
	public Enabler whatHasToBeEnabledAfterCutscene;
	[Header("When to play? (This also implements ISwitchable.)")]
	public bool playOnEnable;
	public bool playOnStart;

	/// <summary>
	/// When set, the immediate on and off calls do nothing while this component or its object is
	/// inactive.
	/// </summary>
	public bool onlyImmediateCutsceneWhenEnabled;
	public bool lockPlayerDuringCutscene = true;
	public bool alwaysDrawGizmos = true;

	/// <summary>
	/// In edit mode Awake has not run, so the timeline is rebuilt on every draw. Lines start at
	/// this transform and then at the most recent camera. Camera path is cyan, activated objects
	/// green, deactivated objects red and UnityEvent targets magenta.
	/// </summary>
	public void OnDrawGizmosSelected() {
		if(! Application.isPlaying) {
			MountRealTimeline();
		}

		Transform lastT = transform;
		foreach (var evt in combinedTimeline) {
			if(evt.cameraChangerToEnable != null) {
				Gizmos.color = new Color(0.1f, 0.9f, 0.9f, 0.25f);
				evt.cameraChangerToEnable.DrawCameraGizmos();
				Gizmos.color = Color.cyan;
				Gizmos.DrawLine(lastT.position, evt.cameraChangerToEnable.transform.position);
				lastT = evt.cameraChangerToEnable.transform;
				Gizmos.DrawWireSphere(lastT.position, 0.25f);
			}

			Gizmos.color = Color.green;
			foreach(var g in evt.whatToEnable.AllGameObjects(Enabler.ForeachType.Activateable)) {
				Gizmos.DrawLine(lastT.position, g.transform.position);
				Gizmos.DrawWireSphere(g.transform.position, 0.25f);
			}

			Gizmos.color = Color.red;
			foreach(var g in evt.whatToEnable.AllGameObjects(Enabler.ForeachType.Deactiateable)) {
				Gizmos.DrawLine(lastT.position, g.transform.position);
				Gizmos.DrawWireSphere(g.transform.position, 0.25f);
			}

			Gizmos.color = Color.magenta;
			for(int i = 0, iMax = evt.whatToHappen.GetPersistentEventCount(); i < iMax; i++) {
				// A target is tested separately as a GameObject and as a Behaviour. Any other kind
				// of target draws nothing.
				UnityEngine.Object promisePossibleGameObject = evt.whatToHappen.GetPersistentTarget(i) as GameObject;
				GameObject gameObject;
				if(promisePossibleGameObject != null) {
					gameObject = promisePossibleGameObject as GameObject;
					Gizmos.DrawLine(lastT.position, gameObject.transform.position);
					Gizmos.DrawWireSphere(gameObject.transform.position, 0.25f);
				}
				Behaviour promisePossibleBehaviour = evt.whatToHappen.GetPersistentTarget(i) as Behaviour;
				Behaviour behaviour;
				if(promisePossibleBehaviour != null) {
					behaviour = promisePossibleBehaviour as Behaviour;
					Gizmos.DrawLine(lastT.position, behaviour.transform.position);
					Gizmos.DrawWireSphere(behaviour.transform.position, 0.25f);
				}
			}
		}

		Gizmos.color = Color.white;
		foreach(var g in whatHasToBeEnabledAfterCutscene.AllGameObjects(Enabler.ForeachType.All)) {
			Gizmos.DrawLine(lastT.position, g.transform.position);
		}
	}

	public void OnDrawGizmos() {
		if(alwaysDrawGizmos) {
			OnDrawGizmosSelected();
		}
	}

	/// <summary>
	/// Lock and Unlock receive the same string, so a cutscene only releases its own lock.
	/// </summary>
	protected string GetLockString() {
		return "cutscene_" + name;
	}

	/// <summary>
	/// Inspector events come first, then child events in GetComponentsInChildren order. The list is
	/// cleared and reused, so calling this again does not duplicate entries.
	/// </summary>
	protected void MountRealTimeline() {
		CutsceneTimelineEvent[] cutsceneTimelineEvents = GetComponentsInChildren<CutsceneTimelineEvent>();

		if(combinedTimeline == null) {
			combinedTimeline = new List<CutsceneEvent>((timeline != null ? timeline.Count : 0) + cutsceneTimelineEvents.Length);
		}

		combinedTimeline.Clear();
		combinedTimeline.AddRange(timeline);

		foreach (var tEvent in cutsceneTimelineEvents) {
			combinedTimeline.Add(tEvent.whatToDo);
		}
	}

	public bool IsActiveAndEnabled() {
		return enabled && gameObject.activeInHierarchy;
	}

	void Awake() {
		MountRealTimeline();
	}

	/// <summary>
	/// Awake has already built combinedTimeline at this point. Every camera changer is switched off
	/// so none is active until the routine reaches its event.
	/// </summary>
	void OnEnable() {
		foreach (var evt in combinedTimeline) {
			if(evt.cameraChangerToEnable != null) {
				evt.cameraChangerToEnable.gameObject.SetActive(false);
			}
		}

		if(playOnEnable) {
			ShowCutscene();
		}
	}

	void OnDisable() {
		// When the component itself is being disabled, enabled already reads false. This branch
		// therefore runs only when the GameObject is deactivated, which stops the coroutine.
		// EndCutscene then frees the camera and the player lock.
		if(cutsceneRunning && enabled) {
			EndCutscene();
		}
		HideCutscene();
	}

	void Start() {
		if(playOnStart) {
			ShowCutscene();
		}
	}

	public void CutsceneImmediateOn() {
		showed = true;
		whatHasToBeEnabledAfterCutscene.SetActive(true);
	}

	[Button]
	public void ShowCutscene() {
		// Coroutines cannot start on an inactive object, so the call is ignored there. showed is
		// set up front so Switch counts a playing cutscene as shown.
		if(! IsActiveAndEnabled()) {
			return;
		}
		showed = true;
		StartCoroutine(CutsceneRoutine());
	}

	IEnumerator CutsceneRoutine() {
		cameraNow = null;
		cutsceneRunning = true;
		if(lockPlayerDuringCutscene && PersistentSingleton<GameManager>.instance) {
			PersistentSingleton<GameManager>.instance.GetPlayer().Lock(GetLockString(), true, true);
		}
		foreach (var evt in combinedTimeline) {
			yield return new WaitForSeconds(evt.delayBefore);
			// The camera only changes when the step names a different changer, and a null changer
			// just switches off the current one. For example, positionLerpTime 1.5 and
			// delayAfterCamera 0.5 wait 2 seconds before Do.
			if(evt.cameraChangerToEnable != cameraNow) {
				if(cameraNow != null) {
					cameraNow.gameObject.SetActive(false);
				}

				if(evt.cameraChangerToEnable != null) {
					evt.cameraChangerToEnable.gameObject.SetActive(true);
				}
				cameraNow = evt.cameraChangerToEnable;

				if(evt.cameraChangerToEnable != null) {
					float waitTime = 0.0f;
					if(evt.waitForCameraToGetThere) {
						waitTime = evt.cameraChangerToEnable.cameraParameters.positionLerpTime;
					}
					yield return new WaitForSeconds(waitTime + evt.delayAfterCamera);
				}
			}

			evt.Do();
			yield return new WaitForSeconds(evt.delayAfter);
		}

		EndCutscene();
	}

	/// <summary>
	/// This only releases the camera and the lock. It does not enable
	/// whatHasToBeEnabledAfterCutscene.
	/// </summary>
	void EndCutscene() {
		if(cameraNow != null) {
			cameraNow.gameObject.SetActive(false);
		}
		cameraNow = null;
		cutsceneRunning = false;
		if(lockPlayerDuringCutscene && PersistentSingleton<GameManager>.instance) {
			PersistentSingleton<GameManager>.instance.GetPlayer().Unlock(GetLockString());
		}
	}

	public void HideCutscene() {
		showed = false;
		whatHasToBeEnabledAfterCutscene.SetActive(false);
	}

	protected List<CutsceneEvent> combinedTimeline;

	[Button]
	public void GrabEnablerFromTimeline() {
		if(combinedTimeline == null) {
			MountRealTimeline();
		}
		LinkedList<GameObject> gosAct = new LinkedList<GameObject>();
		LinkedList<GameObject> gosDac = new LinkedList<GameObject>();
		LinkedList<Behaviour> bhs = new LinkedList<Behaviour>();
		foreach (var evt in combinedTimeline) {
			if(evt == null) {
				continue;
			}
			foreach (var g in evt.whatToEnable.gameObjectsToActivate) {
				gosAct.AddLast(g);
			}
			foreach (var g in evt.whatToEnable.gameObjectsToDeactivate) {
				gosDac.AddLast(g);
			}
			foreach (var b in evt.whatToEnable.behavioursToEnable) {
				bhs.AddLast(b);
			}
		}

		whatHasToBeEnabledAfterCutscene.behavioursToEnable = bhs.ToArray();
		whatHasToBeEnabledAfterCutscene.gameObjectsToActivate = gosAct.ToArray();
		whatHasToBeEnabledAfterCutscene.gameObjectsToDeactivate = gosDac.ToArray();
	}

	/// <summary>
	/// Uses showed, which both ShowCutscene and CutsceneImmediateOn set, to choose the direction.
	/// </summary>
	public void Switch() {
		if(showed) {
			TurnOff();
		} else {
			TurnOn();
		}
	}

	public void TurnOn() {
		ShowCutscene();
	}

	public void TurnOff() {
		HideCutscene();
	}

	public void TurnOffImmediate() {
		if(onlyImmediateCutsceneWhenEnabled && !IsActiveAndEnabled()) {
			return;
		}
		// Hides this cutscene, then passes the immediate call to the sub-switchables of every
		// event.
		TurnOff();
		foreach (var evt in GetSubSwitchables()) {
			evt.TurnOffImmediate();
		}
	}

	public void TurnOnImmediate() {
		if(onlyImmediateCutsceneWhenEnabled && !IsActiveAndEnabled()) {
			return;
		}
		CutsceneImmediateOn();
		foreach (var evt in GetSubSwitchables()) {
			evt.TurnOnImmediate();
		}
	}

	/// <summary>
	/// Yields lazily. Equals(null) catches destroyed Unity objects held behind the interface,
	/// because UnityEngine.Object overrides Equals to treat them as null.
	/// </summary>
	IEnumerable<ISwitchable> GetSubSwitchables() {
		if(combinedTimeline == null) {
			MountRealTimeline();
		}
		foreach (var evt in combinedTimeline) {
			if(evt != null) {
				var subswitchables = evt.GetAllSubSwitchables();
				if(subswitchables != null) {
					foreach (var switchable in subswitchables) {
						if(switchable.Equals(null)) {
							continue;
						}
						yield return switchable;
					}
				}
			}
		}
	}
}
