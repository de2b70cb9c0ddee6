using UnityEngine;

public class UnitDivision : Unit
{
    public Unit _top;
    public Unit _bot;

    /// <summary>
    /// Both halves come from the prefab, not AddChild, so their parent links are set here.
    /// </summary>
    void Start()
    {
        _top.SetParent(this);
        _bot.SetParent(this);
    }
}
