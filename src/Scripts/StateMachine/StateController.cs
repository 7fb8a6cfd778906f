using UnityEngine;

using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// State object
/// </summary>
[System.Serializable]
public class State {
	
	/// <summary>
	/// Name of this state
	/// </summary>
	public string stateName = string.Empty;
	/// <summary>
	/// Duration of this state
	/// Set it to 0 for infinite durations
	/// </summary>
	public float stateDuration;
	
	/// <summary>
	/// Name of the state to go to after
	/// this one. Leave empty to go to default
	/// state order
	/// </summary>
	public string nextStateName = string.Empty;
	
	/// <summary>
	/// Any name of variable on the optional animator that should be set
	/// to true during this state while on this state
	/// </summary>
	public string animatorBool = string.Empty;
	/// <summary>
	/// Any name of variable on the optional animator that should be set
	/// to true during the begining of this state and set to false after its called
	/// </summary>
	public string animatorTrigger = string.Empty;
	
	/// <summary>
	/// Calls the triggers and method on an animation.
	/// </summary>
	/// <param name="animator">Animator.</param>
	public void Enter(Animator animator) {

		onStateEnter.Invoke();

		if (animator != null) {

			if (animatorBool != string.Empty) {
				animator.SetBool(animatorBool, true);
			}

			if (animatorTrigger != string.Empty) {
				animator.SetBool(animatorTrigger, true);
			}
		}
	}

	/// <summary>
	/// Calls when this state ends
	/// </summary>
	/// <param name="animator">Animator.</param>
	public void Leave(Animator animator) {

		onStateLeave.Invoke();

		if (animator != null && animatorBool != string.Empty) {
			animator.SetBool(animatorBool, false);
		}
	}

	public UnityEvent onStateEnter;
	public UnityEvent onStateLeave;
}

/// <summary>
/// Adds state support to gameobjects.
/// </summary>
public class StateController : MonoBehaviour {

	#region Public Variables

	public Animator animatorToSetParams;
	/// <summary>
	/// Name of the start state.
	/// Leave empty to start in the first state
	/// </summary>
	public string startingState = string.Empty;
	
	/// <summary>
	/// Resets on enabled
	/// </summary>
	public bool resetOnEnable;
	
	/// <summary>
	/// All states for this controller
	/// </summary>
	public List<State> states;

	#endregion


	#region Private Variables

	/// <summary>
	/// Index of the current state
	/// </summary>
	private int _currentStateIndex;
	/// <summary>
	/// Time since current state started
	/// </summary>
	private float _nextStateTimer;

	#endregion

	#region MonoBehaviour

	/// <summary>
	/// Reset this instance.
	/// </summary>
	void Start () {
		Reset();
	}
	
	/// <summary>
	/// If reset on enable is true, reset
	/// </summary>
	void OnEnable() {
		if (resetOnEnable) {
			Reset();
		}
	}

	/// <summary>
	/// Resets this instance.
	/// </summary>
	void Reset() {
		if (startingState != string.Empty) {
			SetState(startingState);
		}
		else {
			SetState(0);
		}
	}

	/// <summary>
	/// Updates the timer and goes to next if necessary
	/// </summary>
	void Update() {

		if (states[_currentStateIndex].stateDuration > 0) {
			
			_nextStateTimer += Time.deltaTime;
			
			if (_nextStateTimer > states[_currentStateIndex].stateDuration) {
				NextState();
			}
		
		}
	}

	#endregion

	/// <summary>
	/// Goes to next state
	/// </summary>
	[Button]
	public void NextState() {
		if (states[_currentStateIndex].nextStateName != string.Empty) {
			SetState(states[_currentStateIndex].nextStateName);
		}
		else {
			int idx = _currentStateIndex + 1;
			
			if (idx >= states.Count) {
				idx = 0;
			}
			
			SetState(idx);
		}
	}
	
	/// <summary>
	/// Gets the state with state name
	/// </summary>
	public int GetStateIndex(string stateName) {
		return states.FindIndex(
			state => {
				return state.stateName == stateName;
			}
		);
	}

	/// <summary>
	/// Sets the state.
	/// </summary>
	public void SetState(string stateName) {
		
		int idx = GetStateIndex(stateName);
		
		if (idx < 0) {
			Debug.LogError("State " + stateName + " couldnt be found on " + gameObject.name);
			return;
		}
		
		SetState(idx);
	}

	/// <summary>
	/// Sets the state.
	/// </summary>
	private void SetState(int stateIndex) {

		states[_currentStateIndex].Leave(animatorToSetParams);

		_currentStateIndex = stateIndex;
		_nextStateTimer = 0;

		states[_currentStateIndex].Enter(animatorToSetParams);
	}
}
