// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction); not the real engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public sealed class PersistentCall
    {
        public Object target;
        public string methodName;
        public Object objectArgument;
        public string stringArgument;
        public bool? boolArgument;
        internal void Run(object dynArg)
        {
            if (target == null || string.IsNullOrEmpty(methodName)) return;
            object arg = (object)objectArgument ?? stringArgument ?? (object)boolArgument ?? dynArg;
            MethodInfo m = null;
            for (var t = target.GetType(); t != null && m == null; t = t.BaseType)
                foreach (var x in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (x.Name != methodName || x.IsGenericMethodDefinition) continue;
                    var ps = x.GetParameters();
                    if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg)) { m = x; break; }
                    if (ps.Length == 0 && m == null) m = x;
                }
            if (m == null) { Debug.LogError($"UnityEvent: no method {methodName} on {target}"); return; }
            try { m.Invoke(m.IsStatic ? null : target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> calls = new List<Delegate>();
        public void AddPersistentListener(Object target, string methodName) => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        public void AddPersistentListener(Object target, string methodName, string argument) => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, stringArgument = argument });
        public void AddPersistentListener(Object target, string methodName, Object argument) => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, objectArgument = argument });
        public void AddPersistentListener(Object target, string methodName, bool argument) => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, boolArgument = argument });
        internal void Add(Delegate d) { if (d != null) calls.Add(d); }
        /// <summary>
        /// Removes only the last matching delegate; Unity's RemoveListener removes every matching
        /// runtime listener.
        /// </summary>
        internal void Remove(Delegate d) { int i = calls.LastIndexOf(d); if (i >= 0) calls.RemoveAt(i); }
        internal void Fire(object arg, Action<Delegate> call)
        {
            foreach (var p in m_PersistentCalls.ToArray()) p.Run(arg);
            foreach (var d in calls.ToArray())
                try { call(d); } catch (Exception e) { Debug.LogException(e); }
        }
        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => Fire(null, d => ((UnityAction)d)());
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => Fire(arg0, d => ((UnityAction<T0>)d)(arg0));
    }
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        /// <summary>
        /// Persistent calls get only arg0 here, while Unity passes both arguments to dynamic
        /// persistent calls.
        /// </summary>
        public void Invoke(T0 arg0, T1 arg1) => Fire(arg0, d => ((UnityAction<T0, T1>)d)(arg0, arg1));
    }
}
