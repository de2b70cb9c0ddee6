/*
 * Stores a Color as a four-float RGBA array that serializes as plain numbers, with implicit
 * conversions to and from Unity's Color. The default is opaque white.
 */
using UnityEngine;

namespace FlexibleUI.Data
{
    [System.Serializable]
    public class SerializableColor
    {
        public float[] colorStore = new float[] {1, 1, 1, 1};

        public Color Color
        {
            get => new Color(colorStore[0], colorStore[1], colorStore[2], colorStore[3]);
            // Setting replaces the whole array, so the getter finds four values after any
            // assignment.
            set => colorStore = new[] {value.r, value.g, value.b, value.a};
        }

        public static implicit operator Color(SerializableColor instance)
        {
            return instance.Color;
        }

        public static implicit operator SerializableColor(Color color)
        {
            return new SerializableColor {Color = color};
        }
    }
}
