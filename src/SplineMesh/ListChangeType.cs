/*
 * List change kinds, plus a handler delegate that receives the sender and typed change arguments.
 */
namespace SplineMesh
{
  public delegate void ListChangeHandler<T2>(object sender, ListChangedEventArgs<T2> args);

  public enum ListChangeType
  {
    Add,
    Insert,
    Remove,
    clear,
  }
}
