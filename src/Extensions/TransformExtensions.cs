using UnityEngine;

/// <summary>
/// Transform look-ups by name. Global, so every item class reaches them without a using.
/// </summary>
public static class TransformExtensions
{
    /// <summary>
    /// Depth-first search for the first transform named name, starting with the transform itself,
    /// then its children in order and their children; null when none matches.
    /// </summary>
    public static Transform FindChildTransform(this Transform transform, string name)
    {
        if (transform.name == name)
        {
            return transform;
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform found = transform.GetChild(i).FindChildTransform(name);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }
}
