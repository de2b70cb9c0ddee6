/*
 * A pair of values: ControlAppPanel lists its buttons as (EControlApp, label text) pairs.
 */
namespace Default
{
    public class ControlAppCell<T1, T2>
    {
        public T1 ControlApp { get; }
        public T2 Text { get; }

        public ControlAppCell(T1 controlApp, T2 text)
        {
            ControlApp = controlApp;
            Text = text;
        }
    }
}
