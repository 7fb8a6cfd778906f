/*
 * Switches off whatToDo's whatToEnable as soon as this object wakes.
 */
using UnityEngine;

public class CutsceneTimelineEvent : MonoBehaviour {
	public CutsceneEvent whatToDo;

	void Awake() {
		whatToDo.whatToEnable.SetEnabled(false);
	}
}
