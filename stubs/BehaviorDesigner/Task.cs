// Stand-in for Behavior Designer's task model: Task, Action, Conditional, TaskStatus and the task attributes.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive = 0, Failure = 1, Success = 2, Running = 3 }

    public abstract class Task
    {
        protected Transform transform;

        internal BehaviorTree Owner { get; private set; }

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
        public virtual void OnFixedUpdate() { }
        public virtual void OnEnd() { }
        public virtual void OnReset() { }

        internal void Bind(BehaviorTree owner)
        {
            Owner = owner;
            transform = owner.transform;
        }
    }

    public abstract class Action : Task { }

    public abstract class Conditional : Task { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class TaskCategoryAttribute : Attribute
    {
        /// <summary>
        /// Discards its argument, as does TaskDescriptionAttribute below; Behavior Designer's
        /// attributes keep the text for the editor.
        /// </summary>
        public TaskCategoryAttribute(string category) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class TaskDescriptionAttribute : Attribute
    {
        public TaskDescriptionAttribute(string description) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RequiredFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class SharedRequiredAttribute : Attribute { }
}
