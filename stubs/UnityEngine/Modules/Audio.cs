// Stand-in for the engine's audio module (UnityEngine, UnityEngine.Audio): AudioSource keeps its
// settings and records what it was asked to play, playing for the clip's length on simulated
// time; AudioClip (length from samples and frequency), AudioListener, and AudioMixer with its
// groups, snapshots and exposed parameters stored by name. No sound is made.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixer Mixer;
        internal string Path;

        public AudioMixer audioMixer => Mixer;
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixer Mixer;

        public AudioMixer audioMixer => Mixer;
        public void TransitionTo(float timeToReach) => Mixer?.SetSnapshot(this);
    }

    public enum AudioMixerUpdateMode { Normal, UnscaledTime }

    public class AudioMixer : Object
    {
        // Exposed parameters as the scripts set them (decibels for volumes, as in the engine).
        private List<string> m_ParameterNames = new List<string>();
        private List<float> m_ParameterValues = new List<float>();
        private List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();
        private List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();
        public AudioMixerGroup outputAudioMixerGroup;
        public AudioMixerUpdateMode updateMode;
        [NonSerialized] private AudioMixerSnapshot _current;

        public AudioMixer()
        {
            AddGroup("Master");
            AddSnapshot("Snapshot");
        }

        /// <summary>The host: adds a group under Master (a path such as "Master/Music" or just "Music").</summary>
        public AudioMixerGroup AddGroup(string path)
        {
            var full = path == "Master" || path.StartsWith("Master/") ? path : "Master/" + path;
            var existing = m_Groups.FirstOrDefault(g => g.Path == full);
            if (existing != null) return existing;
            var group = new AudioMixerGroup { Mixer = this, Path = full, name = full.Substring(full.LastIndexOf('/') + 1) };
            m_Groups.Add(group);
            return group;
        }

        /// <summary>The host: adds a snapshot.</summary>
        public AudioMixerSnapshot AddSnapshot(string snapshotName)
        {
            var s = new AudioMixerSnapshot { Mixer = this, name = snapshotName };
            m_Snapshots.Add(s);
            return s;
        }

        /// <summary>The groups whose path contains subPath ("Master" is every group's root).</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            if (string.IsNullOrEmpty(subPath)) return m_Groups.ToArray();
            return m_Groups.Where(g => g.Path.Split('/').Any(part => part == subPath) || g.Path.Contains(subPath)).ToArray();
        }

        public AudioMixerSnapshot FindSnapshot(string snapshotName) => m_Snapshots.FirstOrDefault(s => s.name == snapshotName);

        /// <summary>The snapshot last transitioned to.</summary>
        public AudioMixerSnapshot CurrentSnapshot => _current ?? m_Snapshots.FirstOrDefault();

        internal void SetSnapshot(AudioMixerSnapshot s) => _current = s;

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            if (snapshots == null || snapshots.Length == 0) return;
            var best = 0;
            for (var i = 1; i < snapshots.Length && weights != null && i < weights.Length; i++)
                if (weights[i] > weights[best]) best = i;
            _current = snapshots[best];
        }

        public bool SetFloat(string name, float value)
        {
            if (string.IsNullOrEmpty(name)) return false;
            var i = m_ParameterNames.IndexOf(name);
            if (i < 0)
            {
                m_ParameterNames.Add(name);
                m_ParameterValues.Add(value);
            }
            else m_ParameterValues[i] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            var i = m_ParameterNames.IndexOf(name);
            value = i >= 0 ? m_ParameterValues[i] : 0f;
            return i >= 0;
        }

        public bool ClearFloat(string name)
        {
            var i = m_ParameterNames.IndexOf(name);
            if (i < 0) return false;
            m_ParameterNames.RemoveAt(i);
            m_ParameterValues.RemoveAt(i);
            return true;
        }
    }
}

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public enum AudioClipLoadType { DecompressOnLoad, CompressedInMemory, Streaming }
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MOD = 12, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public sealed class AudioClip : Object
    {
        private int m_Samples = 44100;
        private int m_Frequency = 44100;
        private int m_Channels = 1;
        private float[] m_Data;
        public bool preloadAudioData = true;
        public bool loadInBackground;
        public AudioClipLoadType loadType;

        internal AudioClip() { }

        public int samples => m_Samples;
        public int frequency => m_Frequency;
        public int channels => m_Channels;
        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f;
        public bool ambisonic => false;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0)
                throw new ArgumentException("Length, channels and frequency must be greater than zero.");
            return new AudioClip
            {
                name = name,
                m_Samples = lengthSamples,
                m_Channels = channels,
                m_Frequency = frequency,
                m_Data = new float[lengthSamples * channels]
            };
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            var source = m_Data ?? new float[m_Samples * m_Channels];
            var start = offsetSamples * m_Channels;
            for (var i = 0; i < data.Length; i++) data[i] = start + i < source.Length ? source[start + i] : 0f;
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data == null) m_Data = new float[m_Samples * m_Channels];
            var start = offsetSamples * m_Channels;
            for (var i = 0; i < data.Length && start + i < m_Data.Length; i++) m_Data[start + i] = data[i];
            return true;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        private float m_Volume = 1f;
        private float m_Pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool bypassEffects;
        public bool bypassListenerEffects;
        public bool bypassReverbZones;
        public bool ignoreListenerVolume;
        public bool ignoreListenerPause;
        public int priority = 128;
        public float panStereo;
        public float spatialBlend;
        public float reverbZoneMix = 1f;
        public float dopplerLevel = 1f;
        public float spread;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        public AudioVelocityUpdateMode velocityUpdateMode;
        public bool spatialize;

        /// <summary>The clips this source was asked to play (Play, PlayDelayed, PlayOneShot...), oldest first.</summary>
        [NonSerialized] public readonly List<AudioClip> Played = new List<AudioClip>();
        [NonSerialized] private bool _playing;
        [NonSerialized] private bool _paused;
        [NonSerialized] private float _startTime;
        [NonSerialized] private float _pausedAt;
        [NonSerialized] private readonly List<float> _oneShotEnds = new List<float>();

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = Mathf.Clamp(value, -3f, 3f); }

        private float Now => Time.time;

        /// <summary>Seconds into the clip (playing time scaled by pitch).</summary>
        public float time
        {
            get
            {
                if (!_playing || clip == null) return 0f;
                var t = ((_paused ? _pausedAt : Now) - _startTime) * Mathf.Abs(m_Pitch);
                if (t < 0f) return 0f;
                return loop && clip.length > 0f ? t % clip.length : Mathf.Min(t, clip.length);
            }
            set
            {
                if (clip == null) return;
                var p = Mathf.Abs(m_Pitch) < 1e-6f ? 1f : Mathf.Abs(m_Pitch);
                _startTime = (_paused ? _pausedAt : Now) - Mathf.Clamp(value, 0f, clip.length) / p;
            }
        }

        public int timeSamples
        {
            get => clip != null ? (int)(time * clip.frequency) : 0;
            set { if (clip != null) time = (float)value / clip.frequency; }
        }

        /// <summary>True while the clip (or a one-shot) is still sounding on simulated time.</summary>
        public bool isPlaying
        {
            get
            {
                if (_paused) return false;
                if (_oneShotEnds.Any(end => end > Now)) return true;
                if (!_playing || clip == null) return false;
                if (Now < _startTime) return true;
                if (loop) return true;
                var p = Mathf.Abs(m_Pitch);
                if ((Now - _startTime) * p >= clip.length)
                {
                    _playing = false;
                    return false;
                }
                return true;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            Played.Add(clip);
            _playing = true;
            _paused = false;
            _startTime = Now;
        }

        public void Play(ulong delay) => PlayDelayed(delay / 44100f);

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            Played.Add(clip);
            _playing = true;
            _paused = false;
            _startTime = Now + Mathf.Max(0f, delay);
        }

        public void PlayScheduled(double time) => PlayDelayed((float)(time - AudioSettings.dspTime));

        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot == null) return;
            Played.Add(oneShot);
            var p = Mathf.Abs(m_Pitch) < 1e-6f ? 1f : Mathf.Abs(m_Pitch);
            _oneShotEnds.RemoveAll(end => end <= Now);
            _oneShotEnds.Add(Now + oneShot.length / p);
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _oneShotEnds.Clear();
        }

        public void Pause()
        {
            if (!_playing || _paused) return;
            _paused = true;
            _pausedAt = Now;
        }

        public void UnPause()
        {
            if (!_paused) return;
            _startTime += Now - _pausedAt;
            _paused = false;
        }

        /// <summary>Plays a clip at a point through a temporary object removed when the clip ends.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.spatialBlend = 1f;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length);
        }
    }

    public static class AudioSettings
    {
        public static int outputSampleRate { get; set; } = 48000;
        /// <summary>The audio clock: the simulated time since start, in seconds.</summary>
        public static double dspTime => Time.unscaledTime;
    }
}
