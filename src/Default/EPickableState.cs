/*
 * States for a pickable object, covering placement, table, connection, transform, property, erase,
 * deselect and gizmo.
 */
namespace Default
{
    public enum EPickableState
    {
        Default,
        Placable,
        Unplacable,
        OnTable,
        DeleteCreatedInventory,
        TuneConnection,
        Connected,
        Transform,
        Property,
        Erase,
        Deselect,
        Gizmo,
        Pickable
    }
}
