/*
 * Serializable pair of a name and a Texture2D, which is stored in the sprite field.
 */
using UnityEngine;

namespace FlexibleUI.Data
{
  [System.Serializable]
  public struct NamedSprite
  {
    public string name;
    public Texture2D sprite;
  }
}
