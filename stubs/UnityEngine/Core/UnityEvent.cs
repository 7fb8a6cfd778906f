// Stand-in for UnityEngine.Events: UnityEvent with inspector-wired (persistent) calls and runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public UnityEventCallState callState = UnityEventCallState.RuntimeOnly;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> _runtime = new List<Delegate>();

        private List<Delegate> Runtime { get { return _runtime ?? (_runtime = new List<Delegate>()); } }

        /// <summary>Stand-in only: what the inspector wires; the scene builders and tests call it.</summary>
        public void AddPersistentCall(Object target, string methodName, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].target; }

        protected void AddDelegate(Delegate d) { if (d != null) Runtime.Add(d); }
        protected void RemoveDelegate(Delegate d) { int i = Runtime.LastIndexOf(d); if (i >= 0) Runtime.RemoveAt(i); }

        protected void InvokeAll(object[] args)
        {
            Delegate[] runtime = Runtime.ToArray(); // like Unity, the whole call list is taken before any of it runs
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.callState == UnityEventCallState.Off || !Object.Alive(call.target) || string.IsNullOrEmpty(call.methodName)) continue;
                MethodInfo m = FindMethod(call.target.GetType(), call.methodName, args, call.argument, out object[] callArgs);
                if (m == null) { Debug.LogError("UnityEvent: no method " + call.methodName + " on " + call.target.GetType().Name); continue; }
                // In this stub, an exception from a persistent call is logged, and the remaining
                // calls and listeners still run. Unity does not catch such exceptions inside
                // Invoke.
                try { m.Invoke(call.target, callArgs); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
            foreach (Delegate d in runtime)
            {
                try { d.DynamicInvoke(args); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
            }
        }

        /// <summary>
        /// Unity stores each persistent call's chosen signature. This stub infers it in three
        /// passes: first a one-parameter method that accepts the stored argument, then a method
        /// whose parameters match the event's arguments, where null matches any parameter, and
        /// finally a parameterless method.
        /// </summary>
        private static MethodInfo FindMethod(Type type, string name, object[] args, object argument, out object[] callArgs)
        {
            var candidates = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(mi => mi.Name == name && !mi.ContainsGenericParameters).ToArray();
            foreach (MethodInfo mi in candidates)
            {
                ParameterInfo[] ps = mi.GetParameters();
                if (argument != null && ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(argument)) { callArgs = new[] { argument }; return mi; }
            }
            foreach (MethodInfo mi in candidates)
            {
                ParameterInfo[] ps = mi.GetParameters();
                if (args.Length > 0 && ps.Length == args.Length && ps.Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(x => x))
                { callArgs = args; return mi; }
            }
            foreach (MethodInfo mi in candidates)
                if (mi.GetParameters().Length == 0) { callArgs = null; return mi; }
            callArgs = null;
            return null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(new object[] { arg0, arg1 }); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokeAll(new object[] { arg0, arg1, arg2 }); }
    }
}
