/*
 * Placeholder unit whose visible size comes from the preferred width and height on its
 * LayoutElement. Parent layout groups read these values, and its look is set through its Image
 * color.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitEmpty : Unit
{
    public Image _image;
    public LayoutElement _layout;

    public void SetWidth(float width)
    {
        _layout.preferredWidth = width;
    }

    public void SetHeight(float height)
    {
        _layout.preferredHeight = height;
    }

    /// <summary>
    /// Sets both preferred sizes in one call, as SetWidth and SetHeight would separately.
    /// </summary>
    public void SetSize(float width, float height)
    {
        _layout.preferredWidth = width;
        _layout.preferredHeight = height;
    }

    public void SetColor(Color32 color)
    {
        _image.color = color;
    }
}
