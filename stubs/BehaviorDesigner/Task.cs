// Stand-in for Behavior Designer's task model: Task, Action, Conditional, TaskStatus and the task attributes.
using System;
using System.Collections;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive = 0, Failure = 1, Success = 2, Running = 3 }

    public abstract class Task
    {
        protected GameObject gameObject;
        protected Transform transform;

        public Behavior Owner { get; set; }
        public int ID { get; set; }
        public string FriendlyName { get; set; }

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
        public virtual void OnLateUpdate() { }
        public virtual void OnFixedUpdate() { }
        public virtual void OnEnd() { }
        public virtual void OnPause(bool paused) { }
        public virtual void OnBehaviorRestart() { }
        public virtual void OnBehaviorComplete() { }
        public virtual void OnReset() { }
        public virtual void OnDrawGizmos() { }

        protected T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        protected Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        protected Coroutine StartCoroutine(IEnumerator routine) { return Owner.StartCoroutine(routine); }
        protected void StopCoroutine(Coroutine routine) { Owner.StopCoroutine(routine); }
        protected void StopCoroutine(IEnumerator routine) { Owner.StopCoroutine(routine); }
        protected void StopAllCoroutines() { Owner.StopAllCoroutines(); }

        internal void Bind(Behavior owner)
        {
            Owner = owner;
            gameObject = owner.gameObject;
            transform = owner.transform;
        }

        public override string ToString() { return string.IsNullOrEmpty(FriendlyName) ? GetType().Name : FriendlyName; }
    }

    public abstract class Action : Task { }

    public abstract class Conditional : Task { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class TaskCategoryAttribute : Attribute
    {
        public readonly string category;
        public TaskCategoryAttribute(string category) { this.category = category; }
        public string Category { get { return category; } }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class TaskDescriptionAttribute : Attribute
    {
        public readonly string description;
        public TaskDescriptionAttribute(string description) { this.description = description; }
        public string Description { get { return description; } }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RequiredFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class SharedRequiredAttribute : Attribute { }
}
