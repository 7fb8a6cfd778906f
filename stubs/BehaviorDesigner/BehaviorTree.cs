// Stand-in for Behavior Designer's Behavior/BehaviorTree component: runs its list of tasks as a sequence, one tick per frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class Behavior : MonoBehaviour
    {
        public delegate void BehaviorHandler(Behavior behavior);

        public event BehaviorHandler OnBehaviorStart;
        public event BehaviorHandler OnBehaviorRestart;
        public event BehaviorHandler OnBehaviorEnd;

        public List<Task> tasks = new List<Task>();

        [SerializeField] private bool startWhenEnabled = true;
        [SerializeField] private bool pauseWhenDisabled;
        [SerializeField] private bool restartWhenComplete = true;
        [SerializeField] private bool resetValuesOnRestart;
        [SerializeField] private string behaviorName = "Behavior";
        [SerializeField] private int group;
        [SerializeField] private Dictionary<string, SharedVariable> variables = new Dictionary<string, SharedVariable>();

        private Func<Behavior> _origin;
        private readonly HashSet<Task> _tasksAwake = new HashSet<Task>();
        private readonly Dictionary<Task, TaskStatus> _lastStatus = new Dictionary<Task, TaskStatus>();
        private TaskStatus _executionStatus;
        private int _index;
        private bool _taskStarted, _paused, _hasStarted;

        protected Behavior() { _origin = () => this; }

        public bool StartWhenEnabled { get { return startWhenEnabled; } set { startWhenEnabled = value; } }
        public bool PauseWhenDisabled { get { return pauseWhenDisabled; } set { pauseWhenDisabled = value; } }
        public bool RestartWhenComplete { get { return restartWhenComplete; } set { restartWhenComplete = value; } }
        public bool ResetValuesOnRestart { get { return resetValuesOnRestart; } set { resetValuesOnRestart = value; } }
        public string BehaviorName { get { return behaviorName; } set { behaviorName = value; } }
        public int Group { get { return group; } set { group = value; } }
        public TaskStatus ExecutionStatus { get { return _executionStatus; } }

        // Stand-in only: what the tree is doing, for tests.
        public Task CurrentTask { get { return _executionStatus == TaskStatus.Running && _index < tasks.Count ? tasks[_index] : null; } }
        public bool IsPaused { get { return _paused; } }
        public TaskStatus LastSequenceStatus { get; private set; }
        public int CompletedSequences { get; private set; }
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
        private void Awake() { AdoptClonedTasks(); }

        private void Start()
        {
            _hasStarted = true;
            if (startWhenEnabled) EnableBehavior();
        }

        private void OnEnable()
        {
            if (_hasStarted && startWhenEnabled) EnableBehavior();
        }

        private void OnDisable()
        {
            if (_executionStatus == TaskStatus.Running && !_paused) DisableBehavior(pauseWhenDisabled);
        }

        private void OnDestroy()
        {
            if (_executionStatus == TaskStatus.Running) DisableBehavior(false);
        }

        private void Update() { Tick(); }

        private void FixedUpdate()
        {
            if (_executionStatus == TaskStatus.Running && !_paused && _taskStarted && _index < tasks.Count) tasks[_index].OnFixedUpdate();
        }

        private void LateUpdate()
        {
            if (_executionStatus == TaskStatus.Running && !_paused && _taskStarted && _index < tasks.Count) tasks[_index].OnLateUpdate();
        }
        #endregion

        #region control
        public void EnableBehavior()
        {
            if (_executionStatus == TaskStatus.Running)
            {
                if (!_paused) return;
                _paused = false;
                foreach (Task t in tasks) if (t != null) t.OnPause(false);
                return;
            }
            AdoptClonedTasks();
            foreach (Task t in tasks) if (t != null) Bind(t);
            foreach (Task t in tasks.ToArray())
                if (t != null && _tasksAwake.Add(t)) t.OnAwake();
            _index = 0;
            _taskStarted = false;
            _executionStatus = TaskStatus.Running;
            OnBehaviorStart?.Invoke(this);
        }

        public void DisableBehavior() { DisableBehavior(false); }

        public void DisableBehavior(bool pause)
        {
            if (_executionStatus != TaskStatus.Running) return;
            if (pause)
            {
                if (_paused) return;
                _paused = true;
                foreach (Task t in tasks) if (t != null) t.OnPause(true);
                return;
            }
            EndCurrentTask();
            _paused = false;
            _executionStatus = TaskStatus.Inactive;
            foreach (Task t in tasks) if (t != null) t.OnBehaviorComplete();
            OnBehaviorEnd?.Invoke(this);
        }

        private void Tick()
        {
            if (_executionStatus != TaskStatus.Running || _paused || tasks.Count == 0) return;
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
                if (_executionStatus != TaskStatus.Running || _paused || !_taskStarted) return;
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
            CompletedSequences++;
            _index = 0;
            if (restartWhenComplete)
            {
                foreach (Task t in tasks)
                {
                    if (t == null) continue;
                    if (resetValuesOnRestart) t.OnReset();
                    t.OnBehaviorRestart();
                }
                OnBehaviorRestart?.Invoke(this);
                return;
            }
            _executionStatus = status;
            foreach (Task t in tasks) if (t != null) t.OnBehaviorComplete();
            OnBehaviorEnd?.Invoke(this);
        }
        #endregion

        #region variables
        public SharedVariable GetVariable(string name)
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

        public void SetVariableValue(string name, object value)
        {
            SharedVariable existing = GetVariable(name);
            if (existing != null) existing.SetValue(value);
            else if (value is SharedVariable shared) SetVariable(name, shared);
            else Debug.LogError("Error: No variable exists with name " + name);
        }

        public List<SharedVariable> GetAllVariables() { return variables.Values.ToList(); }
        #endregion

        #region finding tasks
        public T FindTask<T>() where T : Task { return tasks.OfType<T>().FirstOrDefault(); }
        public List<T> FindTasks<T>() where T : Task { return tasks.OfType<T>().ToList(); }
        public Task FindTaskWithName(string taskName) { return tasks.FirstOrDefault(t => t != null && t.FriendlyName == taskName); }
        #endregion

        #region binding
        private void Bind(Task task)
        {
            task.Bind(this);
            BindSharedFields(task);
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Task) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) yield return f;
        }

        // Like the designer's inspector: every shared field holds a variable, and named shared ones use the tree's variable.
        private void BindSharedFields(Task task)
        {
            foreach (FieldInfo f in SerializedFields(task.GetType()))
            {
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

        // Instantiate copies the component's fields; like Behavior Designer deserializing its own copy, a clone gets its own
        // tasks, whose references into the cloned hierarchy point at the clones.
        private void AdoptClonedTasks()
        {
            Behavior origin = _origin();
            if (ReferenceEquals(origin, this)) return;
            _origin = () => this;
            OnBehaviorStart = OnBehaviorRestart = OnBehaviorEnd = null;
            _tasksAwake.Clear();
            _lastStatus.Clear();
            _executionStatus = TaskStatus.Inactive;
            _index = 0;
            _taskStarted = _paused = _hasStarted = false;
            LastSequenceStatus = TaskStatus.Inactive;
            CompletedSequences = 0;

            var map = new Dictionary<UnityEngine.Object, UnityEngine.Object>();
            if (origin.gameObject != null)
            {
                Transform a = origin.transform, b = transform;
                while (a.parent != null && b.parent != null && a.parent != b.parent && a.GetSiblingIndex() == b.GetSiblingIndex()
                       && a.parent.childCount == b.parent.childCount)
                {
                    a = a.parent; b = b.parent;
                }
                MapHierarchy(a.gameObject, b.gameObject, map);
            }
            var copies = new Dictionary<Task, Task>();
            foreach (Task t in tasks)
                if (t != null && !copies.ContainsKey(t)) copies[t] = (Task)Activator.CreateInstance(t.GetType(), true);
            foreach (var kv in copies)
            {
                Engine.CopyFields(kv.Key, kv.Value, map);
                foreach (FieldInfo f in SerializedFields(kv.Key.GetType()))
                    if (typeof(Task).IsAssignableFrom(f.FieldType) && f.GetValue(kv.Key) is Task r)
                        f.SetValue(kv.Value, copies.TryGetValue(r, out Task c) ? c : r);
                kv.Value.Owner = null;
            }
            for (int i = 0; i < tasks.Count; i++) if (tasks[i] != null) tasks[i] = copies[tasks[i]];
            foreach (Task t in tasks) if (t != null) Bind(t);
        }

        private static void MapHierarchy(GameObject a, GameObject b, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            map[a] = b;
            if (a._components.Count == b._components.Count)
                for (int i = 0; i < a._components.Count; i++)
                    if (a._components[i].GetType() == b._components[i].GetType()) map[a._components[i]] = b._components[i];
            if (a.transform.childCount != b.transform.childCount) return;
            for (int i = 0; i < a.transform.childCount; i++) MapHierarchy(a.transform.GetChild(i).gameObject, b.transform.GetChild(i).gameObject, map);
        }
        #endregion
    }

    public class BehaviorTree : Behavior { }
}
