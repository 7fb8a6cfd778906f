/*
 * Action that sets the given GameObject's active state to the active flag and succeeds; it fails
 * only when no object is assigned.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia
{
	[TaskCategory("JalviVia/Switches/GameObject")]
	[TaskDescription("Enable or disable a game object.")]
	public class SetActive : Action
	{

		[RequiredField]
		public SharedGameObject objectWithIEvent;
		public SharedBool active;

		public override TaskStatus OnUpdate()
		{
			GameObject go = objectWithIEvent.Value;
			if (go == null)
			{
				return TaskStatus.Failure;
			}

			go.SetActive(active.Value);

			return TaskStatus.Success;
		}
	}
}
