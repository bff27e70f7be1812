// Stand-in for Unity's audio (AudioClip, AudioSource, AudioSettings, and UnityEngine.Audio's AudioMixer and
// AudioMixerGroup): state only, nothing is heard. A playing source's time runs on with the audio clock (unscaled time,
// as Unity's audio ignores Time.timeScale) and it stops at the clip's end unless it loops.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        /// <summary>Length in seconds.</summary>
        public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        /// <summary>A clip of lengthSamples samples per channel at frequency Hz (its data is silence).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public static class AudioSettings
    {
        internal static double s_DspTime;

        /// <summary>The audio clock in seconds; it runs with unscaled time.</summary>
        public static double dspTime { get { return s_DspTime; } }
    }

    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> s_Playing = new List<AudioSource>();

        float m_Volume = 1f;
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_Time;
        [NonSerialized] double m_StartAt;

        public AudioClip clip { get; set; }
        /// <summary>0 to 1.</summary>
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        /// <summary>Playback speed: time runs pitch times as fast as the audio clock.</summary>
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Playback position in seconds within the clip.</summary>
        public float time { get { return m_Time; } set { m_Time = value; } }
        /// <summary>True from Play (or PlayScheduled) until Stop, Pause or the end of a clip that does not loop.</summary>
        public bool isPlaying { get { return m_Playing && !m_Paused; } }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() { Stop(); }

        /// <summary>Plays the clip from the current time: a paused source resumes, a playing one starts again from the beginning.</summary>
        public void Play()
        {
            if (m_Paused) UnPause();
            else PlayScheduled(AudioSettings.s_DspTime);
        }

        /// <summary>Starts playing when the audio clock (AudioSettings.dspTime) reaches the given time.</summary>
        public void PlayScheduled(double time)
        {
            if (clip == null || !isActiveAndEnabled) return;
            if (m_Playing) m_Time = 0f;
            m_Playing = true;
            m_Paused = false;
            m_StartAt = time;
            if (!s_Playing.Contains(this)) s_Playing.Add(this);
        }

        public void Stop()
        {
            m_Playing = m_Paused = false;
            m_Time = 0f;
            s_Playing.Remove(this);
        }

        public void Pause() { if (m_Playing) m_Paused = true; }
        public void UnPause() { m_Paused = false; }

        /// <summary>Advances the audio clock by one frame of unscaled time and every playing source with it.</summary>
        internal static void InternalStep(float dt)
        {
            double before = AudioSettings.s_DspTime;
            AudioSettings.s_DspTime += Time.unscaledDeltaTime;
            foreach (var s in s_Playing.ToArray())
            {
                if (s.m_Destroyed || s.clip == null) { s_Playing.Remove(s); continue; }
                if (s.m_Paused) continue;
                double from = Math.Max(before, s.m_StartAt);
                if (AudioSettings.s_DspTime <= from) continue;
                s.m_Time += (float)(AudioSettings.s_DspTime - from) * s.pitch;
                float length = s.clip.length;
                if (s.m_Time < length) continue;
                if (s.loop && length > 0f) s.m_Time %= length;
                else s.Stop();
            }
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer asset: the values of its exposed parameters (volumes in dB, pitch).</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();

        /// <summary>The host's side (asset authoring): a mixer with this name.</summary>
        public AudioMixer(string name) { this.name = name; }

        public bool SetFloat(string name, float value) { m_Parameters[name] = value; return true; }
        /// <summary>False when the parameter was never set.</summary>
        public bool GetFloat(string name, out float value) { return m_Parameters.TryGetValue(name, out value); }
    }

    /// <summary>A group (bus) of a mixer; sources send their output to one.</summary>
    public class AudioMixerGroup : Object
    {
        /// <summary>The host's side (asset authoring): a group of a mixer with this name.</summary>
        public AudioMixerGroup(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }

        public AudioMixer audioMixer { get; private set; }
    }
}
