/*
 * Sine unit that sets itself as its inner container's parent on Start, without adding the
 * container to _childs.
 */
using UnityEngine;

public class UnitSin : Unit
{
    public Unit _container;

    void Start()
    {
        _container.SetParent(this);
    }
}
