// Stand-in for the engine's audio (UnityEngine, UnityEngine.Audio): an AudioSource keeps its
// settings and counts as playing for its clip's length (divided by the pitch) on the unscaled
// clock; a mixer holds its "Master" group. No sound is made.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixer : Object
    {
        private List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();

        public AudioMixer() => m_Groups.Add(new AudioMixerGroup { name = "Master" });

        /// <summary>The groups whose name contains the text.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            m_Groups.Where(g => string.IsNullOrEmpty(subPath) || g.name.Contains(subPath)).ToArray();
    }
}

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // A placeholder clip stands for one second of sound.
        [SerializeField] private float m_Length = 1f;

        internal AudioClip() { }

        /// <summary>Seconds of sound at pitch 1.</summary>
        public float length => m_Length;
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public float volume = 1f;
        public float pitch = 1f;
        public float spatialBlend;
        public bool loop;
        [NonSerialized] private bool _started;
        [NonSerialized] private float _startTime;

        /// <summary>From Play until Stop, or until the clip has run out (never while looping).</summary>
        public bool isPlaying
        {
            get
            {
                if (!_started || clip == null) return false;
                if (loop) return true;
                return (Time.unscaledTime - _startTime) * Mathf.Abs(pitch) < clip.length;
            }
        }

        /// <summary>Starts the clip from its beginning (nothing plays without a clip).</summary>
        public void Play()
        {
            _started = clip != null;
            _startTime = Time.unscaledTime;
        }

        public void Stop() => _started = false;
    }
}
