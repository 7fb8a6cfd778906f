/*
 * Behavior tree action that calls InvokeEvent on each IEvent component found on the given
 * GameObject.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia
{
	[TaskCategory("JalviVia")]
	[TaskDescription("Does an event. Everything that implements the IEvent interface gets called, including any GenericUnityEvent or even DoPatterns.")]
    public class DoEvent : Action
    {
        [RequiredField]
        public SharedGameObject objectWithIEvent;

        public override TaskStatus OnUpdate()
        {
            GameObject go = objectWithIEvent.Value;
            if(go == null)
            {
                return TaskStatus.Failure;
            }

            // GetComponents searches only this GameObject, not its children. With no IEvent
            // components the loop does nothing and the task still succeeds, so a missing
            // GameObject is the only failure.
            var list = go.GetComponents<IEvent>();
            foreach(IEvent ev in list)
            {
                ev.InvokeEvent();
            }

            return TaskStatus.Success;
        }
    }
}
