/*
 * Rebroadcasts trigger entries through one static event shared by all instances, passing the other
 * collider.
 */
using System;
using UnityEngine;

public class BallCollides : MonoBehaviour
{
    public static event Action<Collider> OnBallHitted;

    private void OnTriggerEnter(Collider other)
    {
        OnBallHitted?.Invoke(other);
    }
}
