/*
 * Connection states Loading, Online and Offline, which IActivationManager reports for its internet
 * and server checks.
 */
using UnityEngine;

namespace Core.Activation
{
    public enum EConnection
    {
        Loading,
        Online,
        Offline
    }
}
