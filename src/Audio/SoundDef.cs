/*
 * A sound asset: the clips to pick from, the mixer group it plays through, its volume, the pitch
 * range a play picks from, how many times it plays, and how much it is placed in 3D space.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "SoundDef")]
public class SoundDef : ScriptableObject
{
    /// <summary>
    /// One clip is picked at random for each play.
    /// </summary>
    public List<AudioClip> clips = new List<AudioClip>();

    public SoundMixerGroup soundGroup = SoundMixerGroup.SFX;

    [Range(0f, 1f)]
    public float volume = 1f;

    public float pitchMin = 1f;
    public float pitchMax = 1f;

    /// <summary>
    /// How many times the sound plays in a row; 0 repeats it until it is stopped.
    /// </summary>
    public int loopCount = 1;

    /// <summary>
    /// 0 plays the sound flat, 1 fully placed at its position.
    /// </summary>
    [Range(0f, 1f)]
    public float spatialBlend = 0f;
}
