/*
 * Four time data property names in the activation namespace.
 */
using UnityEngine;

namespace Core.Activation
{
    public enum TimeDataProperty
    {
        ctvtndt,
        xprtndt,
        clsdt,
        pndt
    }
}
