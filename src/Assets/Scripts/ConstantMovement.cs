/*
 * Moves a transform or a Rigidbody2D at a fixed velocity once per physics step while the component
 * is enabled. Enabling starts a coroutine and can register the instance in a static pool shared by
 * all instances. ChangeGlobalPoolVelocity then retargets every registered mover at once. Disabling
 * undoes both.
 */
using Dandara.Movement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConstantMovement : MonoBehaviour, IConstantMovement {
	public Rigidbody2D toMoveBody;
	public Transform toMoveLeaveNullToUseSelf;
	public Vector2 vel;
	public bool addToGlobalPool;

	public Vector2 Velocity { get { return vel; } set { vel = value; } }
	/// <summary>
	/// Created on the first registration, with room for 20 entries before it grows.
	/// </summary>
	private static List<IConstantMovement> GlobalPool;
	public bool multiplyByRotationOnEnable;

	void Awake() {
		if(toMoveLeaveNullToUseSelf == null) {
			toMoveLeaveNullToUseSelf = transform;
		}
	}

	void OnEnable() {
		if(addToGlobalPool) {
			AddToGlobal(this);
		}
		BeginMoving();
	}

	void OnDisable() {
		if(addToGlobalPool) {
			RemoveFromGlobal(this);
		}
		EndMoving();
	}

	public static void AddToGlobal(IConstantMovement what) {
		if(GlobalPool == null) {
			GlobalPool = new List<IConstantMovement>(20);
		}
		GlobalPool.Add(what);
	}

	public static void RemoveFromGlobal(IConstantMovement what) {
		GlobalPool.Remove(what);
	}

	public static void ChangeGlobalPoolVelocity(Vector2 newVelocity) {
		if(GlobalPool == null) {
			return;
		}
		foreach (var movingThing in GlobalPool) {
			if(movingThing == null) {
				continue;
			}
			movingThing.Velocity = newVelocity;
		}
	}

	Coroutine movingRoutine;
	void BeginMoving() {
		if(toMoveBody != null) {
			movingRoutine = StartCoroutine(MoveBodyRoutine());
		} else {
			movingRoutine = StartCoroutine(MoveTransformRoutine());
		}
	}

	void EndMoving() {
		StopCoroutine(movingRoutine);
	}

	/// <summary>
	/// With the flag set, vel is read as local and turned by the target's current rotation on each
	/// step.
	/// </summary>
	Vector3 Direction { get {
		if(multiplyByRotationOnEnable && toMoveLeaveNullToUseSelf != null) {
			return toMoveLeaveNullToUseSelf.rotation * vel;
		}
		return vel;
	} }

	IEnumerator MoveTransformRoutine() {
		while(enabled) {
			yield return new WaitForFixedUpdate();
			// Example: vel (2,0) with a 0.02 s fixed step moves 0.04 units per step.
			toMoveLeaveNullToUseSelf.position = toMoveLeaveNullToUseSelf.position + Direction * Time.fixedDeltaTime;
		}
	}

	IEnumerator MoveBodyRoutine() {
		while(enabled) {
			yield return new WaitForFixedUpdate();
			toMoveBody.MovePosition(toMoveBody.position + (Vector2)Direction * Time.fixedDeltaTime);
		}
	}
}
