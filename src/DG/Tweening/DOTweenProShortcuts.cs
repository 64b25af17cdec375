using DG.Tweening;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Creates visual DOTween shortcuts for DOTweenPro plugins
    /// </summary>
    public static class DOTweenProShortcuts
    {
        /// <summary>
        /// Runs once, before the first DOSpiral call on either overload.
        /// </summary>
        static DOTweenProShortcuts()
        {
            new SpiralPlugin();
        }

        #region Spiral

        /// <summary>Tweens a Transform using a spiral path</summary><param name="duration">The duration of the tween</param>
        /// <param name="axis">The spiral axis (default: Vector3.forward)</param> <param name="mode">Spiral mode (default: Expand)</param>
        /// <param name="speed">The spiral speed multiplier (default: 1)</param>
        /// <param name="frequency">The frequency of the spirals (the lower the frequency the less spirals, default: 10)</param>
        /// <param name="depth">When using a Expand mode, determines the spiral depth (if negative goes inward, otherwise outward)</param>
        /// <param name="snapping">If TRUE the tween will smoothly snap all values to integers</param>
        public static Tweener DOSpiral(this Transform target, float duration, Vector3? axis = null, SpiralMode mode = SpiralMode.Expand, float speed = 1, float frequency = 10, float depth = 0, bool snapping = false)
        {
            // A speed at or near zero is replaced by the default 1 rather than being handed to the
            // plugin.
            if (Mathf.Approximately(speed, 0)) speed = 1;
            // A null or zero axis falls back to Vector3.forward. This also keeps the (Vector3)axis
            // cast below from throwing on a null value.
            if (axis == null || axis == Vector3.zero) axis = Vector3.forward;
            // The axis is passed as the tween's end value. Reading and writing localPosition makes
            // the spiral relative to the parent.
            TweenerCore<Vector3, Vector3, SpiralOptions> t = DOTween.To(
                SpiralPlugin.Get(),
                () => target.localPosition,
                x => target.localPosition = x,
                (Vector3)axis, duration
                ).SetTarget(target);
            // These options are written after To() returns. They must be in place before the
            // tween's first update to take effect.
            t.plugOptions.mode = mode;
            t.plugOptions.speed = speed;
            t.plugOptions.frequency = frequency;
            t.plugOptions.depth = depth;
            t.plugOptions.snapping = snapping;
            return t;
        }

        /// <summary>Tweens a Rigidbody using a spiral path</summary><param name="duration">The duration of the tween</param>
        /// <param name="axis">The spiral axis (default: Vector3.forward)</param> <param name="mode">Spiral mode (default: Expand)</param>
        /// <param name="speed">The spiral speed multiplier (default: 1)</param>
        /// <param name="frequency">The frequency of the spirals (the lower the frequency the less spirals, default: 10)</param>
        /// <param name="depth">When using a Expand mode, determines the spiral depth (if negative goes inward, otherwise outward)</param>
        /// <param name="snapping">If TRUE the tween will smoothly snap all values to integers</param>
        public static Tweener DOSpiral(this Rigidbody target, float duration, Vector3? axis = null, SpiralMode mode = SpiralMode.Expand, float speed = 1, float frequency = 10, float depth = 0, bool snapping = false)
        {
            if (Mathf.Approximately(speed, 0)) speed = 1;
            if (axis == null || axis == Vector3.zero) axis = Vector3.forward;
            // Unlike the Transform overload, this one works in world space. It moves the body
            // through MovePosition rather than setting the position directly.
            TweenerCore<Vector3, Vector3, SpiralOptions> t = DOTween.To(
                SpiralPlugin.Get(),
                () => target.position,
                target.MovePosition,
                (Vector3)axis, duration
                ).SetTarget(target);
            t.plugOptions.mode = mode;
            t.plugOptions.speed = speed;
            t.plugOptions.frequency = frequency;
            t.plugOptions.depth = depth;
            t.plugOptions.snapping = snapping;
            return t;
        }
        #endregion
    }
}
