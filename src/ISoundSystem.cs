/*
 * Sound system contract: Init takes an AudioMixer and a listener can be set; Play starts a sound
 * unattached, parented to a transform or at a position. Each Play returns a handle that can be
 * repositioned, checked and stopped with an optional fade.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Networking;
public interface ISoundSystem
{
    void Init(AudioMixer mixer);
    void SetCurrentListener(AudioListener audioListener); 
    SoundSystem.SoundHandle Play(SoundDef soundDef);
    SoundSystem.SoundHandle Play(SoundDef soundDef, Transform parent);
    SoundSystem.SoundHandle Play(SoundDef soundDef, Vector3 position);
    /// <summary>
    /// The handle is passed by ref, so an implementation may change the caller's copy in place.
    /// </summary>
    void UpdatePosition(ref SoundSystem.SoundHandle handle, Vector3 position);
    bool IsValid(ref SoundSystem.SoundHandle handle);
    void Stop(SoundSystem.SoundHandle sh, float fadeOutTime = 0f);
    void Update();
    void Shutdown();
}
