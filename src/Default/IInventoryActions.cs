/*
 * Contract that runs an inventory action chosen by its integer id.
 */
namespace Default {
    public interface IInventoryActions {
        void DoAction(int id);
    }
}
