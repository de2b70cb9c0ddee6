/*
 * Root-sign unit that sets itself as its inner container's parent on Start and can reset the
 * sign's middle line to a fixed tilt.
 */
using UnityEngine;

public class UnitRoot : Unit
{
    public Unit _container;
    public RectTransform _middleLineRect;
    void Start()
    {
        _container.SetParent(this);
    }

    public void ReRotateLine()
    {
        // Sets an absolute world rotation about z, whatever the parent's rotation.
        _middleLineRect.rotation = Quaternion.Euler(0, 0, -7);
    }
}
