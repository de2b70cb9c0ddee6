/*
 * A sound asset: the clips to pick from and the mixer group it plays through.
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
}
