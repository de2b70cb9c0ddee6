/*
 * Plays SoundDefs through a fixed set of AudioSource emitters kept under one "SoundSystem" object
 * that survives scene loads. Each play takes a free emitter (or the oldest busy one), routes it to
 * the mixer group the SoundDef names, and picks a clip and a pitch. Update follows the transform a
 * sound was attached to, runs fade-outs, repeats sounds that play more than once and frees the
 * emitters of sounds that have ended.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SoundSystemBase : ISoundSystem
{
    private const int EmitterCount = 16;

    private sealed class Emitter
    {
        public GameObject gameObject;
        public AudioSource source;
        public SoundDef soundDef;
        public int seq;
        public bool playing;
        public int repeatsLeft;
        public float endTime;
        public Transform follow;
        public bool fading;
        public float fadeStart;
        public float fadeDuration;
        public float fadeFromVolume;
    }

    private readonly List<Emitter> _emitters = new List<Emitter>();
    private readonly AudioMixerGroup[] _mixerGroups = new AudioMixerGroup[(int) SoundMixerGroup._Count];
    private AudioMixer _mixer;
    private AudioListener _listener;
    private GameObject _root;
    private int _sequence;

    public AudioListener CurrentListener => _listener;

    public void Init(AudioMixer mixer)
    {
        _mixer = mixer;

        for (var i = 0; i < (int) SoundMixerGroup._Count; i++)
        {
            _mixerGroups[i] = null;
            if (_mixer == null)
                continue;
            var groups = _mixer.FindMatchingGroups(((SoundMixerGroup) i).ToString());
            if (groups != null && groups.Length > 0)
                _mixerGroups[i] = groups[0];
        }

        _root = new GameObject("SoundSystem");
        Object.DontDestroyOnLoad(_root);

        _emitters.Clear();
        for (var i = 0; i < EmitterCount; i++)
        {
            var go = new GameObject("SoundEmitter " + i);
            go.transform.SetParent(_root.transform, false);
            _emitters.Add(new Emitter { gameObject = go, source = go.AddComponent<AudioSource>() });
        }
    }

    public void SetCurrentListener(AudioListener audioListener)
    {
        _listener = audioListener;
    }

    public SoundSystem.SoundHandle Play(SoundDef soundDef)
    {
        return StartSound(soundDef, null, null);
    }

    /// <summary>
    /// The sound follows the parent's position until it ends or the parent is destroyed.
    /// </summary>
    public SoundSystem.SoundHandle Play(SoundDef soundDef, Transform parent)
    {
        return StartSound(soundDef, parent, null);
    }

    public SoundSystem.SoundHandle Play(SoundDef soundDef, Vector3 position)
    {
        return StartSound(soundDef, null, position);
    }

    public void UpdatePosition(ref SoundSystem.SoundHandle handle, Vector3 position)
    {
        if (!IsValid(ref handle))
            return;
        var emitter = (Emitter) handle.emitter;
        emitter.follow = null;
        emitter.gameObject.transform.position = position;
    }

    public bool IsValid(ref SoundSystem.SoundHandle handle)
    {
        return handle.emitter is Emitter emitter && emitter.playing && emitter.seq == handle.seq;
    }

    /// <summary>
    /// Stops at once, or lowers the volume to zero over fadeOutTime seconds and then stops.
    /// </summary>
    public void Stop(SoundSystem.SoundHandle sh, float fadeOutTime = 0f)
    {
        if (!IsValid(ref sh))
            return;
        var emitter = (Emitter) sh.emitter;

        if (fadeOutTime <= 0f)
        {
            Release(emitter);
            return;
        }

        emitter.fading = true;
        emitter.fadeStart = Time.unscaledTime;
        emitter.fadeDuration = fadeOutTime;
        emitter.fadeFromVolume = emitter.source.volume;
    }

    public void Update()
    {
        var now = Time.unscaledTime;
        foreach (var emitter in _emitters)
        {
            if (!emitter.playing)
                continue;

            if (emitter.gameObject == null)
            {
                emitter.playing = false;
                continue;
            }

            if (emitter.follow != null)
                emitter.gameObject.transform.position = emitter.follow.position;

            if (emitter.fading)
            {
                var t = (now - emitter.fadeStart) / emitter.fadeDuration;
                if (t >= 1f)
                {
                    Release(emitter);
                    continue;
                }
                emitter.source.volume = emitter.fadeFromVolume * (1f - t);
            }

            var ended = !emitter.source.isPlaying || (emitter.endTime > 0f && now >= emitter.endTime);
            if (!ended)
                continue;

            if (emitter.repeatsLeft != 0)
            {
                if (emitter.repeatsLeft > 0)
                    emitter.repeatsLeft--;
                StartClip(emitter);
            }
            else
            {
                Release(emitter);
            }
        }
    }

    public void Shutdown()
    {
        foreach (var emitter in _emitters)
        {
            if (emitter.playing)
                Release(emitter);
        }
        _emitters.Clear();

        if (_root != null)
            Object.Destroy(_root);
        _root = null;
    }

    private SoundSystem.SoundHandle StartSound(SoundDef soundDef, Transform parent, Vector3? position)
    {
        if (soundDef == null || soundDef.clips == null || soundDef.clips.Count == 0)
            return default;

        var emitter = AllocEmitter();
        if (emitter == null)
            return default;

        emitter.seq = ++_sequence;
        emitter.soundDef = soundDef;
        emitter.playing = true;
        emitter.fading = false;
        // loopCount 0 repeats until stopped (-1 here); n plays n times in all.
        emitter.repeatsLeft = soundDef.loopCount <= 0 ? -1 : soundDef.loopCount - 1;
        emitter.follow = parent;

        var source = emitter.source;
        source.outputAudioMixerGroup = _mixerGroups[(int) soundDef.soundGroup];
        source.volume = soundDef.volume;
        source.spatialBlend = parent != null || position != null ? soundDef.spatialBlend : 0f;
        source.loop = false;

        var transform = emitter.gameObject.transform;
        if (parent != null)
            transform.position = parent.position;
        else if (position != null)
            transform.position = position.Value;
        else
            transform.localPosition = Vector3.zero;

        StartClip(emitter);
        return new SoundSystem.SoundHandle(emitter, emitter.seq);
    }

    /// <summary>
    /// Picks a clip and a pitch from the SoundDef and starts the source. A clip whose length is
    /// known also ends by the clock, at its length divided by the pitch.
    /// </summary>
    private static void StartClip(Emitter emitter)
    {
        var soundDef = emitter.soundDef;
        var clip = soundDef.clips[Random.Range(0, soundDef.clips.Count)];
        var pitch = Random.Range(soundDef.pitchMin, soundDef.pitchMax);
        if (Mathf.Abs(pitch) < 0.01f)
            pitch = 1f;

        emitter.source.clip = clip;
        emitter.source.pitch = pitch;
        emitter.source.Play();

        var length = clip != null ? clip.length : 0f;
        emitter.endTime = length > 0f ? Time.unscaledTime + length / Mathf.Abs(pitch) : 0f;
    }

    /// <summary>
    /// A free emitter, or else the one whose sound started first.
    /// </summary>
    private Emitter AllocEmitter()
    {
        Emitter oldest = null;
        foreach (var emitter in _emitters)
        {
            if (emitter.gameObject == null)
                continue;
            if (!emitter.playing)
                return emitter;
            if (oldest == null || emitter.seq < oldest.seq)
                oldest = emitter;
        }

        if (oldest != null)
            Release(oldest);
        return oldest;
    }

    private static void Release(Emitter emitter)
    {
        emitter.playing = false;
        emitter.fading = false;
        emitter.follow = null;
        emitter.soundDef = null;
        if (emitter.gameObject != null)
        {
            emitter.source.Stop();
            emitter.source.clip = null;
        }
    }
}
