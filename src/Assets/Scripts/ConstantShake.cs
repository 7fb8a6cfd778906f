/*
 * Jitters the listed transforms around the position each had when the shake started, with a fresh
 * random offset of up to ±force per axis every frame. The base positions are recorded in OnEnable,
 * or in Start when startShakeOnStartInstead is set, and Update needs them to exist. Disabling the
 * component puts each transform back on its recorded position.
 */
using System;
using UnityEngine;

public class ConstantShake : MonoBehaviour {
	public Transform[] toShake;
	Vector3[] initialPosition;

	public Vector3 force;
	public bool randomShakeForEachTransform;
	public bool useGlobalPosition;
	public bool startShakeOnStartInstead;
	bool startedShake;
	public bool stopShakeOnDisable = true;

	/// <summary>
	/// In the editor this defaults the list to this object's own transform when nothing has been
	/// assigned yet.
	/// </summary>
	void Reset() {
		if(toShake == null || toShake.Length == 0) {
			toShake = new Transform[] { transform };
		}
	}

	void OnEnable() {
		if(! startShakeOnStartInstead) {
			StartShake();
		}
	}

	void Start() {
		if(startShakeOnStartInstead) {
			StartShake();
		}
	}

	void OnDisable() {
		if(stopShakeOnDisable) {
			StopShake();
		}
	}

	void StartShake() {
		// Indexes line up with toShake. A null entry leaves its slot at zero and is skipped here
		// and everywhere else.
		initialPosition = new Vector3[toShake.Length];
		for(int i = 0, iMax = toShake.Length; i < iMax; i++) {
			if(toShake[i] == null) {
				continue;
			}
			if(useGlobalPosition) {
				initialPosition[i] = toShake[i].position;
			} else {
				initialPosition[i] = toShake[i].localPosition;
			}
		}
		startedShake = true;
	}

	void StopShake() {
		if(initialPosition == null) {
			return;
		}
		for(int i = 0, iMax = toShake.Length; i < iMax; i++) {
			if(toShake[i] == null) {
				continue;
			}
			if(useGlobalPosition) {
				toShake[i].position = initialPosition[i];
			} else {
				toShake[i].localPosition = initialPosition[i];
			}
		}
		startedShake = false;
	}

	void Update() {
		// The delta is zero while the game is paused (timeScale 0), so the transforms stay where
		// they are instead of jittering.
		if(Time.deltaTime <= 0) {
			return;
		}
		Vector3 shake = GetShake();
		for(int i = 0, iMax = toShake.Length; i < iMax; i++) {
			Transform t = toShake[i];
			if(t == null) {
				continue;
			}
			Vector3 basePosition = initialPosition[i];
			if(useGlobalPosition) {
				t.position = shake + basePosition;
			} else {
				t.localPosition = shake + basePosition;
			}

			// With the flag off, every transform gets the same offset. With it on, the first uses
			// the draw made before the loop and each later one gets a new draw.
			if(randomShakeForEachTransform) {
				shake = GetShake();
			}
		}
	}

	/// <summary>
	/// For example, force (0.1, 0, 0) gives an x between -0.1 and 0.1 and leaves y and z at zero.
	/// </summary>
	Vector3 GetShake() {
		return new Vector3(UnityEngine.Random.Range(-force.x, force.x), UnityEngine.Random.Range(-force.y, force.y), UnityEngine.Random.Range(-force.z, force.z));
	}
}
