/*
 * Timed switch built on TurnOnForAWhileAction that activates a GameObject while the task runs and
 * deactivates it when the task ends; invert swaps the two states. A null object makes both
 * switches no-ops while the timer still runs to Success.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia
{
	[TaskCategory("JalviVia/Switches/GameObject")]
	[TaskDescription("Turn on an object for a while, then returns success. This never returns failure, it works anyway.")]
	public class TurnOnGameObjectForAWhile : TurnOnForAWhileAction
    {
		[RequiredField]
		public SharedGameObject objectToTurnOn;
		public SharedBool invert;

		private float timeRightNow;
		private bool alreadyStarted;

		protected override void TurnOn()
		{
			if (objectToTurnOn.Value != null)
				objectToTurnOn.Value.SetActive(!invert.Value);
		}

		protected override void TurnOff()
		{
			if (objectToTurnOn.Value != null)
				objectToTurnOn.Value.SetActive(invert.Value);
		}

	}
}
