/*
 * Pairs an InvokeEvent trigger with an OnEventInvoked event for listeners.
 */
using UnityEngine;

public interface IEvent
{
	void InvokeEvent ();

	event DelIEventCalled OnEventInvoked;
}
