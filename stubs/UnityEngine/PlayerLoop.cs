// Stand-in for Unity's UnityEngine player loop (Engine driver, Time, MonoBehaviour, coroutines, invokes); not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float Step = 1f / 30f;
        static readonly List<Action> later = new List<Action>();
        public static int FrameCount { get; private set; }
        public static event Action Resetting;
        public static void Later(Action a) { if (a != null) later.Add(a); }
        /// <summary>
        /// Unlike Unity, frames advance only when Run or Frame is called, and each frame moves time
        /// forward by exactly Step.
        /// </summary>
        public static void Run(float seconds) { for (int n = (int)Math.Ceiling(seconds / Step - 1e-3); n > 0; n--) Frame(); }
        public static void Frame()
        {
            FrameCount++;
            Time.Advance();
            var acts = later.ToArray(); later.Clear();
            foreach (var a in acts) World.Guard(a);
            var comps = World.ticking.ToArray();
            foreach (var c in comps)
                if (World.Live(c) && !c.started)
                {
                    c.started = true;
                    var m = World.Msgs(c.GetType()).Start;
                    if (m == null) continue;
                    if (World.Invoke(c, m, null) is IEnumerator e && c is MonoBehaviour mb && World.Live(c)) mb.StartCoroutine(e);
                }
            // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more times
            // per frame according to fixedDeltaTime, which this stub stores but never reads.
            foreach (var c in comps) if (World.Live(c) && c.started) World.Call(c, World.Msgs(c.GetType()).FixedUpdate);
            foreach (var c in comps) if (World.Live(c) && c.started) World.Call(c, World.Msgs(c.GetType()).Update);
            World.RunCoroutines(false);
            World.RunInvokes();
            foreach (var c in comps) if (World.Live(c) && c.started) World.Call(c, World.Msgs(c.GetType()).LateUpdate);
            World.RunCoroutines(true);
            var due = World.pendingDestroy.Where(p => p.at <= Time.timeD + 1e-5).ToList();
            World.pendingDestroy.RemoveAll(p => p.at <= Time.timeD + 1e-5);
            foreach (var p in due) World.DestroyNow(p.obj);
            Input.EndFrame();
            World.Compact();
        }
        public static void ApplicationPause(bool paused) => World.Broadcast("OnApplicationPause", paused);
        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (var g in World.gos.ToArray()) if (g.tr.m_parent == null) World.DestroyNow(g);
            World.gos.Clear(); World.ticking.Clear(); World.coroutines.Clear(); World.invokes.Clear(); World.pendingDestroy.Clear();
            later.Clear(); FrameCount = 0;
            Time.Clear(); PlayerPrefs.Clear(); Input.Clear(); Random.Clear();
            SceneManagement.SceneManager.Clear(); Resources.Clear();
        }
    }

    public static class Time
    {
        internal static double timeD, unscaledD;
        static float ts = 1f;
        public static float time => (float)timeD;
        public static float realtimeSinceStartup => (float)unscaledD;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get => ts; set => ts = value < 0f ? throw new ArgumentException("timeScale must be >= 0") : value; }
        internal static void Advance()
        {
            // deltaTime is always Step times timeScale, and realtimeSinceStartup advances by Step
            // per frame rather than by wall-clock time as in Unity.
            unscaledDeltaTime = Engine.Step; deltaTime = Engine.Step * ts;
            timeD += deltaTime; unscaledD += Engine.Step;
        }
        internal static void Clear() { timeD = unscaledD = 0; ts = 1f; deltaTime = unscaledDeltaTime = 0f; fixedDeltaTime = 0.02f; }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double until;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.unscaledD + time; }
        public override bool keepWaiting => Time.unscaledD + 1e-5 < until;
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> p; public WaitUntil(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => !p(); }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> p; public WaitWhile(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => p(); }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!go.activeInHierarchy || dead)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, root = routine };
            co.stack.Push(routine);
            World.coroutines.Add(co);
            World.Step(co);
            return co;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = World.Find(GetType(), methodName, value, true);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            var e = (IEnumerator)World.Invoke(this, m, value);
            var co = StartCoroutine(e);
            if (co != null) co.method = methodName;
            return co;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in World.coroutines) if (ReferenceEquals(c.owner, this) && c.root == routine) c.done = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(string methodName) { foreach (var c in World.coroutines) if (ReferenceEquals(c.owner, this) && c.method == methodName) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in World.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true; }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (World.Find(GetType(), methodName, null, false) == null) { Debug.LogError($"Trying to Invoke method: {GetType().Name}.{methodName} couldn't be called."); return; }
            World.invokes.Add(new World.Invocation { owner = this, name = methodName, at = Time.timeD + time, rate = repeatRate });
        }
        public void CancelInvoke() { foreach (var i in World.invokes) if (ReferenceEquals(i.owner, this)) i.cancelled = true; }
        public void CancelInvoke(string methodName) { foreach (var i in World.invokes) if (ReferenceEquals(i.owner, this) && i.name == methodName) i.cancelled = true; }
        public bool IsInvoking() => World.invokes.Any(i => ReferenceEquals(i.owner, this) && !i.cancelled);
        public bool IsInvoking(string methodName) => World.invokes.Any(i => ReferenceEquals(i.owner, this) && !i.cancelled && i.name == methodName);
    }

    internal static class World
    {
        internal static readonly List<GameObject> gos = new List<GameObject>();
        internal static readonly List<Component> ticking = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, double at)> pendingDestroy = new List<(Object, double)>();
        internal static GameObject creatingFor;
        internal static int suspend;
        static bool inEndOfFrame;

        internal sealed class Invocation { public MonoBehaviour owner; public string name; public double at; public float rate; public bool cancelled; }
        internal sealed class Messages { public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy; public bool ticks; }
        static readonly Dictionary<Type, Messages> msgCache = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Methods(Type t, string name)
        {
            if (methodCache.TryGetValue((t, name), out var r)) return r;
            var l = new List<MethodInfo>();
            for (var b = t; b != null && b != typeof(Object); b = b.BaseType)
                foreach (var m in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !l.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) l.Add(m);
            return methodCache[(t, name)] = l.ToArray();
        }
        internal static Messages Msgs(Type t)
        {
            if (msgCache.TryGetValue(t, out var r)) return r;
            MethodInfo M(string n) => Methods(t, n).FirstOrDefault(m => m.GetParameters().Length == 0);
            r = new Messages { Awake = M("Awake"), OnEnable = M("OnEnable"), Start = M("Start"), Update = M("Update"), LateUpdate = M("LateUpdate"), FixedUpdate = M("FixedUpdate"), OnDisable = M("OnDisable"), OnDestroy = M("OnDestroy") };
            r.ticks = r.Start != null || r.Update != null || r.LateUpdate != null || r.FixedUpdate != null;
            return msgCache[t] = r;
        }
        internal static MethodInfo Find(Type t, string name, object arg, bool coroutine)
        {
            var ms = Methods(t, name).Where(m => !coroutine || m.ReturnType == typeof(IEnumerator)).ToArray();
            if (arg != null) return ms.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
            return ms.FirstOrDefault(m => m.GetParameters().Length == 0) ?? ms.FirstOrDefault(m => !m.GetParameters()[0].ParameterType.IsValueType);
        }
        internal static object Invoke(object target, MethodInfo m, object arg)
        {
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }
        internal static void Call(object target, MethodInfo m) { if (m != null) Invoke(target, m, null); }
        internal static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
        internal static bool NameMatch(Type t, string n) { for (; t != null; t = t.BaseType) if (t.Name == n || t.FullName == n) return true; return false; }

        internal static Component Create(Type t, GameObject g)
        {
            var prev = creatingFor; creatingFor = g;
            try { var c = (Component)Activator.CreateInstance(t, true); c.go = g; return c; }
            finally { creatingFor = prev; }
        }
        internal static void Register(Component c) { if (Msgs(c.GetType()).ticks) ticking.Add(c); }
        internal static bool Live(Component c) => !c.dead && c.enabledCalled;

        internal static void Refresh(Component c)
        {
            if (suspend > 0 || c.dead || c.go == null) return;
            var m = Msgs(c.GetType());
            bool act = c.go.activeInHierarchy;
            if (act && !c.awoken) { c.awoken = true; Call(c, m.Awake); if (c.dead) return; }
            bool live = act && !(c is Behaviour b && !b.m_enabled);
            if (live && !c.enabledCalled) { c.enabledCalled = true; Call(c, m.OnEnable); }
            else if (!live && c.enabledCalled) { c.enabledCalled = false; Call(c, m.OnDisable); }
            if (!act && c is MonoBehaviour mb) mb.StopAllCoroutines();
        }
        internal static void RefreshTree(GameObject g)
        {
            if (suspend > 0 || g.dead) return;
            foreach (var c in g.comps.ToArray()) Refresh(c);
            foreach (var ch in g.tr.children.ToArray()) RefreshTree(ch.go);
        }

        internal static bool Message(GameObject g, string name, object arg)
        {
            if (g.dead || !g.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in g.comps.ToArray())
            {
                if (c.dead) continue;
                var m = Find(c.GetType(), name, arg, false);
                if (m == null) continue;
                any = true;
                if (m.GetParameters().Length == 1 && arg == null && m.GetParameters()[0].ParameterType.IsValueType)
                    Debug.LogError($"Failed to call function {name} of class {c.GetType().Name}: calling function {name} with no parameters but the function requires 1.");
                else Invoke(c, m, arg);
            }
            return any;
        }
        internal static void Broadcast(string name, object arg)
        {
            foreach (var g in gos.ToArray())
                if (!g.dead && g.activeInHierarchy)
                    foreach (var c in g.comps.ToArray())
                        if (c is MonoBehaviour && !c.dead && c.awoken) { var m = Find(c.GetType(), name, arg, false); if (m != null) Invoke(c, m, arg); }
        }

        internal static IEnumerable<Object> FindAll(Type t, bool inactive)
        {
            foreach (var g in gos.ToArray())
            {
                if (g.dead || g.InPrefab || !(inactive || g.activeInHierarchy)) continue;
                if (t.IsInstanceOfType(g)) yield return g;
                else foreach (var c in g.comps.ToArray()) if (!c.dead && t.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); if (co.stack.Count == 0) co.done = true; continue; }
                var y = top.Current;
                if (y is IEnumerator e2) { co.stack.Push(e2); continue; }
                co.wait = y; co.frame = Engine.FrameCount;
                if (y is WaitForSeconds w) co.until = Time.timeD + w.seconds;
                else if (y is WaitForEndOfFrame && inEndOfFrame) co.frame++;
                return;
            }
        }
        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.wait)
            {
                case WaitForEndOfFrame _: return endOfFrame && Engine.FrameCount >= co.frame;
                case WaitForSeconds _: return !endOfFrame && Time.timeD + 1e-5 >= co.until;
                case Coroutine c: return !endOfFrame && c.done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return !endOfFrame && Engine.FrameCount > co.frame;
            }
        }
        internal static void RunCoroutines(bool endOfFrame)
        {
            inEndOfFrame = endOfFrame;
            try
            {
                foreach (var co in coroutines.ToArray())
                {
                    if (co.done) continue;
                    if (co.owner.dead || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                    if (Ready(co, endOfFrame)) Step(co);
                }
            }
            finally { inEndOfFrame = false; }
            coroutines.RemoveAll(c => c.done);
        }
        internal static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                for (int n = 0; n < 1000 && !i.cancelled && Time.timeD + 1e-5 >= i.at; n++)
                {
                    if (i.owner.dead) { i.cancelled = true; break; }
                    if (i.rate > 0f) i.at += i.rate; else i.cancelled = true;
                    var m = Find(i.owner.GetType(), i.name, null, false);
                    if (m != null) Invoke(i.owner, m, null);
                }
            }
            invokes.RemoveAll(i => i.cancelled);
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.dead) return;
            if (o is GameObject g)
            {
                var tree = Subtree(g).ToList();
                foreach (var x in tree) foreach (var c in x.comps.ToArray()) if (!c.dead && c.enabledCalled) { c.enabledCalled = false; Call(c, Msgs(c.GetType()).OnDisable); }
                foreach (var x in tree) foreach (var c in x.comps.ToArray()) Kill(c, false);
                foreach (var x in tree) foreach (var c in x.comps) c.dead = true;
                g.tr.m_parent?.children.Remove(g.tr);
                foreach (var x in tree) x.dead = true;
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c.enabledCalled) { c.enabledCalled = false; Call(c, Msgs(c.GetType()).OnDisable); }
                Kill(c);
                c.go.comps.Remove(c);
            }
            else { o.dead = true; Call(o, Msgs(o.GetType()).OnDisable); Call(o, Msgs(o.GetType()).OnDestroy); }
        }
        // Siblings stay reachable (GetComponent) in every OnDestroy of a destroyed GameObject, as in Unity.
        static void Kill(Component c, bool mark = true)
        {
            if (c.dead || c.destroying) return;
            c.destroying = true;
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
            if (c.awoken) Call(c, Msgs(c.GetType()).OnDestroy);
            if (mark) c.dead = true;
        }
        static IEnumerable<GameObject> Subtree(GameObject g) { yield return g; foreach (var ch in g.tr.children.ToArray()) foreach (var x in Subtree(ch.go)) yield return x; }
        internal static void Compact() { gos.RemoveAll(g => g.dead); ticking.RemoveAll(c => c.dead); }
    }
}
