// Stand-in for Unity's Camera (plain pinhole/orthographic projection) and Screen; not the real engine.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        static Screen() { Engine.Resetting += () => SetResolution(1920, 1080, true); }
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
    }


    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f, orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
        public bool orthographic;
        public Rect rect = new Rect(0, 0, 1, 1);
        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray();
        /// <summary>
        /// Falls back to any enabled camera; Unity gives null when no enabled camera is tagged
        /// MainCamera.
        /// </summary>
        public static Camera main { get { var all = allCameras; return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault(); } }
        /// <summary>
        /// Always gives main here, while Unity gives the camera now rendering, or null outside
        /// rendering.
        /// </summary>
        public static Camera current => main;
        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
        float Tan => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
        /// <summary>
        /// Perspective rays start at the camera position here, not on the near clip plane as in
        /// Unity.
        /// </summary>
        public Ray ViewportPointToRay(Vector3 v)
        {
            var t = transform; float nx = 2f * v.x - 1f, ny = 2f * v.y - 1f;
            if (orthographic) return new Ray(t.position + t.right * (nx * orthographicSize * aspect) + t.up * (ny * orthographicSize), t.forward);
            return new Ray(t.position, t.forward + t.right * (nx * Tan * aspect) + t.up * (ny * Tan));
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var t = transform; var l = Quaternion.Inverse(t.rotation) * (w - t.position);
            float hx = orthographic ? orthographicSize * aspect : Math.Abs(l.z) * Tan * aspect, hy = orthographic ? orthographicSize : Math.Abs(l.z) * Tan;
            return new Vector3(hx == 0f ? 0.5f : (l.x / hx + 1f) * 0.5f, hy == 0f ? 0.5f : (l.y / hy + 1f) * 0.5f, l.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var t = transform; float nx = 2f * v.x - 1f, ny = 2f * v.y - 1f;
            var l = orthographic ? new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, v.z) : new Vector3(nx * Tan * aspect * v.z, ny * Tan * v.z, v.z);
            return t.position + t.rotation * l;
        }
    }
}
