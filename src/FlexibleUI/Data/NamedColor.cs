using UnityEngine;

namespace FlexibleUI.Data
{
  // Struct to hold name and color
  [System.Serializable]
  public struct NamedColor
  {
    /// <summary>
    /// Serializable lets Unity edit and save these pairs in the inspector.
    /// </summary>
    public string name;
    public Color color;
  }
}
