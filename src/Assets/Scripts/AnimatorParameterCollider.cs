/*
 * Drives Animator parameters from 2D trigger contacts. Entering sets the enter trigger, sets the
 * inside bool true and sets the outside bool false; leaving does the opposite. OnEnable first puts
 * the animator into the out or in state, so it starts consistent.
 */
using UnityEngine;

/// <summary>
/// Script para ativar booleanos e triggers do animator no onTriggerEnter
/// </summary>
[RequireComponent(typeof(Collider2D))]
public class AnimatorParameterCollider : MonoBehaviour
{
	public Animator animator;
	public bool setAsOutOnEnable = true;
	public string enterTrigger = string.Empty;
	public string exitTrigger = string.Empty;
	public string insideBool = string.Empty;
	public string outsideBool = string.Empty;
	
	public void OnEnable()
	{
		if (setAsOutOnEnable)
			SetAsOut();
		else
			SetAsIn();
	}

	[Button]
	public void SetAsIn()
	{
		if (animator == null)
			return;

		// Empty parameter names are skipped, so any subset of the four names can be left blank.
		if (enterTrigger != string.Empty)
			animator.SetTrigger(enterTrigger);
		
		if (insideBool != string.Empty)
			animator.SetBool(insideBool, true);

		if (outsideBool != string.Empty)
			animator.SetBool(outsideBool, false);
	}

	[Button]
	public void SetAsOut()
	{
		if (animator == null)
			return;
		
		if (exitTrigger != string.Empty)
			animator.SetTrigger(exitTrigger);

		if (insideBool != string.Empty)
			animator.SetBool(insideBool, false);

		if (outsideBool != string.Empty)
			animator.SetBool(outsideBool, true);
	}

	public void OnTriggerEnter2D(Collider2D collision)
	{
		SetAsIn();
	}

	public void OnTriggerExit2D(Collider2D collision)
	{
		SetAsOut();
	}
}
