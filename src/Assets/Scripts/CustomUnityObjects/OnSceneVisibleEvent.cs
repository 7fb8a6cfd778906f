/*
 * Fires the inherited event each time GameManager raises OnSceneVisible, if a GameManager exists
 * at Start.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnSceneVisibleEvent : GeneralUnityEvent {

    void Start() {
		if (GameManager.instance)
			GameManager.instance.OnSceneVisible += OnSceneVisible;
	}

	void OnSceneVisible()
	{
		InvokeEvent();

	}
}
