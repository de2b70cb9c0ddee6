/*
 * Defines integer action tags for Pixeye.Actors, and a serializable holder whose tag field is
 * filtered to the Tag class constants.
 */
using UnityEngine;

namespace Sandbox.Scripts.Actors.Common
{
  using System;
  using Pixeye.Actors;

  [Serializable]
  public struct TagNode
  {
    [TagFilter(typeof(Tag))]
    public int tag;
  }

  public static class Tag
  {
    [TagField(categoryName = "Action")]
    public const int Hit = 0;
    [TagField(categoryName = "Action")]
    public const int Stun = 1;
  }
}
