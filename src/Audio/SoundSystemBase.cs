/*
 * Plays SoundDefs through AudioSource emitters kept under one "SoundSystem" object that survives
 * scene loads. Each play takes a free emitter (or adds one), routes it to the mixer group the
 * SoundDef names and picks a clip. Update follows the transform a sound was attached to and runs
 * fade-outs; an emitter is free again once its sound has ended or was stopped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SoundSystemBase : ISoundSystem
{
    private sealed class Emitter
    {
        public AudioSource source;
        public int seq;
        public Transform follow;
        public float fadeStart;
        public float fadeDuration;
        public float fadeFromVolume;
    }

    private readonly List<Emitter> _emitters = new List<Emitter>();
    private readonly AudioMixerGroup[] _mixerGroups = new AudioMixerGroup[(int) SoundMixerGroup._Count];
    private AudioListener _listener;
    private GameObject _root;
    private int _sequence;

    public void Init(AudioMixer mixer)
    {
        for (var i = 0; i < (int) SoundMixerGroup._Count; i++)
        {
            var groups = mixer.FindMatchingGroups(((SoundMixerGroup) i).ToString());
            _mixerGroups[i] = groups.Length > 0 ? groups[0] : null;
        }

        _root = new GameObject("SoundSystem");
        Object.DontDestroyOnLoad(_root);
    }

    /// <summary>
    /// A sound played without a parent or a position plays where this listener is.
    /// </summary>
    public void SetCurrentListener(AudioListener audioListener)
    {
        _listener = audioListener;
    }

    public SoundSystem.SoundHandle Play(SoundDef soundDef)
    {
        return StartSound(soundDef, null, _listener != null ? _listener.transform.position : Vector3.zero);
    }

    /// <summary>
    /// The sound follows the parent's position until it ends or the parent is destroyed.
    /// </summary>
    public SoundSystem.SoundHandle Play(SoundDef soundDef, Transform parent)
    {
        return StartSound(soundDef, parent, parent.position);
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
        emitter.source.transform.position = position;
    }

    public bool IsValid(ref SoundSystem.SoundHandle handle)
    {
        return handle.emitter is Emitter emitter && emitter.seq == handle.seq && emitter.source.isPlaying;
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
            emitter.source.Stop();
            return;
        }

        emitter.fadeStart = Time.unscaledTime;
        emitter.fadeDuration = fadeOutTime;
        emitter.fadeFromVolume = emitter.source.volume;
    }

    public void Update()
    {
        foreach (var emitter in _emitters)
        {
            if (!emitter.source.isPlaying)
                continue;

            if (emitter.follow != null)
                emitter.source.transform.position = emitter.follow.position;

            if (emitter.fadeDuration <= 0f)
                continue;
            var t = (Time.unscaledTime - emitter.fadeStart) / emitter.fadeDuration;
            if (t >= 1f)
                emitter.source.Stop();
            else
                emitter.source.volume = emitter.fadeFromVolume * (1f - t);
        }
    }

    public void Shutdown()
    {
        foreach (var emitter in _emitters)
            emitter.source.Stop();
        _emitters.Clear();

        Object.Destroy(_root);
        _root = null;
    }

    private SoundSystem.SoundHandle StartSound(SoundDef soundDef, Transform parent, Vector3 position)
    {
        if (soundDef == null || soundDef.clips.Count == 0)
            return default;

        var emitter = _emitters.Find(e => !e.source.isPlaying);
        if (emitter == null)
        {
            var go = new GameObject("SoundEmitter " + _emitters.Count);
            go.transform.SetParent(_root.transform, false);
            emitter = new Emitter { source = go.AddComponent<AudioSource>() };
            _emitters.Add(emitter);
        }

        emitter.seq = ++_sequence;
        emitter.follow = parent;
        emitter.fadeDuration = 0f;

        var source = emitter.source;
        source.outputAudioMixerGroup = _mixerGroups[(int) soundDef.soundGroup];
        source.volume = 1f;
        source.clip = soundDef.clips[Random.Range(0, soundDef.clips.Count)];
        source.transform.position = position;
        source.Play();
        return new SoundSystem.SoundHandle(emitter, emitter.seq);
    }
}
