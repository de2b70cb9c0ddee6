/*
 * Axis sets for placement: none, a single axis, a pair of axes, or all three.
 */
namespace Default {
    public enum ActiveAxis
    {
        None,
        X,
        Y,
        Z,
        XY,
        YZ,
        ZX,
        XYZ
    }
}
