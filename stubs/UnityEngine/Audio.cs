// Stand-in for Unity's audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio): records playback state, no sound.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public sealed class AudioListener : Behaviour
    {
        static float s_Volume = 1f;
        static AudioListener() { Engine.Resetting += () => { s_Volume = 1f; pause = false; }; }
        public static float volume { get => s_Volume; set => s_Volume = Mathf.Clamp01(value); }
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute, loop, playOnAwake = true, ignoreListenerVolume, ignoreListenerPause, bypassEffects;
        public int priority = 128;
        public float spatialBlend, panStereo, minDistance = 1f, maxDistance = 500f;
        /// <summary>
        /// No pitch property exists here, so m_Pitch stays 1 and the elapsed time is plain unscaled
        /// clock time since Play; Unity's AudioSource exposes pitch.
        /// </summary>
        float m_Volume = 1f, m_Pitch = 1f;
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] double m_Start, m_PausedAt;
        // Non-Unity: the last clip given to PlayOneShot and how many one-shots were played.
        [NonSerialized] public AudioClip LastOneShot;
        [NonSerialized] public int OneShotCount;
        static double Now => Time.unscaledD;
        float Elapsed => (float)(((m_Paused ? m_PausedAt : Now) - m_Start) * Math.Abs(m_Pitch));
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || !isActiveAndEnabled || clip == null) return false;
                if (!loop && Elapsed >= clip.length) { m_Playing = false; return false; }
                return true;
            }
        }
        public float time
        {
            get => clip == null || !m_Playing ? 0f : loop && clip.length > 0f ? Elapsed % clip.length : Math.Min(Elapsed, clip.length);
            set => m_Start = (m_Paused ? m_PausedAt : Now) - value / Math.Max(Math.Abs(m_Pitch), 1e-6f);
        }
        public void Play() => PlayAt(0.0);
        public void Play(ulong delay) => PlayAt(delay / 44100.0);
        void PlayAt(double delay)
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            m_Playing = clip != null; m_Paused = false; m_Start = Now + delay;
        }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// Nothing is played: only the clip and the count are recorded, and volumeScale is ignored.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null && isActiveAndEnabled) { LastOneShot = clip; OneShotCount++; } }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() { if (m_Playing && !m_Paused) { m_Paused = true; m_PausedAt = Now; } }
        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => Stop();
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly System.Collections.Generic.Dictionary<string, float> values = new System.Collections.Generic.Dictionary<string, float>();
        /// <summary>
        /// Any name is accepted and true is returned, and GetFloat is false until a name has been
        /// set. Unity returns false for a parameter the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
    public class AudioMixerGroup : Object { public AudioMixer audioMixer; }
}

namespace UnityEngine.Playables
{
    internal static class PlayablesPlaceholder { }
}
