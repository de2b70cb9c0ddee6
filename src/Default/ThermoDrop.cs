/*
 * Moves its object down along its own local y at _speed units per second each frame, once Start
 * has set the flag, using the transform cached in Awake.
 */
using UnityEngine;

namespace Default
{
    public class ThermoDrop : MonoBehaviour
    {
        private Transform _transform;
        private bool _isTranslate;
        
        private void Awake()
        {
            _transform = GetComponent<Transform>();
		}

        public float _speed;

        private void Start()
        {
            _isTranslate = true;
        }

        private void Update()
        {
            if (_isTranslate)
            {
                _transform.Translate(Vector3.down * Time.deltaTime * _speed);
            }
        }
    }

}
