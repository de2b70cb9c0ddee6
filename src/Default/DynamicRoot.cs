/*
 * Caches this object's Transform in Awake and exposes it through DynamicRootTransform; the
 * property is null until Awake runs.
 */
using UnityEngine;

namespace Default
{
    public class DynamicRoot : Singleton<DynamicRoot>
    {
        private Transform _transform;
        public Transform DynamicRootTransform => _transform;

        private void Awake()
        {
            _transform = GetComponent<Transform>();
        }
    }
}
