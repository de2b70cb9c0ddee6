/*
 * Holds a lens's focal length and, given the lens position, sets a camera's field of view from the
 * lens-to-screen distance. It also writes a blur amount into the screen's lens-image material: the
 * target distance minus the thin-lens image distance.
 */
using System;
using UnityEngine;

namespace Default
{
    [Serializable]
    public class LensSettings
    {
        private Camera _camera;
        public readonly float Focal;
        public Transform target;
        public Transform screen;
        public OpticScreen opticScreen;
        private float _halfSideScreen = 0.1f;

        public LensSettings(Camera camera)
        {
            // Integer Range excludes 15, so Focal is one of 0.10 to 0.14.
            Focal = UnityEngine.Random.Range(10, 15) / 100f;
            _camera = camera;
        }

        public void CalculateOpticParams(Vector3 lensPosition)
        {
            if (target == null || screen == null || opticScreen== null)
                return;
            var posScreen = screen.position;
            var distFocus = Vector3.Distance(lensPosition, posScreen);
            var distTarget = Vector3.Distance(lensPosition, target.position);
            _camera.fieldOfView = Mathf.Atan2(_halfSideScreen , distFocus) * Mathf.Rad2Deg * 2;
            // Focal 0.1 with the screen 0.3 away gives 0.1·0.3/0.2 = 0.15.
            var imgDist = Focal * distFocus / (distFocus - Focal);
            var blur = distTarget - imgDist;
            opticScreen.MatAddLensImage.SetFloat("_BlurAmount", blur);
        }
    }
}
