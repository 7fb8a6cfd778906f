/*
 * Fires parameter events of a sibling AnimatorParameterOnInspector when this component is enabled
 * or disabled. Each FunctionSet holds indexes into that component's event array of the matching
 * kind. OnEnable and OnDisable run the onEnable or onDisable indexes in trigger, bool, int, float
 * order. MountBools can fill the bool lists automatically from the events that share one parameter
 * name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(AnimatorParameterOnInspector))]
public class AnimatorParameterOnEnable : MonoBehaviour
{

	[System.Serializable]
	public class FunctionSet
	{
		public List<int> onEnable = new List<int>();
		public List<int> onDisable = new List<int>();
	}

	public FunctionSet triggers;
	public FunctionSet bools;
	public FunctionSet floats;
	public FunctionSet ints;
	
	[Header("If you want to use a bool automatically")]
	public string boolName;
	public bool inverted;
	public bool mountOnAwake;

	AnimatorParameterOnInspector parameterManager;

	private enum AnimatorParameterType
	{
		Trigger,
		Bool,
		Int,
		Float
	}
	
	[Button]
	public void MountBools()
	{
		MountBools(boolName, inverted);
	}

	/// <summary>
	/// Walks boolEvents with i as the array index. Each event naming the parameter goes to onEnable
	/// if its value is true and to onDisable if it is false, swapped when shouldInvert is set.
	/// Indexes are appended, so calling this again repeats them. Example: events [Open=true, Other,
	/// Open=false] with no inversion give onEnable [0] and onDisable [2].
	/// </summary>
	public void MountBools(string boolNameToMount, bool shouldInvert)
	{
		int i = 0;
		if (parameterManager == null)
			parameterManager = GetComponent<AnimatorParameterOnInspector>();

		foreach (var boolFeedback in parameterManager.boolEvents)
		{
			if (boolFeedback.parameterName == boolNameToMount)
			{
				if (boolFeedback.value == true)
				{
					if (shouldInvert)
						bools.onDisable.Add(i);
					else
						bools.onEnable.Add(i);
				}
				else
				{
					if (shouldInvert)
						bools.onEnable.Add(i);
					else
						bools.onDisable.Add(i);
				}
			}
			i++;
		}
	}

	/// <summary>
	/// Cached here so ExecuteFunction can use it; MountBools also looks it up if it is called
	/// before Awake.
	/// </summary>
	private void Awake()
	{
		parameterManager = GetComponent<AnimatorParameterOnInspector>();
		if(mountOnAwake)
			MountBools();
	}

	private void OnEnable()
	{
		Do(triggers, true, AnimatorParameterType.Trigger);
		Do(bools, true, AnimatorParameterType.Bool);
		Do(ints, true, AnimatorParameterType.Int);
		Do(floats, true, AnimatorParameterType.Float);
	}

	private void OnDisable()
	{
		Do(triggers, false, AnimatorParameterType.Trigger);
		Do(bools, false, AnimatorParameterType.Bool);
		Do(ints, false, AnimatorParameterType.Int);
		Do(floats, false, AnimatorParameterType.Float);
	}

	private void Do(FunctionSet set, bool isEnabling, AnimatorParameterType type)
	{
		if (isEnabling)
		{
			foreach (int s in set.onEnable)
			{
				ExecuteFunction(type, s);
			}
		}
		else
		{
			foreach (int s in set.onDisable)
			{
				ExecuteFunction(type, s);
			}
		}
	}

	private void ExecuteFunction(AnimatorParameterType parameterType, int function)
	{
		
		switch (parameterType)
		{
			case AnimatorParameterType.Trigger:
				parameterManager.ExecuteTriggerEvent(function);
				break;
			case AnimatorParameterType.Bool:
				parameterManager.ExecuteBoolEvent(function);
				break;
			case AnimatorParameterType.Int:
				parameterManager.ExecuteIntEvent(function);
				break;
			case AnimatorParameterType.Float:
				parameterManager.ExecuteFloatEvent(function);
				break;
			default:
				break;
		}
	}

}
