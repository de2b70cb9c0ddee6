/*
 * A node of the formula layout tree. Each unit keeps its RectTransform, a parent unit and an
 * ordered child list that mirrors its transform's children. AddChild inserts at the same index in
 * both the list and the transform hierarchy. Delete removes the unit from its parent's list and
 * destroys its GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit : MonoBehaviour
{
    public RectTransform _rect { get; private set; }

    public Unit _parent { get; private set; }
    public List<Unit> _childs { get; private set; }

    private void Awake()
    {
        _rect = GetComponent<RectTransform>();
        _childs = new List<Unit>();
    }

    public void AddChild(Unit unit, int sibling)
    {
        // sibling must be between 0 and the child count, or Insert throws before the transform is
        // touched.
        _childs.Insert(sibling, unit);

        unit._rect.SetParent(_rect, false);
        unit._rect.SetSiblingIndex(sibling);

        unit.SetParent(this);
    }

    public void SetParent(Unit parent)
    {
        _parent = parent;
    }

    public void Delete()
    {
        // Requires a parent; a unit with no _parent throws here.
        _parent._childs.Remove(this);
        Destroy(gameObject);
    }
}
