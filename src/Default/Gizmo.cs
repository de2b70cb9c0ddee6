/*
 * Drives an on-screen move and rotate handle, plus a popup with delete and focus buttons, for one
 * target transform. The caller sets CameraRay and GizmoHit, then sets IsStartMoveGizmo. Update
 * then starts a drag coroutine that reads the hit handle's name to choose an axis. Until the left
 * button is released, that coroutine intersects CameraRay each frame with a plane through the
 * target's start position facing the camera, and turns motion on that plane into translation along
 * the handle or rotation about it. LateUpdate scales both roots by camera depth so they keep a
 * steady size on screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class Gizmo : MonoBehaviour
    {
        [SerializeField] private GameObject _root;
        [SerializeField] private GameObject _popupRoot;
        [SerializeField] private Button _btnDelete;
        [SerializeField] private Button _btnFocus;

        public Ray CameraRay { get; set; }
        public RaycastHit GizmoHit { get; set; }
        public bool IsStartMoveGizmo { get; set; }

        public event Action OnDelete, OnFocus;
        public event Action<bool> MovingGizmo;
        Axis _selectedAxis;
        Vector3 _selectedDirAxis;
        Transform _target;
        Camera _camera;

        public class AxisObject
        {
            public GameObject X;
            public GameObject Y;
            public GameObject Z;

            public void SetActiveAxis(bool value)
            {
                X.SetActive(value);
                Y.SetActive(value);
                Z.SetActive(value);
            }
        }

        AxisObject _directionAxis;
        AxisObject _rotationAxis;

        Vector3 _previousMousePosition;
        Vector3 _originalTargetPosition;

        Vector3 _planeNormal;
        Vector3 _projectedAxis;
        Vector3 _mousePosition;

        Vector3 _initialScale;
        Vector3 _initialScalePopup;


        /// <summary>
        /// Degrees of rotation per unit of cursor movement on the drag plane, before dividing by
        /// the target's depth.
        /// </summary>
        private float _rotateSpeedMultiplier = 200f;

        void Start()
        {
            _directionAxis = new AxisObject();
            _rotationAxis = new AxisObject();

            _previousMousePosition = Vector3.zero;
            _mousePosition = Vector3.zero;

            _initialScale = _root.transform.localScale;
            _initialScalePopup = _popupRoot.transform.localScale;

            // Handles are found by the child names x, y, z, rx, ry and rz; First throws if any is
            // missing, and SetAxis relies on the same names.
            var transforms = _root.GetComponentsInChildren<Transform>();
            _directionAxis.X = transforms.Where(a => a.name == "x").Select(g => g.gameObject).First();
            _directionAxis.Y = transforms.Where(a => a.name == "y").Select(g => g.gameObject).First();
            _directionAxis.Z = transforms.Where(a => a.name == "z").Select(g => g.gameObject).First();

            _rotationAxis.X = transforms.Where(a => a.name == "rx").Select(g => g.gameObject).First();
            _rotationAxis.Y = transforms.Where(a => a.name == "ry").Select(g => g.gameObject).First();
            _rotationAxis.Z = transforms.Where(a => a.name == "rz").Select(g => g.gameObject).First();

            _btnDelete.onClick.AddListener(() => OnDelete?.Invoke());
            _btnFocus.onClick.AddListener(() => OnFocus?.Invoke());
        }

        void Update()
        {
            // The flag is cleared after one start, so each request launches one drag coroutine.
            if (IsStartMoveGizmo)
            {
                StartCoroutine(CorTransformSelected());
                IsStartMoveGizmo = false;
            }
        }

        void LateUpdate()
        {
            if (_target != null)
            {
                var plane = new Plane(_camera.transform.forward, _camera.transform.position);
                // This is depth along the camera's forward axis: at 3 units both roots show at
                // three times their initial scale, so their size on screen stays about the same.
                var distance = plane.GetDistanceToPoint(_root.transform.position);
                var distancePopup = plane.GetDistanceToPoint(_popupRoot.transform.position);
                // The root and the popup each keep their own initial scale as a factor.
                _root.transform.localScale = _initialScale * distance;
                _popupRoot.transform.localScale = _initialScalePopup * distancePopup;
            }
        }

        public void Constructor(Camera camera)
        {
            // Must be called before a target is used, since LateUpdate, SetAxis and the drag all
            // read _camera.
            _camera = camera;
        }

        public void SetTarget(Transform target)
        {
            if (target != null)
            {
                _target = target;
                _root.transform.position = target.position;
                _root.transform.rotation = target.rotation;
                _root.SetActive(true);
            }
            else
            {
                _root.SetActive(false);
            }
        }

        public void SetPopUpTarget(Transform target)
        {
            if (target != null)
            {
                _target = target;
                _popupRoot.transform.position = target.position;
                _popupRoot.transform.rotation = target.rotation;
                _popupRoot.SetActive(true);
            }
            else
            {
                _popupRoot.SetActive(false);
            }
        }

        void SetAxis()
        {
            switch (GizmoHit.collider.name)
            {
                case "x":
                    _selectedAxis = Axis.DirX;
                    break;
                case "y":
                    _selectedAxis = Axis.DirY;
                    break;
                case "z":
                    _selectedAxis = Axis.DirZ;
                    break;
                case "rx":
                    _selectedAxis = Axis.RotX;
                    break;
                case "ry":
                    _selectedAxis = Axis.RotY;
                    break;
                case "rz":
                    _selectedAxis = Axis.RotZ;
                    break;
                default:
                    _selectedAxis = Axis.None;
                    break;
            }

            // The handle's local up is taken as its axis, so each handle must be modelled with its
            // up pointing along its axis.
            _selectedDirAxis = GizmoHit.transform.up;
            _originalTargetPosition = _target.position;
            // The drag plane passes through the target's start position and faces the camera, so
            // cursor motion across the screen maps onto it.
            _planeNormal = (_camera.transform.position - _target.position).normalized;

            // Both points are reset to zero, which the drag loop treats as having no previous
            // sample, so the first frame moves nothing.
            _previousMousePosition = _mousePosition = Vector3.zero;
        }

        public void SetActiveDirAxis(ActiveAxis axis)
        {
            SetActiveAxis(axis, _directionAxis);
        }

        public void SetActiveRotAxis(ActiveAxis axis)
        {
            SetActiveAxis(axis, _rotationAxis);
        }

        void SetActiveAxis(ActiveAxis axis, AxisObject axisObjects)
        {
            // All three are hidden first; a value not listed in the switch leaves them all hidden.
            axisObjects.SetActiveAxis(false);
            switch (axis)
            {
                case ActiveAxis.X:
                    axisObjects.X.SetActive(true);
                    break;
                case ActiveAxis.Y:
                    axisObjects.Y.SetActive(true);
                    break;
                case ActiveAxis.Z:
                    axisObjects.Z.SetActive(true);
                    break;
                case ActiveAxis.XY:
                    axisObjects.X.SetActive(true);
                    axisObjects.Y.SetActive(true);
                    break;
                case ActiveAxis.YZ:
                    axisObjects.Y.SetActive(true);
                    axisObjects.Z.SetActive(true);
                    break;
                case ActiveAxis.ZX:
                    axisObjects.Z.SetActive(true);
                    axisObjects.X.SetActive(true);
                    break;
                case ActiveAxis.XYZ:
                    axisObjects.SetActiveAxis(true);
                    break;
            }
        }

        IEnumerator CorTransformSelected()
        {

            SetAxis();
            if (_selectedAxis == Axis.None)
            {
                yield break;
            }

            // CameraRay is read again on every frame, so the caller must keep updating it during
            // the drag.
            while (!Input.GetMouseButtonUp(0))
            {
                if (MovingGizmo != null)
                    MovingGizmo(true);

                _mousePosition = LinePlaneIntersect(CameraRay.origin, CameraRay.direction, _originalTargetPosition,
                    _planeNormal);
                // Zero marks a missing intersection, so the first frame, or any frame without a
                // valid point, applies no motion.
                if (_previousMousePosition != Vector3.zero && _mousePosition != Vector3.zero)
                    switch (_selectedAxis)
                    {
                        case Axis.DirX:
                        case Axis.DirY:
                        case Axis.DirZ:
                        {
                            float translationAmount =
                                Vector3.Dot(_mousePosition - _previousMousePosition, _selectedDirAxis);
                            _target.Translate(_selectedDirAxis * translationAmount, Space.World);
                            _root.transform.position = _target.position;
                            _popupRoot.transform.position = _target.position;
                        }
                            break;
                        case Axis.RotX:
                        case Axis.RotY:
                        case Axis.RotZ:
                        {
                            Vector3 relativePosition =
                                IsParallel(_selectedDirAxis, _planeNormal) ? _planeNormal : Vector3.Cross(_selectedDirAxis, _planeNormal);
                            // The amount is scaled by 200 and divided by depth: a 0.05 step at a
                            // depth of 2 units turns 0.05 × 200 / 2 = 5 degrees.
                            var rotationAmount = (MagnitudeInDirection(_mousePosition - _previousMousePosition,
                                                     relativePosition, true) * _rotateSpeedMultiplier) /
                                                 GetDistanceMultiplier();
                            _target.Rotate(_selectedDirAxis, rotationAmount, Space.World);
                            _root.transform.rotation = _target.rotation;
                            _popupRoot.transform.rotation = _target.rotation;
                        }
                            break;
                    }

                _previousMousePosition = _mousePosition;
                yield return null;
            }

            // MovingGizmo reports true on every drag frame and false once on release.
            if (MovingGizmo != null)
                MovingGizmo(false);
        }
        
        private bool IsParallel (Vector3 direction, Vector3 otherDirection, float precision = 0.0001f)
        {
            // For unit vectors the squared cross product is the squared sine, so a value below
            // 0.0001 means the angle is within about 0.57 degrees.
            return Vector3.Cross(direction, otherDirection).sqrMagnitude < precision;
        }

        private float MagnitudeInDirection (Vector3 vector, Vector3 direction, bool normalizeParameters = true)
        {
            if (normalizeParameters)
                direction.Normalize();
            return Vector3.Dot(vector, direction);
        }
        
        float GetDistanceMultiplier()
        {
            // Depth of the target along the camera's forward, floored at 0.01 so the rotation
            // divide never hits zero.
            return Mathf.Max(0.01f, Mathf.Abs(MagnitudeInDirection(_target.position - _camera.transform.position,
                                                  _camera.transform.forward, true)));
        }

        float LinePlaneDistance(Vector3 linePoint, Vector3 lineVec, Vector3 planePoint, Vector3 planeNormal)
        {
            var distance = Vector3.Dot(planePoint - linePoint, planeNormal);
            var coef = Vector3.Dot(lineVec, planeNormal);
            // Returns the ray parameter t where the line meets the plane, or 0 when the line runs
            // parallel to it.
            return coef != 0 ? distance / coef : 0;
        }

        Vector3 LinePlaneIntersect(Vector3 linePoint, Vector3 lineVec, Vector3 planePoint, Vector3 planeNormal)
        {
            float d = LinePlaneDistance(linePoint, lineVec, planePoint, planeNormal);
            // A parameter of 0, from a parallel line or a start point on the plane, yields
            // Vector3.zero, which is the marker the drag loop skips.
            return d != 0 ? linePoint + (lineVec * d) : Vector3.zero;
        }
    }
}
