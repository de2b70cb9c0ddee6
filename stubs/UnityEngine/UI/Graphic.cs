// Stand-in for the engine's UI graphics (UnityEngine.UI): Graphic, MaskableGraphic, Image, Text and
// the Outline effect. Nothing is drawn; each keeps what the scripts set and read back (colour,
// sprite, fill, text, font settings) so that the player can show it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Something drawn on a canvas: a colour and a material.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color tint = Color.white;
        public Material material;

        public Color color
        {
            get => tint;
            set
            {
                if (tint == value) return;
                tint = value;
                SetVerticesDirty();
            }
        }

        public RectTransform rectTransform => transform as RectTransform;

        // Requests to rebuild the mesh or the layout: nothing is drawn or laid out here.
        public virtual void SetVerticesDirty() { }
        public virtual void SetLayoutDirty() { }
        public void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Filled }

        public Sprite sprite;
        public Type type = Type.Simple;
        private float fill = 1f;

        /// <summary>The shown part of a filled image, 0..1.</summary>
        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp01(value);
        }
    }

    public enum VerticalWrapMode { Truncate, Overflow }

    public class Text : MaskableGraphic
    {
        private string shown = "";

        public string text
        {
            get => shown;
            set => shown = value ?? "";
        }

        public Font font;
        public int fontSize = 14;
        public VerticalWrapMode verticalOverflow = VerticalWrapMode.Truncate;
    }

    /// <summary>An outline drawn around the graphic on the same object (only switched on and off here).</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Outline : UIBehaviour { }
}
