/*
 * Creates empty placeholder units from a prefab. Each one is inserted as the first child, then
 * sized and colored with this container's settings.
 */
using UnityEngine;

public class UnitContainer : Unit
{
    public UnitEmpty _pUnitEmpty;
    public float _width;
    public float _height;
    public Color32 color;
    public UnitEmpty AddUnitEmpty()
    {
        UnitEmpty ue = Instantiate(_pUnitEmpty);
        AddChild(ue, 0);
        ue.SetSize(_width, _height);
        ue.SetColor(color);
        return ue;
    }
}
