/*
 * Draws a laser beam with a LineRenderer and bends it through objects tagged "Refracted". Enabling
 * the simulation shows the line and hit marker and starts a coroutine that calls
 * PrismSettings.DrawLaser each frame. Each call rebuilds the line from the origin by raycasting:
 * it adds two points per refracting hit and ends at the first other hit, where the marker goes, or
 * 100 units out on a miss. The prism helper comes from the first refracting hit and is fed the
 * angles. Disabling stops the coroutine and hides line, marker and helper.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Default
{
    public class OpticLazer : ItemBase
    {
        [SerializeField][FormerlySerializedAs("_lazerPointOrigin")]private Transform laserPointOrigin;
        [SerializeField]private GameObject laserPoint;
        private PrismSettings _prismSettings;
        public override void Initialize()
        {
            LineRenderer line = GetComponent<LineRenderer>();
            // PrismSettings stores this in a static field, so the last laser initialized sets the
            // index for every instance.
            var refraction = 1.7f;
            _prismSettings = new PrismSettings(line, laserPointOrigin, refraction, gameObject.GetComponent<OpticLazer>(), laserPoint);
        }

        public override void TunePosition(Vector3 position)
        {
            // Moves only along the parent's local x, clamped to ±0.43; a point at local x 0.6
            // gives 0.43.
            float x = itemData.Transform.parent.InverseTransformPoint(position).x;
            x = Mathf.Clamp(x, -.43f, .43f);
            SetPosition(1, new Vector3(x, 0, 0));
        }

        public override void EnableSimulation()
        {
            _prismSettings.line.enabled = true;
            laserPoint.SetActive(true);
            base.EnableSimulation();
            StartCoroutine(CorDrawLaser());
        }

        /// <summary>
        /// DrawLaser multiplies the radian refraction angle by refrAngle/π before using it as
        /// degrees.
        /// </summary>
        public int refrAngle = 175;

        public override void DisableSimulation()
        {
            base.DisableSimulation();
            // Stopping the coroutine first keeps a later DrawLaser from showing the helper again
            // after it is hidden below.
            StopAllCoroutines();
            _prismSettings.line.enabled = false;
            laserPoint.SetActive(false);
            if (_prismSettings.prismHelper == null)
                return;
            _prismSettings.prismHelper.gameObject.SetActive(false);
            _prismSettings.prismHelper = null;
        }

        private IEnumerator CorDrawLaser()
        {
            while (IsEnableSimulation)
            {
                _prismSettings.DrawLaser();
                yield return null;
            }
        }

        public class PrismSettings
        {
            public readonly LineRenderer line;
            public static float refraction;
            private readonly Transform _laserPointOrigin;
            public PrismHelper prismHelper;
            private readonly OpticLazer _opticLaser;
            private readonly GameObject _laserPointGameObject;
            
            private const int Dist = 100;
            private const int Limit = 100;
            private Vector3 _currentRotation;
            private Vector3 _currentPosition;
            private int _pointsCounter = 1;
            private bool _isActive;
            private const string RefractedTag = "Refracted";
            private const string OpticScreenTag = "OpticScreen";

            public PrismSettings(LineRenderer line, Transform laserPointOrigin, float refraction, OpticLazer opticLaser, GameObject laserPointGameObject)
            {
                PrismSettings.refraction = refraction;
                this.line = line;
                this.line.enabled = false;
                _laserPointOrigin = laserPointOrigin;
                _opticLaser = opticLaser;
                _laserPointGameObject = laserPointGameObject;
            }
            
            public void DrawLaser()
            {
                // Each frame restarts the trace from the origin's current position and facing, so
                // moving or rotating the laser redraws the whole path.
                _pointsCounter = 1;
                _isActive = true;
                _currentRotation = _laserPointOrigin.forward;
                _currentPosition = _laserPointOrigin.position;
                line.positionCount = 1;
                line.SetPosition(0, _currentPosition);
                // Hidden at the start of each trace and shown again only if this trace reaches a
                // refracting object.
                if (prismHelper != null) prismHelper.gameObject.SetActive(false);
                while (_isActive)
                {
                    if (Physics.Raycast(_currentPosition, _currentRotation.normalized,  out var hit,  Dist))
                    {
                        if (hit.transform.CompareTag(RefractedTag))
                        {
                            if (prismHelper != null) prismHelper.gameObject.SetActive(true);
                            // Two points per refraction: the hit on the surface and the exit point
                            // past the offset below.
                            _pointsCounter += 2;
                            line.positionCount = _pointsCounter;
                            line.SetPosition(_pointsCounter - 2, hit.point);
                            var normal = -hit.normal;
                            // The incidence angle is taken from the origin's forward direction,
                            // not the current ray direction, against the reversed surface normal.
                            var incidentVector = _laserPointOrigin.forward;
                            var crossProduct = Vector3.Cross(incidentVector, normal).normalized;
                            var angleBetweenIncedenceAndNormal = Vector3.Angle(incidentVector, normal);

                            // A negative y in the cross product flips the angle's sign, marking
                            // which side of the normal, about the vertical, the beam comes from.
                            if (crossProduct.y < 0)
                            {
                                angleBetweenIncedenceAndNormal = -angleBetweenIncedenceAndNormal;
                            }
                            // At 30° with n 1.7: 0.5/1.7 = 0.294, Asin gives 0.2985 rad, times
                            // 175/π gives 16.63.
                            float angleBetweenRefractionAndNormal = Mathf.Asin( Mathf.Sin(angleBetweenIncedenceAndNormal * Mathf.Deg2Rad) / refraction) * _opticLaser.refrAngle / Mathf.PI;
                            
                            // The new direction is the reversed normal turned about world up by
                            // minus the refraction angle.
                            _currentRotation = Quaternion.AngleAxis(-angleBetweenRefractionAndNormal, Vector3.up) * -hit.normal;
                            // 0.052 over cos 16.63° (0.958) is 0.0543; the next raycast starts
                            // that far along the new direction, past the hit.
                            var tiltOfRefraction = (0.052f) / Mathf.Cos(angleBetweenRefractionAndNormal * Mathf.Deg2Rad); 
                            _currentPosition = hit.point + _currentRotation.normalized * tiltOfRefraction;
                            line.SetPosition(_pointsCounter - 1, _currentPosition);
                            Debug.DrawLine(line.GetPosition(0), line.GetPosition(1), Color.yellow);
                            Debug.DrawLine(line.GetPosition(1), line.GetPosition(2), Color.magenta);
                            // The first refracting hit carrying an OpticPrism takes its helper;
                            // later traces fill in its angle images and texts instead.
                            if (prismHelper == null)
                            {
                                var opticPrism = hit.transform.GetComponent<OpticPrism>();
                                if (opticPrism != null)
                                {
                                    prismHelper = opticPrism.helper;
                                    prismHelper.gameObject.SetActive(true);
                                }
                            }
                            else
                            {
                                // An incidence of -30° fills 30/360 = 0.083 of the image; the
                                // texts show whole-degree absolute values.
                                prismHelper.ImgIncidence.fillAmount = -angleBetweenIncedenceAndNormal/ 360;
                                prismHelper.ImgRefraction.fillAmount =
                                    -angleBetweenRefractionAndNormal / 360;
                                prismHelper.TxtIncidence.text = Mathf.Abs(angleBetweenIncedenceAndNormal).ToString("0");
                                prismHelper.TxtRefraction.text = Mathf.Abs(angleBetweenRefractionAndNormal).ToString("0");
                            }
                        }
                        else
                        {
                            // Any untagged hit ends the trace, and the marker sits on the hit
                            // point facing into the surface.
                            _isActive = false;
                            _pointsCounter++;
                            line.positionCount = _pointsCounter;
                            line.SetPosition(_pointsCounter - 1, hit.point);
                            _laserPointGameObject.transform.position = hit.point;
                            _laserPointGameObject.transform.rotation = Quaternion.LookRotation(-hit.normal);
                        }
                    }
                    else
                    {
                        _isActive = false;
                        _pointsCounter++;
                        line.positionCount = _pointsCounter;
                        line.SetPosition(_pointsCounter - 1, _currentPosition + _currentRotation.normalized * Dist);
                    }

                    // Starting at 1 and adding 2 per refraction, the count passes 100 after 50
                    // refractions, which ends the loop.
                    if (_pointsCounter > Limit)
                    {
                        _isActive = false;
                    }
                }
            }
        }
    }
}
