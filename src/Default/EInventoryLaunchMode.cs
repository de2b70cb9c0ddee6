/*
 * Inventory launch modes: Default, Create, Transform, Settings, Erase and Measure.
 */
namespace Default {
    public enum EInventoryLaunchMode
    {
        Default,
        Create,
        Transform,
        Settings,
        Erase,
        Measure
    }
}
