/*
 * Item stages: Default, Take, placeable or unplaceable area, Connection and Gizmo.
 */
namespace Default
{
    public enum EItemStage
    {
        Default,
        Take,
        PlacableArea,
        UnplacableArea,
        Connection,
        Gizmo,
        None
    }
}
