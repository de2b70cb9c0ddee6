/*
 * Forwards this object's collision enter, stay and exit callbacks to static events, skipping any
 * collision whose collider is tagged StylusEnd.
 */
using UnityEngine;

public class ZSpaceCanvasColEventHandler : MonoBehaviour
{
    /// <summary>
    /// The events are static, so subscribers receive collisions from every instance of this
    /// component.
    /// </summary>
    public static event System.Action<Collision> OnEnter;
    public static event System.Action<Collision> OnStay;
    public static event System.Action<Collision> OnExit;

    private void OnCollisionEnter(Collision other) {
        if (other.collider.CompareTag("StylusEnd"))
            return;

        OnEnter?.Invoke(other);
    }

    private void OnCollisionStay(Collision other) {
        if (other.collider.CompareTag("StylusEnd"))
            return;

        OnStay?.Invoke(other);
    }

    private void OnCollisionExit(Collision other) {
        if (other.collider.CompareTag("StylusEnd"))
            return;
        OnExit?.Invoke(other);
    }
}
