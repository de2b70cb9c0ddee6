/*
 * A pair of values: ControlAppPanel lists its buttons as (EControlApp, label text) pairs.
 */
namespace Default
{
    public class f<T1, T2>
    {
        public T1 ControlApp { get; }
        public T2 Text { get; }

        public f(T1 controlApp, T2 text)
        {
            ControlApp = controlApp;
            Text = text;
        }
    }
}
