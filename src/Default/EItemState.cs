/*
 * Item states: on the table surface, trying to connect, or Zero.
 */
namespace Default {
    public enum EItemState
    {
        OnTableSurface,
        TryToConnect,
        Zero
    }
}
