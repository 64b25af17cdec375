// Stand-in for DOTween (tweens, eases, shortcuts, plugins); a small working replacement run on the frame loop, not the real package.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only six eases exist here. DOTween's Ease enum has many more members, so other names do not
    /// compile and stored ease numbers need not match DOTween's.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad, InOutQuad, OutExpo, InOutCirc }
    public enum LoopType { Restart, Yoyo }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public object target;
        public float duration, delay;
        public Ease ease = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool autoKill = true;
        internal TweenCallback onComplete;
        internal float position, waited;
        internal bool started, playing = true, active = true, complete;

        public bool IsActive() { return active; }
        public bool IsPlaying() { return active && playing && !complete; }

        protected abstract void Startup();
        protected abstract void Apply(float easedT);

        public void Play() { if (active) playing = true; }
        public void Pause() { if (active) playing = false; }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) Complete();
            active = false;
            DOTween.tweens.Remove(this);
        }

        public void Complete()
        {
            if (!active || complete || loops < 0) return;
            if (!started) { started = true; Startup(); }
            position = duration * loops;
            Finish();
        }

        public void Restart(bool includeDelay = true) { if (!active) return; Rewind(includeDelay); playing = true; }

        public void Rewind(bool includeDelay = true)
        {
            if (!active) return;
            if (started) Apply(0f);
            position = 0f; complete = false; playing = false;
            if (includeDelay) waited = 0f;
        }

        internal void Update(float dt)
        {
            if (!active || !playing || complete) return;
            if (target is UnityEngine.Object o && o == null) { Kill(); return; }
            if (waited < delay) { waited += dt; if (waited < delay) return; dt = waited - delay; waited = delay; }
            if (!started) { started = true; Startup(); }
            position += dt;
            if (loops >= 0 && position >= duration * loops) { Finish(); return; }
            var cycle = duration <= 0f ? 0 : (int)(position / duration);
            var t = duration <= 0f ? 1f : (position - cycle * duration) / duration;
            if (loopType == LoopType.Yoyo && (cycle & 1) == 1) t = 1f - t;
            Apply(Eval(ease, t));
        }

        void Finish()
        {
            complete = true;
            Apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f);
            onComplete?.Invoke();
            if (autoKill) Kill();
        }

        public static float Eval(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutCirc: return t < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f : ((float)Math.Sqrt(1f - (2f - 2f * t) * (2f - 2f * t)) + 1f) / 2f;
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public abstract class Tweener : Tween { }

    public enum SpiralMode { Expand, ExpandThenContract }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent driver;
        public static int maxTweeners = 200, maxSequences = 50;

        static DOTween() { Engine.Resetting += StandIn.Reset; }

        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { maxTweeners = tweenersCapacity; maxSequences = sequencesCapacity; }

        public static TweenerCore<T1, T2, TPlugOptions> To<T1, T2, TPlugOptions>(TweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration) where TPlugOptions : struct
        {
            var t = new TweenerCore<T1, T2, TPlugOptions> { plugin = plugin, getter = getter, setter = setter, endValue = endValue, duration = duration };
            Add(t);
            return t;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) { return To(FloatPlugin.Instance, getter, setter, endValue, duration); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) { return To(Vector3Plugin.Instance, getter, setter, endValue, duration); }

        static void Add(Tween t)
        {
            if (driver == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
        }

        internal static void Step(float dt) { foreach (var t in tweens.ToArray()) t.Update(dt); }

        /// <summary>
        /// Only tweens whose target equals the argument are killed. DOTween's own Kill also matches
        /// tween ids, which this stub does not have.
        /// </summary>
        public static int Kill(object target, bool complete = false)
        {
            var hit = tweens.Where(t => Equals(t.target, target)).ToArray();
            foreach (var t in hit) t.Kill(complete);
            return hit.Length;
        }

        public static int KillAll(bool complete = false) { var all = tweens.ToArray(); foreach (var t in all) t.Kill(complete); return all.Length; }

        internal static void Clear() { tweens.Clear(); driver = null; }
    }

    public static class StandIn
    {
        public static void Reset() { DOTween.Clear(); }
    }

    // Hidden driver on a DontDestroyOnLoad object: advances every tween by the scaled frame time.
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Step(Time.deltaTime); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<float, float, FloatOptions> F(object target, DOGetter<float> g, DOSetter<float> s, float end, float duration, bool snapping = false)
        {
            var t = DOTween.To(g, s, end, duration).SetTarget(target);
            t.plugOptions.snapping = snapping;
            return t;
        }

        static TweenerCore<Vector3, Vector3, VectorOptions> V(object target, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float duration, bool snapping = false)
        {
            var t = DOTween.To(g, s, end, duration).SetTarget(target);
            t.plugOptions.snapping = snapping;
            return t;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) { return V(target, () => target.position, x => target.position = x, endValue, duration, snapping); }
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) { return V(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, snapping); }
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) { return F(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, snapping); }
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) { return F(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, snapping); }
        /// <summary>
        /// Euler angles are interpolated per component, so turning y from 350 to 10 sweeps back
        /// through 180. DOTween's default RotateMode.Fast takes the 20-degree way through 0, and
        /// DOTween also accepts a mode argument that is missing here.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) { return V(target, () => target.localEulerAngles, x => target.localEulerAngles = x, endValue, duration); }
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) { return V(target, () => target.localScale, x => target.localScale = x, endValue, duration); }
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) { return F(target, () => target.alpha, x => target.alpha = x, endValue, duration); }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // Reads the start value when it starts (after its delay), then sets plugin-evaluated values.
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public TweenPlugin<T1, T2, TPlugOptions> plugin;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        public T1 startValue;
        public T2 endValue;
        public TPlugOptions plugOptions;

        protected override void Startup() { startValue = getter(); }
        protected override void Apply(float easedT) { setter(plugin.Evaluate(this, easedT)); }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { public bool snapping; }
    public struct VectorOptions { public bool snapping; }
    public struct SpiralOptions { public SpiralMode mode; public float speed, frequency, depth; public bool snapping; }
}

namespace DG.Tweening.Plugins.Core
{
    public abstract class TweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct
    {
        public abstract T1 Evaluate(TweenerCore<T1, T2, TPlugOptions> t, float easedT);
    }

    public class FloatPlugin : TweenPlugin<float, float, FloatOptions>
    {
        public static readonly FloatPlugin Instance = new FloatPlugin();
        public override float Evaluate(TweenerCore<float, float, FloatOptions> t, float e)
        {
            var v = t.startValue + (t.endValue - t.startValue) * e;
            return t.plugOptions.snapping ? (float)Math.Round(v) : v;
        }
    }

    public class Vector3Plugin : TweenPlugin<Vector3, Vector3, VectorOptions>
    {
        public static readonly Vector3Plugin Instance = new Vector3Plugin();
        public override Vector3 Evaluate(TweenerCore<Vector3, Vector3, VectorOptions> t, float e)
        {
            var v = t.startValue + (t.endValue - t.startValue) * e;
            return t.plugOptions.snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }
    }
}

namespace DG.Tweening.Plugins
{
    // Moves around endValue (the axis) from the start: turns `frequency` times (times speed) over the tween,
    // the radius grows with progress (or grows then shrinks), and depth pushes along the axis.
    public class SpiralPlugin : TweenPlugin<Vector3, Vector3, SpiralOptions>
    {
        static SpiralPlugin instance;
        public SpiralPlugin() { instance = this; }
        public static SpiralPlugin Get() { return instance ?? new SpiralPlugin(); }

        public override Vector3 Evaluate(TweenerCore<Vector3, Vector3, SpiralOptions> t, float e)
        {
            var o = t.plugOptions;
            var axis = t.endValue.normalized;
            var u = Vector3.Cross(axis, Mathf.Abs(axis.y) < 0.99f ? Vector3.up : Vector3.right).normalized;
            var w = Vector3.Cross(axis, u);
            var angle = e * o.frequency * o.speed * 2f * Mathf.PI;
            var radius = (o.mode == SpiralMode.Expand ? e : 1f - Mathf.Abs(2f * e - 1f)) * o.speed;
            var v = t.startValue + (u * Mathf.Cos(angle) + w * Mathf.Sin(angle)) * radius + axis * (o.depth * e);
            return o.snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    // A polyline through waypoints, read by percentage of its length.
    public class Path
    {
        public Vector3[] wps;
        public Path(params Vector3[] waypoints) { wps = waypoints; }

        public Vector3 GetPoint(float perc)
        {
            if (wps == null || wps.Length == 0) return Vector3.zero;
            float total = 0f;
            for (int i = 1; i < wps.Length; i++) total += Vector3.Distance(wps[i - 1], wps[i]);
            var d = Mathf.Clamp01(perc) * total;
            for (int i = 1; i < wps.Length; i++)
            {
                var l = Vector3.Distance(wps[i - 1], wps[i]);
                if (d <= l && l > 0f) return Vector3.Lerp(wps[i - 1], wps[i], d / l);
                d -= l;
            }
            return wps[wps.Length - 1];
        }
    }
}
