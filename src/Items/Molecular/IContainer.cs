/*
 * Contract for objects that wrap a SharpMoleculae Container: filling it with Matter, pouring into
 * another IContainer, and coroutines that refresh its volume mesh and text.
 */
using SharpMoleculae.Container;
using SharpMoleculae.Matters;
using System.Collections;
using UnityEngine;

namespace Items.Molecular
{
  public interface IContainer
  {
    public Container Container { get; }

    public void FillWith(Matter liquid, double volume);
    public void PourTo(IContainer container, double volume = -1);

    public IEnumerator CorUpdateVolumeMesh();
    public IEnumerator CorUpdateVolumeText();
  }
}
