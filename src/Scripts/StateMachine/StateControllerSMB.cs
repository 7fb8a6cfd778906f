using UnityEngine;

/// <summary>
/// Simple behaviour to change a StateController state when the 
/// animator enter and exits
/// </summary>
public class SMB_SetStateController : StateMachineBehaviour {

	#region Private Variables

	private StateController controller;

	#endregion

	#region Public Variables

	public string onEnterSetState = string.Empty;
	public string onExitSetState = string.Empty;

	#endregion

	/// <summary>
	/// Tries to get a controller
	/// </summary>
	bool GetController(GameObject gameObject) {

		if (controller == null) {
			controller = gameObject.GetComponent<StateController>();
		}

		return controller != null;
	}

	/// <summary>
	/// Called when animator enters
	/// </summary>
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		if (!GetController(animator.gameObject)) return;

		if (onEnterSetState != string.Empty) {
			controller.SetState(onEnterSetState);
		}

	}

	/// <summary>
	/// Calls when animator exists
	/// </summary>
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		
		if (!GetController(animator.gameObject)) return;

		if (onExitSetState != string.Empty) {
			controller.SetState(onExitSetState);
		}

	}

}
