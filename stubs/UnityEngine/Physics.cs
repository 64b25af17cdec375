// Stand-in for Unity's UnityEngine physics (colliders as world boxes/spheres, queries, layer masks, Rigidbody); not the real engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
        public override string ToString() => $"Origin: {m_Origin}, Dir: {m_Direction}";
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform => m_Collider != null ? (rigidbody != null ? rigidbody.transform : m_Collider.transform) : null;
    }

    [Serializable]
    public struct LayerMask
    {
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
        static readonly string[] names = new string[32];
        /// <summary>
        /// Only the built-in layer names are known, so NameToLayer gives -1 for any user layer name
        /// that a Unity project would define.
        /// </summary>
        static LayerMask() { names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI"; }
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();
        static Collider() { Engine.Resetting += () => all.Clear(); }
        public Collider() { lock (all) all.Add(this); }
        bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal bool Live => !dead && m_Enabled && gameObject != null && gameObject.activeInHierarchy;
        internal virtual Vector3 WorldCenter => transform.position;
        // Closest point of the solid to p (p itself when inside).
        internal virtual Vector3 Closest(Vector3 p) => WorldCenter;
        internal virtual bool RayHit(Vector3 o, Vector3 d, out float t, out Vector3 n) { t = 0; n = Vector3.zero; return false; }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Live || !RayHit(ray.origin, ray.direction, out var t, out var n) || t > maxDistance) return false;
            hitInfo = new RaycastHit { m_Collider = this, distance = t, point = ray.GetPoint(t), normal = n };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        Vector3 Half { get { var s = Vector3.Scale(size, transform.lossyScale) * 0.5f; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }
        internal override Vector3 Closest(Vector3 p)
        {
            var r = transform.rotation; var h = Half;
            var l = Quaternion.Inverse(r) * (p - WorldCenter);
            l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return WorldCenter + r * l;
        }
        internal override bool RayHit(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            var r = transform.rotation; var inv = Quaternion.Inverse(r); var h = Half;
            var lo = inv * (o - WorldCenter); var ld = inv * d;
            float tmin = 0f, tmax = float.MaxValue; int axis = -1; float sign = 0f;
            t = 0; n = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ld[i]) < 1e-8f) { if (lo[i] < -h[i] || lo[i] > h[i]) return false; continue; }
                float a = (-h[i] - lo[i]) / ld[i], b = (h[i] - lo[i]) / ld[i], s = -Math.Sign(ld[i]);
                if (a > b) { var x = a; a = b; b = x; }
                if (a > tmin) { tmin = a; axis = i; sign = s; }
                tmax = Math.Min(tmax, b);
                if (tmin > tmax) return false;
            }
            t = tmin;
            // Unlike Unity, where a ray starting inside a collider does not detect it, an origin
            // inside the box yields a hit at distance 0 with the normal facing back along the ray.
            var ln = Vector3.zero; if (axis >= 0) ln[axis] = sign; else ln = -ld;
            n = (r * ln).normalized;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        internal override Vector3 Closest(Vector3 p)
        {
            var c = WorldCenter; var v = p - c; float r = WorldRadius;
            return v.sqrMagnitude <= r * r ? p : c + v.normalized * r;
        }
        internal override bool RayHit(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            var c = WorldCenter; float r = WorldRadius; var m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            t = 0; n = Vector3.zero;
            if (cc > 0f && b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = Math.Max(0f, -b - Mathf.Sqrt(disc));
            // A ray starting inside the sphere hits at distance 0 with normal -d here, whereas
            // Unity's queries do not detect a collider around the origin.
            n = cc <= 0f ? -d : (o + d * t - c).normalized;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool isKinematic;
        public Vector3 velocity, angularVelocity;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                // The velocity changes at once in this stub; Unity stores the force and applies it
                // in its next physics step.
                case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / m); break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / m; break;
                default: velocity += force; break;
            }
        }
        /// <summary>
        /// Moves the transform at once, whereas Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        /// <summary>
        /// There is no gravity, collision or rotation here: each Update moves the transform by
        /// velocity times deltaTime and damps velocity by drag, whereas Unity's simulation runs at
        /// the fixed timestep and applies gravity and contacts.
        /// </summary>
        void Update()
        {
            if (isKinematic || velocity == Vector3.zero) return;
            float dt = Time.deltaTime;
            transform.position += velocity * dt;
            velocity *= Math.Max(0f, 1f - drag * dt);
            if (velocity.sqrMagnitude < 1e-6f) velocity = Vector3.zero;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5, AllLayers = -1;
        public static bool queriesHitTriggers = true;
        static IEnumerable<Collider> Candidates(int mask, QueryTriggerInteraction q)
        {
            Collider[] arr;
            lock (Collider.all) { Collider.all.RemoveAll(c => c.dead); arr = Collider.all.ToArray(); }
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            return arr.Where(c => c.Live && (mask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger));
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var d = direction.normalized; var l = new List<RaycastHit>();
            if (d == Vector3.zero) return l.ToArray();
            foreach (var c in Candidates(layerMask, q))
                if (c.RayHit(origin, d, out var t, out var n) && t <= maxDistance) l.Add(new RaycastHit { m_Collider = c, distance = t, point = origin + d * t, normal = n });
            return l.ToArray();
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, q);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var hits = RaycastAll(origin, direction, maxDistance, layerMask, q);
            hitInfo = default;
            if (hits.Length == 0) return false;
            hitInfo = hits.OrderBy(h => h.distance).First();
            return true;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => RaycastAll(origin, direction, maxDistance, layerMask, q).Length > 0;
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, q);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(ray.origin, ray.direction, maxDistance, layerMask, q);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Linecast(start, end, out _, layerMask, q);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var d = end - start;
            return Raycast(start, d, out hitInfo, d.magnitude, layerMask, q);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Candidates(layerMask, q).Where(c => (c.Closest(position) - position).sqrMagnitude <= radius * radius).ToArray();
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            int n = 0;
            foreach (var c in OverlapSphere(position, radius, layerMask, q)) { if (n >= results.Length) break; results[n++] = c; }
            return n;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var d = direction.normalized; var l = new List<RaycastHit>();
            // The path is sampled in steps of a quarter radius, at least 0.01, rather than swept
            // exactly as in Unity, so a reported distance can overshoot the true contact by up to
            // one step; an infinite range is cut to 10000.
            if (float.IsInfinity(maxDistance)) maxDistance = 1e4f;
            float step = Math.Max(radius * 0.25f, 0.01f);
            foreach (var c in Candidates(layerMask, q))
            {
                for (float t = 0f; ; t = Math.Min(t + step, maxDistance))
                {
                    var p = origin + d * t; var cp = c.Closest(p);
                    if ((cp - p).sqrMagnitude <= radius * radius)
                    {
                        l.Add(t == 0f ? new RaycastHit { m_Collider = c, distance = 0f, point = Vector3.zero, normal = -d } : new RaycastHit { m_Collider = c, distance = t, point = cp, normal = (p - cp).normalized });
                        break;
                    }
                    if (t >= maxDistance) break;
                }
            }
            return l.ToArray();
        }
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => SphereCastAll(ray.origin, radius, ray.direction, maxDistance, layerMask, q);
    }
}
