/*
 * Single-axis choices, a Dir and a Rot value for each of X, Y and Z, plus None.
 */
using UnityEngine;

namespace Default
{
    public enum Axis
    {
        None,
        DirX,
        DirY,
        DirZ,
        RotX,
        RotY,
        RotZ,
    }
}
