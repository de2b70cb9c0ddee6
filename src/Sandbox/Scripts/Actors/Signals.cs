/*
 * Signal payloads: one for ice in a liquid, carrying its matter and entity, and one for metal in a
 * liquid, with an isAdd flag.
 */
using Items.Molecular;
using Pixeye.Actors;
using SharpMoleculae.Container;
using SharpMoleculae.Matters;

namespace Sandbox.Scripts.Actors
{
  public struct SignalIceInLiquid
  {
    public int id;
    public Matter matter;
    public ent entity;
    public Ice ice;
  }

  public struct SignalMetalInLiquid
  {
    public int id;
    public ent entity;
    public bool isAdd;
  }
}
