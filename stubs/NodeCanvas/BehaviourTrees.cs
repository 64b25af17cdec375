// Stand-in for NodeCanvas's behaviour trees (tree, nodes, owner) and its Wait action; a small working replacement, not the real package.
using System;
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;
using ParadoxNotion;
using UnityEngine;

namespace NodeCanvas.BehaviourTrees
{
    public abstract class BTNode
    {
        public string name;
        public Status status { get; private set; } = Status.Resting;
        public virtual IEnumerable<BTNode> children { get { return Enumerable.Empty<BTNode>(); } }

        public Status Execute(BehaviourTree graph) { return status = OnExecute(graph); }
        protected abstract Status OnExecute(BehaviourTree graph);

        // Back to rest; running tasks below are interrupted.
        public virtual void Reset() { status = Status.Resting; foreach (var c in children) c.Reset(); }
        public virtual void Pause() { foreach (var c in children) c.Pause(); }
        internal virtual IEnumerable<Task> tasks { get { return Enumerable.Empty<Task>(); } }
        internal abstract BTNode Clone();
        public override string ToString() { return name ?? GetType().Name; }
    }

    public abstract class BTComposite : BTNode
    {
        public List<BTNode> nodes = new List<BTNode>();
        protected int current;
        public override IEnumerable<BTNode> children { get { return nodes; } }

        public T AddChild<T>() where T : BTNode, new() { var n = new T(); nodes.Add(n); return n; }
        public BTComposite Add(params BTNode[] more) { nodes.AddRange(more); return this; }
        public override void Reset() { current = 0; base.Reset(); }

        internal override BTNode Clone()
        {
            var c = (BTComposite)MemberwiseClone();
            c.nodes = nodes.Select(n => n.Clone()).ToList();
            c.Reset();
            return c;
        }

        // Runs children from the current one; stops on `stopOn`, else ends with the opposite.
        protected Status Run(BehaviourTree graph, Status stopOn)
        {
            for (; current < nodes.Count; current++)
            {
                var s = nodes[current].Execute(graph);
                if (s == Status.Running) return s;
                if (s == stopOn) { Reset(); return s; }
            }
            Reset();
            return stopOn == Status.Failure ? Status.Success : Status.Failure;
        }
    }

    // Children in order until one fails (Failure) or all succeed (Success).
    public class Sequencer : BTComposite
    {
        public Sequencer() { }
        public Sequencer(params BTNode[] children) { nodes.AddRange(children); }
        /// <summary>
        /// The dynamic and random options of NodeCanvas's Sequencer are missing. Children always
        /// run in list order, resuming at the one left Running.
        /// </summary>
        protected override Status OnExecute(BehaviourTree graph) { return Run(graph, Status.Failure); }
    }

    public class ActionNode : BTNode
    {
        public ActionTask action;
        public ActionNode() { }
        public ActionNode(ActionTask action) { this.action = action; }
        protected override Status OnExecute(BehaviourTree graph) { return action == null ? Status.Success : action.ExecuteAction(); }
        public override void Reset() { action?.ResetAction(); base.Reset(); }
        public override void Pause() { action?.PauseAction(); }
        internal override IEnumerable<Task> tasks { get { return action == null ? base.tasks : new Task[] { action }; } }
        internal override BTNode Clone() { var c = (ActionNode)MemberwiseClone(); c.action = (ActionTask)action?.Clone(); c.Reset(); return c; }
    }

    // Runs another tree's root in this tree's context (same agent and blackboard).
    public class SubTree : BTNode
    {
        public BehaviourTree subTree;
        public SubTree() { }
        public SubTree(BehaviourTree subTree) { this.subTree = subTree; }
        public override IEnumerable<BTNode> children { get { return subTree?.primeNode == null ? base.children : new[] { subTree.primeNode }; } }
        protected override Status OnExecute(BehaviourTree graph) { return subTree?.primeNode == null ? Status.Success : subTree.primeNode.Execute(graph); }
        internal override BTNode Clone() { var c = (SubTree)MemberwiseClone(); c.subTree = subTree?.Clone(); c.Reset(); return c; }
    }

    // A tree built in code: set primeNode (the root). Each owner runs its own copy.
    public class BehaviourTree : ScriptableObject
    {
        public BTNode primeNode;
        [NonSerialized] public List<BTNode> allNodes = new List<BTNode>();
        public Component agent { get; private set; }
        public Blackboard blackboard { get; private set; }

        public static BehaviourTree Create(string name, BTNode root)
        {
            var t = CreateInstance<BehaviourTree>();
            t.name = name; t.primeNode = root;
            return t;
        }

        public T AddNode<T>() where T : BTNode, new() { var n = new T(); (allNodes ??= new List<BTNode>()).Add(n); if (primeNode == null) primeNode = n; return n; }

        public IEnumerable<BTNode> GetAllNodes()
        {
            var seen = new List<BTNode>();
            var stack = new Stack<BTNode>();
            if (primeNode != null) stack.Push(primeNode);
            while (stack.Count > 0)
            {
                var n = stack.Pop();
                if (seen.Contains(n)) continue;
                seen.Add(n);
                foreach (var c in n.children) stack.Push(c);
            }
            return seen;
        }

        public IEnumerable<Task> GetAllTasks() { return GetAllNodes().SelectMany(n => n.tasks); }

        public BBParameter[] GetDefinedParameters() { return GetAllTasks().SelectMany(t => t.GetParameters()).ToArray(); }

        public BehaviourTree Clone()
        {
            var t = CreateInstance<BehaviourTree>();
            t.name = name;
            t.primeNode = primeNode?.Clone();
            return t;
        }

        internal override void OnCloned(UnityEngine.Object original) { primeNode = ((BehaviourTree)original).primeNode?.Clone(); }

        internal void Bind(Component owner, Blackboard bb)
        {
            agent = owner; blackboard = bb;
            foreach (var task in GetAllTasks()) task.Bind(owner, bb);
        }

        public Status Tick() { return primeNode == null ? Status.Success : primeNode.Execute(this); }
        public void ResetNodes() { primeNode?.Reset(); }
        public void PauseNodes() { primeNode?.Pause(); }
    }

    // Runs `behaviour` on this GameObject: a copy is made per owner on the first start; ticks in Update.
    public class BehaviourTreeOwner : MonoBehaviour
    {
        [SerializeField] BehaviourTree _behaviour;
        [SerializeField] Blackboard _blackboard;
        public bool repeat = true;
        [NonSerialized] BehaviourTree _instance;

        [field: NonSerialized] public bool isRunning { get; private set; }
        [field: NonSerialized] public bool isPaused { get; private set; }
        [field: NonSerialized] public Status lastStatus { get; private set; } = Status.Resting;

        public BehaviourTree behaviour
        {
            get { return _instance ?? _behaviour; }
            set { if (isRunning || isPaused) StopBehaviour(); _behaviour = value; _instance = null; }
        }
        public BehaviourTree graph { get { return behaviour; } set { behaviour = value; } }

        public Blackboard blackboard
        {
            get { if (_blackboard == null) _blackboard = GetComponent<Blackboard>(); return _blackboard; }
            set { _blackboard = value; _instance?.Bind(this, value); }
        }

        public void StartBehaviour()
        {
            if (isPaused) { isPaused = false; isRunning = true; return; }
            if (isRunning || _behaviour == null) return;
            if (_instance == null) _instance = _behaviour.Clone();
            _instance.Bind(this, blackboard);
            isRunning = true;
        }

        public void StopBehaviour(bool success = true)
        {
            if (!isRunning && !isPaused) return;
            isRunning = isPaused = false;
            _instance?.ResetNodes();
            lastStatus = success ? Status.Success : Status.Failure;
        }

        public void PauseBehaviour()
        {
            if (!isRunning) return;
            isRunning = false; isPaused = true;
            _instance?.PauseNodes();
        }

        public Status Tick()
        {
            if (!isRunning || _instance == null) return Status.Resting;
            var s = lastStatus = _instance.Tick();
            if (s != Status.Running && isRunning)
            {
                _instance.ResetNodes();
                if (!repeat) StopBehaviour(s == Status.Success);
            }
            return s;
        }

        /// <summary>
        /// Nothing here starts the tree when the component is enabled. NodeCanvas's owner by
        /// default starts its behaviour in OnEnable, so with this stub StartBehaviour must be
        /// called before Update ticks anything.
        /// </summary>
        void Update() { Tick(); }
        void OnDestroy() { StopBehaviour(); }
    }
}

namespace NodeCanvas.Tasks.Actions
{
    // Ends after waitTime scaled seconds with finishStatus.
    public class Wait : ActionTask
    {
        public BBParameter<float> waitTime = 1f;
        public CompactStatus finishStatus = CompactStatus.Success;

        protected override string info { get { return "Wait " + waitTime + " sec."; } }

        protected override void OnUpdate()
        {
            if (elapsedTime >= waitTime.value) EndAction(finishStatus == CompactStatus.Success);
        }
    }
}
