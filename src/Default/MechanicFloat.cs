/*
 * Adds no members; all behavior comes from ItemBase.
 */
namespace Default
{
    public class MechanicFloat : ItemBase
    {
    }
}
