// Stand-in for Unity's rendering types (Renderer, Material, Shader, Texture2D, Sprite, TextMesh, ParticleSystem, Gizmos): records state, draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            // Any name, even an unknown one, yields a Shader, cached per name, whereas Unity's
            // Shader.Find returns null for a shader it cannot find.
            lock (known) { if (!known.TryGetValue(name ?? "", out var s)) known[name ?? ""] = s = new Shader { name = name ?? "" }; return s; }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public int renderQueue = -1;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { name = source.name; shader = source.shader; renderQueue = source.renderQueue; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        T Get<T>(string n, T d) => props.TryGetValue(n, out var v) && v is T t ? t : d;
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => Get(name, Color.white);
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetInt(string name, int value) => props[name] = (float)value;
        public int GetInt(string name) => (int)Get(name, 0f);
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// mipChain is ignored and no pixel storage is allocated.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; format = textureFormat; }
        // Non-Unity: the bytes last given to LoadImage.
        public byte[] ImageBytes { get; private set; }
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        /// <summary>
        /// Only the width and height are read from a PNG or JPEG header: no pixels are decoded and
        /// markNonReadable is ignored, whereas Unity decodes the image into the texture.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (ReadSize(data, out int w, out int h)) { width = w; height = h; ImageBytes = data; return true; }
            width = height = 8;
            return false;
        }
        /// <summary>
        /// Does nothing in this stub, whereas Unity uploads pending pixel changes to the GPU.
        /// </summary>
        public void Apply() { }
        static bool ReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    int m = d[i + 1];
                    if (m == 0xFF) { i++; continue; }
                    if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Shared = new Material[0];
        [NonSerialized] bool m_Instanced;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>
        /// In Unity this means some camera renders the object; here it is only enabled and active
        /// in the hierarchy.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
        public int sortingOrder;
        public Material sharedMaterial { get => m_Shared.Length > 0 ? m_Shared[0] : null; set { if (m_Shared.Length == 0) m_Shared = new Material[1]; m_Shared[0] = value; m_Instanced = false; } }
        public Material[] sharedMaterials { get => (Material[])m_Shared.Clone(); set { m_Shared = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = false; } }
        void Instance()
        {
            if (m_Instanced) return;
            for (int i = 0; i < m_Shared.Length; i++)
                if (m_Shared[i] != null) m_Shared[i] = new Material(m_Shared[i]) { name = m_Shared[i].name + " (Instance)" };
            m_Instanced = true;
        }
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; m_Instanced = true; }
        }
        public Material[] materials
        {
            get { Instance(); return sharedMaterials; }
            set { sharedMaterials = value; m_Instanced = true; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAlignment alignment;
        public TextAnchor anchor;
        public UI.Font font;
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public sealed class ParticleSystem : Component
    {
        float m_Duration = 5f, m_SimSpeed = 1f;
        bool m_Loop = true, m_PlayOnAwake = true;
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_Start, m_PausedAt;
        // Non-Unity: how many times Play and Clear were called.
        [NonSerialized] public int PlayCount, ClearCount;
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem p) { ps = p; }
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public bool loop { get => ps.m_Loop; set => ps.m_Loop = value; }
            public bool playOnAwake { get => ps.m_PlayOnAwake; set => ps.m_PlayOnAwake = value; }
        }
        public MainModule main => new MainModule(this);
        public float duration => m_Duration;
        public float time => !m_Playing ? 0f : m_Loop ? Elapsed % Math.Max(m_Duration, 1e-6f) : Math.Min(Elapsed, m_Duration);
        float Elapsed => ((m_Paused ? m_PausedAt : Time.time) - m_Start) * m_SimSpeed;
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || !gameObject.activeInHierarchy) return false;
                if (!m_Loop && Elapsed >= m_Duration) { m_Playing = false; return false; }
                return true;
            }
        }
        public bool isPaused => m_Paused;
        public bool isStopped => !isPlaying && !m_Paused;
        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) p.PlayOne(); }
        void PlayOne()
        {
            PlayCount++;
            if (m_Paused) { m_Start += Time.time - m_PausedAt; m_Paused = false; return; }
            if (!isPlaying) { m_Playing = true; m_Start = Time.time; }
        }
        public void Stop() => Stop(true);
        /// <summary>
        /// stopBehavior is ignored, so StopEmittingAndClear does not raise ClearCount, and no
        /// particles are ever simulated.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { foreach (var p in Systems(withChildren)) { p.m_Playing = false; p.m_Paused = false; } }
        public void Pause(bool withChildren = true) { foreach (var p in Systems(withChildren)) if (p.isPlaying) { p.m_Paused = true; p.m_PausedAt = Time.time; } }
        public void Clear(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.ClearCount++; }
        void OnEnable() { if (m_PlayOnAwake) PlayOne(); }
        void OnDisable() { m_Playing = false; m_Paused = false; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Every Gizmos draw call is empty in this stub, whereas Unity draws gizmos in the editor
        /// views.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
