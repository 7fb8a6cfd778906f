/*
 * Fires the inherited event whenever the required CheckBounds raises OnInsideBounds, listening
 * only while enabled.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(CheckBounds))]
public class OnCheckBoundsEvent : GeneralUnityEvent
{
	CheckBounds bounds;

	private void Awake()
	{
		bounds = GetComponent<CheckBounds>();
	}

	public void OnEnable()
	{
		bounds.OnInsideBounds += InvokeEvent;
	}

	public void OnDisable()
	{
		bounds.OnInsideBounds -= InvokeEvent;
	}
}
