// Stand-in for NodeCanvas's framework (blackboards, parameters, action tasks); a small working replacement, not the real package.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ParadoxNotion
{
    public enum CompactStatus { Failure = 0, Success = 1 }
}

namespace NodeCanvas.Framework
{
    public enum Status { Failure = 0, Success = 1, Running = 2, Resting = 3 }

    [AttributeUsage(AttributeTargets.Field)]
    public class BlackboardOnlyAttribute : Attribute { }

    [Serializable]
    public class Variable
    {
        public string name;
        [SerializeField] object _value;
        [NonSerialized] public Func<object> getter;
        [NonSerialized] public Action<object> setter;
        public object value
        {
            get { return getter != null ? getter() : _value; }
            set { if (setter != null) setter(value); else if (getter == null) _value = value; }
        }
        public override string ToString() { return name + " = " + value; }
    }

    // Named variables; a variable may be bound to a getter/setter (like a property-bound variable).
    public class Blackboard : MonoBehaviour
    {
        [SerializeField] List<Variable> _variables = new List<Variable>();

        public IEnumerable<Variable> variables { get { return _variables; } }

        public Variable GetVariable(string varName) { return _variables.Find(v => v.name == varName); }

        public T GetValue<T>(string varName)
        {
            var v = GetVariable(varName);
            return v != null && v.value is T t ? t : default(T);
        }

        public Variable SetValue(string varName, object value)
        {
            var v = GetVariable(varName);
            if (v == null) return AddVariable(varName, value);
            v.value = value;
            return v;
        }

        public Variable AddVariable(string varName, object value)
        {
            var v = GetVariable(varName);
            if (v == null) _variables.Add(v = new Variable { name = varName });
            v.getter = null; v.setter = null; v.value = value;
            return v;
        }

        public Variable AddVariable(string varName, Func<object> getter, Action<object> setter = null)
        {
            var v = AddVariable(varName, (object)null);
            v.getter = getter; v.setter = setter;
            return v;
        }


        internal override void OnCloned(UnityEngine.Object original)
        {
            _variables = ((Blackboard)original)._variables.Select(v => new Variable { name = v.name, value = v.getter == null ? v.value : null, getter = v.getter, setter = v.setter }).ToList();
        }
    }

    // Found by its GameObject's name; parameters named "BlackboardName/variable" read it.
    public class GlobalBlackboard : Blackboard
    {
        public static GlobalBlackboard Find(string bbName)
        {
            return UnityEngine.Object.FindObjectsOfType<GlobalBlackboard>().FirstOrDefault(b => b.name == bbName);
        }
    }

    // Bound to a blackboard variable when name is set, otherwise holds a plain value.
    [Serializable]
    public abstract class BBParameter
    {
        public string name;
        [NonSerialized] public Blackboard bb;

        public bool useBlackboard { get { return !string.IsNullOrEmpty(name); } }
        public abstract object objectValue { get; set; }
        public abstract Type varType { get; }

        protected Variable varRef
        {
            get
            {
                if (!useBlackboard) return null;
                var slash = name.IndexOf('/');
                if (slash >= 0) return GlobalBlackboard.Find(name.Substring(0, slash))?.GetVariable(name.Substring(slash + 1));
                return bb == null ? null : bb.GetVariable(name);
            }
        }

        internal BBParameter Copy() { return (BBParameter)MemberwiseClone(); }

        public override string ToString() { return useBlackboard ? "$" + name : (objectValue == null ? "null" : objectValue.ToString()); }
    }

    [Serializable]
    public class BBParameter<T> : BBParameter
    {
        [SerializeField] T _value;

        public BBParameter() { }
        public BBParameter(T value) { _value = value; }

        public T value
        {
            get
            {
                if (!useBlackboard) return _value;
                var v = varRef;
                return v != null && v.value is T t ? t : default(T);
            }
            set
            {
                if (!useBlackboard) { _value = value; return; }
                var v = varRef;
                if (v != null) v.value = value;
                else if (bb != null && name.IndexOf('/') < 0) bb.SetValue(name, value);
            }
        }

        public override object objectValue { get { return value; } set { this.value = value is T t ? t : default(T); } }
        public override Type varType { get { return typeof(T); } }

        public static implicit operator BBParameter<T>(T value) { return new BBParameter<T>(value); }
    }

    public abstract class Task
    {
        [NonSerialized] Component _agent;
        [NonSerialized] Blackboard _blackboard;
        [NonSerialized] internal bool inited;

        protected Task()
        {
            foreach (var f in ParamFields(GetType()))
                if (f.GetValue(this) == null) f.SetValue(this, Activator.CreateInstance(f.FieldType));
        }

        internal static IEnumerable<FieldInfo> ParamFields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(BBParameter).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) yield return f;
        }

        public Component agent { get { return _agent; } }
        public Blackboard blackboard { get { return _blackboard; } }
        public virtual string name { get { return GetType().Name; } }
        protected virtual string info { get { return name; } }

        public BBParameter[] GetParameters() { return ParamFields(GetType()).Select(f => (BBParameter)f.GetValue(this)).Where(p => p != null).ToArray(); }

        protected virtual Component ResolveAgent(Component owner) { return owner; }

        // Binds the task to its owner: resolves the agent and gives unbound parameters the owner's blackboard.
        internal void Bind(Component owner, Blackboard bb)
        {
            _agent = owner == null ? null : ResolveAgent(owner);
            _blackboard = bb;
            foreach (var p in GetParameters()) if (p.bb == null) p.bb = bb;
        }

        internal Task Clone()
        {
            var c = (Task)MemberwiseClone();
            foreach (var f in ParamFields(GetType()))
                if (f.GetValue(this) is BBParameter p) f.SetValue(c, p.Copy());
            c.inited = false;
            return c;
        }

        public override string ToString() { return info; }
    }

    public abstract class ActionTask : Task
    {
        [NonSerialized] Status _status = Status.Resting;
        [NonSerialized] float _elapsed;

        public bool isRunning { get; private set; }
        public bool isPaused { get; private set; }
        public float elapsedTime { get { return isRunning ? _elapsed : 0f; } }

        protected virtual string OnInit() { return null; }
        protected virtual void OnExecute() { }
        protected virtual void OnUpdate() { }
        protected virtual void OnStop() { }
        protected virtual void OnPause() { }

        // One tick: OnExecute (then OnUpdate) on the first, OnUpdate while running. Returns Running, or the
        // final status once (also when EndAction was called between ticks), after which the task rests.
        public Status ExecuteAction()
        {
            // Takes no arguments here and works with the agent and blackboard set earlier by Bind,
            // whereas NodeCanvas's ExecuteAction receives the agent and blackboard on each call.
            isPaused = false;
            if (!isRunning && _status == Status.Resting)
            {
                if (!inited)
                {
                    inited = true;
                    var err = agent == null ? "no agent of the needed type" : OnInit();
                    if (err != null) { inited = false; Debug.LogError("Task " + name + ": " + err); return Status.Failure; }
                }
                isRunning = true; _status = Status.Running; _elapsed = 0f;
                OnExecute();
                if (isRunning) OnUpdate();
            }
            else if (isRunning)
            {
                _elapsed += Time.deltaTime;
                OnUpdate();
            }
            var s = _status;
            if (s != Status.Running) _status = Status.Resting;
            return s;
        }

        public void EndAction() { EndAction(true); }

        public void EndAction(bool? success)
        {
            if (!isRunning) return;
            isRunning = false;
            _status = success == null ? Status.Resting : (success.Value ? Status.Success : Status.Failure);
            OnStop();
        }

        public void PauseAction()
        {
            if (!isRunning || isPaused) return;
            isPaused = true;
            OnPause();
        }

        // Interrupts a running action (OnStop) and forgets an unread result.
        public void ResetAction()
        {
            if (isRunning) EndAction(null);
            _status = Status.Resting;
            isPaused = false;
        }
    }

    public abstract class ActionTask<T> : ActionTask where T : Component
    {
        public new T agent { get { return base.agent as T; } }
        protected override Component ResolveAgent(Component owner) { return owner is T t ? t : owner.GetComponent<T>(); }
    }
}
