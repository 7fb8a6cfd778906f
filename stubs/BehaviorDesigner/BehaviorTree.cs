// Stand-in for Behavior Designer's BehaviorTree component: runs its list of tasks as a sequence, one tick per frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class BehaviorTree : MonoBehaviour
    {
        public List<Task> tasks = new List<Task>();

        [SerializeField] private bool restartWhenComplete = true;
        /// <summary>
        /// Unity does not serialize a Dictionary, so these variables exist only as they are set at
        /// runtime, while Behavior Designer saves a tree's variables with it.
        /// </summary>
        [SerializeField] private Dictionary<string, SharedVariable> variables = new Dictionary<string, SharedVariable>();

        private readonly HashSet<Task> _tasksAwake = new HashSet<Task>();
        private readonly Dictionary<Task, TaskStatus> _lastStatus = new Dictionary<Task, TaskStatus>();
        private TaskStatus _executionStatus;
        private int _index;
        private bool _taskStarted, _hasStarted;

        public bool RestartWhenComplete { get { return restartWhenComplete; } set { restartWhenComplete = value; } }
        public TaskStatus ExecutionStatus { get { return _executionStatus; } }

        // Stand-in only: what the tree is doing, for tests.
        public TaskStatus LastSequenceStatus { get; private set; }
        public TaskStatus GetLastStatus(Task task) { return task != null && _lastStatus.TryGetValue(task, out TaskStatus s) ? s : TaskStatus.Inactive; }

        // Stand-in only: the designer adding a task in the editor (defaults from OnReset), then filling its fields.
        public T AddTask<T>(T task) where T : Task
        {
            tasks.Add(task);
            Bind(task);
            task.OnReset();
            return task;
        }

        #region messages
        /// <summary>
        /// Always starts on Start here; Behavior Designer's tree has a start-when-enabled option
        /// that can leave it waiting for EnableBehavior.
        /// </summary>
        private void Start()
        {
            _hasStarted = true;
            EnableBehavior();
        }

        private void OnEnable()
        {
            if (_hasStarted) EnableBehavior();
        }

        private void OnDisable() { DisableBehavior(); }

        private void OnDestroy() { DisableBehavior(); }

        private void Update() { Tick(); }

        private void FixedUpdate()
        {
            if (_executionStatus == TaskStatus.Running && _taskStarted && _index < tasks.Count) tasks[_index].OnFixedUpdate();
        }
        #endregion

        #region control
        /// <summary>
        /// Private here; in Behavior Designer, EnableBehavior and DisableBehavior are public
        /// methods that scripts call to start and stop a tree.
        /// </summary>
        private void EnableBehavior()
        {
            if (_executionStatus == TaskStatus.Running) return;
            foreach (Task t in tasks) if (t != null) Bind(t);
            foreach (Task t in tasks.ToArray())
                if (t != null && _tasksAwake.Add(t)) t.OnAwake();
            _index = 0;
            _taskStarted = false;
            _executionStatus = TaskStatus.Running;
        }

        private void DisableBehavior()
        {
            if (_executionStatus != TaskStatus.Running) return;
            EndCurrentTask();
            _executionStatus = TaskStatus.Inactive;
        }

        private void Tick()
        {
            if (_executionStatus != TaskStatus.Running || tasks.Count == 0) return;
            for (int guard = 0; guard <= tasks.Count; guard++)
            {
                if (_index >= tasks.Count) { CompleteSequence(TaskStatus.Success); return; }
                Task task = tasks[_index];
                if (task == null) { _index++; continue; }
                if (task.Owner != this) Bind(task);
                if (_tasksAwake.Add(task)) task.OnAwake();
                if (!_taskStarted) { _taskStarted = true; task.OnStart(); }
                TaskStatus status = task.OnUpdate();
                _lastStatus[task] = status;
                if (_executionStatus != TaskStatus.Running || !_taskStarted) return;
                if (status != TaskStatus.Success && status != TaskStatus.Failure) return;
                EndCurrentTask();
                if (status == TaskStatus.Failure) { CompleteSequence(TaskStatus.Failure); return; }
                _index++;
            }
        }

        private void EndCurrentTask()
        {
            if (!_taskStarted) return;
            _taskStarted = false;
            if (_index < tasks.Count && tasks[_index] != null) tasks[_index].OnEnd();
        }

        private void CompleteSequence(TaskStatus status)
        {
            LastSequenceStatus = status;
            _index = 0;
            if (!restartWhenComplete) _executionStatus = status;
        }
        #endregion

        #region variables
        /// <summary>
        /// Private here, while Behavior Designer exposes GetVariable publicly for scripts to read a
        /// tree's shared variables.
        /// </summary>
        private SharedVariable GetVariable(string name)
        {
            return name != null && variables.TryGetValue(name, out SharedVariable v) ? v : null;
        }

        public void SetVariable(string name, SharedVariable item)
        {
            if (name == null || item == null) return;
            SharedVariable existing = GetVariable(name);
            if (existing != null && existing.GetType() == item.GetType()) { existing.SetValue(item.GetValue()); return; }
            item.Name = name;
            item.IsShared = true;
            variables[name] = item;
            foreach (Task t in tasks) if (t != null && t.Owner == this) BindSharedFields(t);
        }
        #endregion

        #region binding
        private void Bind(Task task)
        {
            task.Bind(this);
            BindSharedFields(task);
        }

        // Like the designer's inspector: every shared field holds a variable, and named shared ones use the tree's variable.
        private void BindSharedFields(Task task)
        {
            for (Type type = task.GetType(); type != typeof(Task); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!typeof(SharedVariable).IsAssignableFrom(f.FieldType) || f.IsInitOnly) continue;
                    var value = (SharedVariable)f.GetValue(task);
                    if (value == null)
                    {
                        if (!f.FieldType.IsAbstract) f.SetValue(task, Activator.CreateInstance(f.FieldType, true));
                        continue;
                    }
                    if (!value.IsShared || string.IsNullOrEmpty(value.Name)) continue;
                    SharedVariable treeVar = GetVariable(value.Name);
                    if (treeVar == null) variables[value.Name] = value;
                    else if (treeVar != value && f.FieldType.IsInstanceOfType(treeVar)) f.SetValue(task, treeVar);
                }
        }
        #endregion
    }
}
