/*
 * Mirrors float, int and bool parameters from one Animator onto another each frame. Start builds
 * the list once, keeping only those copyFrom parameters whose name hash and type both exist on
 * copyTo, and Update copies their values. Without copyFrom the component removes itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimatorParameterCopy : MonoBehaviour 
{
	[Header("Caution: Won't work with triggers!")]
	public Animator copyFrom;
	public Animator copyTo;

	List<AnimatorControllerParameter> listOfCopies;

	private void Reset()
	{
		copyTo = GetComponentInParent<Animator>();
	}
	
	private void Start()
	{
		if(copyFrom == null)
		{
			enabled = false;
			Destroy(this);
			return;
		}
		
		// The capacity is the smaller parameter count, since no more matches than that are
		// possible.
		listOfCopies = new List<AnimatorControllerParameter>(Mathf.Min(copyTo.parameters.Length, copyFrom.parameters.Length));
		foreach(AnimatorControllerParameter par in copyFrom.parameters)
		{
			if(HasParameter(par))
				listOfCopies.Add(par);
		}

	}
	
	private void Update()
	{
		foreach(AnimatorControllerParameter par in listOfCopies)
		{
			switch (par.type)
			{
				case AnimatorControllerParameterType.Float:
					copyTo.SetFloat(par.nameHash, copyFrom.GetFloat(par.nameHash));
					break;
				case AnimatorControllerParameterType.Int:
					copyTo.SetInteger(par.nameHash, copyFrom.GetInteger(par.nameHash));
					break;
				case AnimatorControllerParameterType.Bool:
					copyTo.SetBool(par.nameHash, copyFrom.GetBool(par.nameHash));
					break;
				// Trigger parameters can match in Start but are not copied here.
				case AnimatorControllerParameterType.Trigger:
					break;
			}

		}
	}
	
	private bool HasParameter(AnimatorControllerParameter par)
	{
		foreach(AnimatorControllerParameter targetPar in copyTo.parameters)
		{
			if(par.nameHash == targetPar.nameHash && par.type == targetPar.type)
			{
				return true;
			}
		}
		return false;
	}


}
