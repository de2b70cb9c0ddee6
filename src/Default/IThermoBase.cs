/*
 * Contract exposing a read-only float Mass.
 */
namespace Default {
    public interface IThermoBase {
        float Mass { get; }
    }
}
