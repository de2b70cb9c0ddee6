/*
 * Orbit camera that circles, pans and zooms around a target transform from mouse, touch and
 * keyboard input. Each frame, Update turns input into velocities kept in the nested settings and
 * clamps angles and distance against limits. It then moves the target, places the camera
 * currentDistance behind it along the camera's rotation, and damps the velocities. FixedUpdate can
 * shorten that distance with a sphere cast. SetView and SetTargetPos start coroutines that glide
 * the target and camera, and mouse and touch input stop them. IsEnable gates both input and
 * placement; CameraManager and CorSetView switch it off during their flights.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Default
{
    /// <summary>
    /// A named view, picked by SetView: the transform to look at, and the camera's distance from it
    /// along that transform's forward.
    /// </summary>
    [Serializable]
    public class CameraViewSettings
    {
        public Transform Target;
        public float Distance;
        
    }

    public class ExtendCamera : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            [Serializable]
            public class Target
            {
                public Transform target; //позиция в которую смотрит камера
                public float targetDistance; //дистанция до точки куда смотрит камера

                public float currentDistance = 10; //текущая дистанция камеры, нужна для плавного приближения
                /// <summary>
                /// These are the bounds Update clamps targetDistance to. The default
                /// currentDistance of 10 is above maxDistance, so on the first frame targetDistance
                /// drops from 10 to 5 and the camera glides in.
                /// </summary>
                public float maxDistance = 5;
                public float minDistance = 0.005f;
            }

            [Serializable]
            public class Control
            {
                /// <summary>
                /// Mouse rotation needs mouseControl and clickToRotate both on, plus a held button
                /// whose flag is set.
                /// </summary>
                public bool leftClickToRotate;

                public bool keyboardControl = true;
                public bool mouseControl = true;
                public bool clickToRotate = true;
                public bool rightClickToRotate = true;
            }

            [Serializable]
            public class AxisX
            {
                /// <summary>
                /// Accumulated yaw in degrees, seeded from initialAngleX. It is updated only while
                /// limitX is on, and compared with the limits shifted by xLimitOffset.
                /// </summary>
                public float x;
                public float xLimitOffset;
                public bool limitX;
                /// <summary>
                /// Per-frame yaw step in degrees. Input feeds it and dampeningX scales it down each
                /// frame; xTranslateVelocity is the matching sideways pan.
                /// </summary>
                public float xVelocity;
                public float xTranslateVelocity;
                public float initialAngleX;
                public bool invertAxisX;
                public float xMaxLimit = 60;
                public float xMinLimit = -60;
                public float xSpeed = 1;
                public float xSpeedSensor = 0.01f;
                public float dampeningX = 0.9f;

                /// <summary>
                /// Start overwrites this with -1 or 1 from invertAxisX, so a value set here
                /// directly does not survive.
                /// </summary>
                public int invertXValue = 1;
                public string mouseAxisX = "Mouse X";
            }

            [Serializable]
            public class AxisY
            {
                /// <summary>
                /// Accumulated pitch, tracked the same way as x. Unlike x, it is limited by default
                /// because limitY starts true.
                /// </summary>
                public float y;
                public float yLimitOffset;
                public float yVelocity;
                public float yTranslateVelocity;
                public float initialAngleY;
                public bool invertAxisY;
                public bool limitY = true;
                public float yMaxLimit = 60;
                public float yMinLimit = -60;
                public float ySpeed = 1;
                public float ySpeedSensor = 0.01f;
                public float dampeningY = 0.9f;

                public int invertYValue = 1;
                public string mouseAxisY = "Mouse Y";
            }

            [Serializable]
            public class Zoom
            {
                /// <summary>
                /// This is the change in targetDistance for the current frame. It is reset to 0 at
                /// the end of every Update, so zoom does not coast the way rotation does.
                /// </summary>
                public float zoomVelocity;
                public bool invertAxisZoom;
                public float zoomSpeed = 5;
                public float zoomSpeedSensor = 0.001f;

                public int invertZoomValue = 1;
                public string mouseAxisZoom = "Mouse ScrollWheel";
                /// <summary>
                /// The fraction of the gap between currentDistance and targetDistance closed each
                /// frame. With 0.1, a gap of 1 becomes 0.9, then 0.81.
                /// </summary>
                public float smoothingZoom = 0.1f;
            }

            [Serializable]
            public class Collision
            {
                /// <summary>
                /// Off by default. When on, FixedUpdate cuts currentDistance down to the first hit
                /// along the line from the target to the camera.
                /// </summary>
                public bool cameraCollision;
                public float collisionRadius = 0.25f;
            }

            public Target target;
            public Control control;
            public AxisX axisX;
            public AxisY axisY;
            public Zoom zoom;
            public Collision collision;
        }

        [SerializeField] private Settings _settings;

        private Vector3 _position;

        /// <summary>
        /// True while the current press began over a UI element. It blocks all input handling until
        /// that press ends.
        /// </summary>
        private bool _cachePointerUI;
        /// <summary>
        /// Marks a running CorSetView, so OnDisable or SetView(int) can hand IsEnable back when
        /// they stop it.
        /// </summary>
        private bool _isProcessSetView;

        /// <summary>
        /// Created in Start, then fed the clamped target position on every enabled frame.
        /// </summary>
        public ObservedValue<Vector3> OnChangeTargetPos;

        public Camera CustomCamera { get; private set; }
        
        /// <summary>
        /// The views that SetView(int) picks by index.
        /// </summary>
        public List<CameraViewSettings> cameraViewSettings;

        /// <summary>
        /// When false, Update only clamps the target and returns, leaving the camera wherever
        /// coroutines or other scripts put it.
        /// </summary>
        public bool IsEnable { get; set; }

        private void OnEnable()
        {
            // Hooks onto the first Gizmo found, if there is one, so moving it sets
            // isUnableToNavigate.
            gizmo = FindObjectOfType<Gizmo>();
            if (gizmo != null)
            {
                gizmo.MovingGizmo += MovingGizmoPhase;
            }
        }
        private void OnDisable()
        {
            if (gizmo != null)
            {
                gizmo.MovingGizmo -= MovingGizmoPhase;
            }
            // A view flight stopped with the object gives the input back, as its end would.
            if (_isProcessSetView)
            {
                _isProcessSetView = false;
                IsEnable = true;
            }
        }
        private void MovingGizmoPhase(bool value)
        {
            isUnableToNavigate = value;
        }
        
        void Awake()
        {
            // Set in Awake, so CameraManager's Start can already read CustomCamera.
            CustomCamera = GetComponent<Camera>();
        }

        void Start()
        {
            IsEnable = true;
            // Starts with no pending zoom: targetDistance equals currentDistance.
            _settings.target.targetDistance = _settings.target.currentDistance;

            if (_settings.axisX.invertAxisX) _settings.axisX.invertXValue = -1;
            else _settings.axisX.invertXValue = 1;
            if (_settings.axisY.invertAxisY) _settings.axisY.invertYValue = -1;
            else _settings.axisY.invertYValue = 1;

            if (_settings.zoom.invertAxisZoom) _settings.zoom.invertZoomValue = -1;
            else _settings.zoom.invertZoomValue = 1;

            // x and y count from the initial angles. The rotations below are applied on top of the
            // object's existing rotation: yaw around world up first, then pitch around the local
            // right axis.
            _settings.axisX.x = _settings.axisX.initialAngleX;
            _settings.axisY.y = _settings.axisY.initialAngleY;

            transform.Rotate(new Vector3(0, _settings.axisX.initialAngleX, 0), Space.World);
            transform.Rotate(new Vector3(_settings.axisY.initialAngleY, 0, 0), Space.Self);

            // Places the camera currentDistance units behind the target, along the camera's own
            // forward: rotation times (0, 0, -d), plus the target position. Update reuses this
            // formula each frame.
            transform.position = (transform.rotation * new Vector3(0, 0, -_settings.target.currentDistance) + _settings.target.target.position);

            OnChangeTargetPos = new ObservedValue<Vector3>(_settings.target.target.position);
        }
        
        /// <summary>
        /// Like isItemCreatorBusy, this is checked only in the touch branch, so mouse and keyboard
        /// can still move the camera while it is set.
        /// </summary>
        public bool isUnableToNavigate;
        private Gizmo gizmo;
        public bool isItemCreatorBusy;
        void Update()
        {
            // Keeps the target inside a fixed box: x in [-5.5, 5.5], y in [0.5, 4] and z in [-3.5,
            // 3.5]. This runs before the IsEnable check, so it applies even while input is off.
            // Example: a target at (7, 0, 1) becomes (5.5, 0.5, 1).
            var targetPos = _settings.target.target.position;
            targetPos.x = Mathf.Clamp(targetPos.x, -5.5f, 5.5f);
            targetPos.y = Mathf.Clamp(targetPos.y, 0.5f, 4f);
            targetPos.z = Mathf.Clamp(targetPos.z, -3.5f, 3.5f);
            _settings.target.target.position = targetPos;
            
            if (!IsEnable) return;

            // Mouse presses and releases update the UI flag first; touch updates it below. A touch
            // that began over UI keeps input blocked until that touch ends.
            PressMouseButton();
            ResetCachePointerUI();

            if (Input.touchCount > 0)
            {
                var touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    _cachePointerUI = EventSystem.current.IsPointerOverGameObject(touch.fingerId);
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    _cachePointerUI = false;
                }
            }

            OnChangeTargetPos.Value = _settings.target.target.position;
            if (!_cachePointerUI && _settings.target.target != null)
            {
                if (_settings.control.mouseControl && _settings.control.clickToRotate)
                {
                    // Mouse handling runs only on devices without touch support; touch devices
                    // take the else branch.
                    if (!Input.touchSupported)
                    {
                        if ((_settings.control.leftClickToRotate && Input.GetMouseButton(0)) ||
                            (_settings.control.rightClickToRotate && Input.GetMouseButton(1)))
                        {
                            StopAllCoroutines();
                            // Input is added to the velocities rather than applied directly, so a
                            // drag keeps turning the camera after it stops, fading out through the
                            // dampening factors.
                            _settings.axisX.xVelocity += Input.GetAxis(_settings.axisX.mouseAxisX) * _settings.axisX.xSpeed * _settings.axisX.invertXValue;
                            _settings.axisY.yVelocity -= Input.GetAxis(_settings.axisY.mouseAxisY) * _settings.axisY.ySpeed * _settings.axisY.invertYValue;
                        }

                        // The middle button pans: the same mouse axes feed the translate
                        // velocities instead of rotation.
                        if (Input.GetMouseButton(2))
                        {
                            StopAllCoroutines();
                            _settings.axisX.xTranslateVelocity += Input.GetAxis(_settings.axisX.mouseAxisX) * _settings.axisX.xSpeed * _settings.axisX.invertXValue;
                            _settings.axisY.yTranslateVelocity -= Input.GetAxis(_settings.axisY.mouseAxisY) * _settings.axisY.ySpeed * _settings.axisY.invertYValue;
                        }

                        // Any scroll stops running glides. The zoom velocity is updated every
                        // frame, since a zero axis adds nothing. Example: a scroll of 0.1 with
                        // zoomSpeed 5 and no inversion gives -0.5, bringing targetDistance half a
                        // unit closer.
                        if (Math.Abs(Input.GetAxis(_settings.zoom.mouseAxisZoom)) > 0.00000001f)
                        {
                            StopAllCoroutines();
                        }
                        _settings.zoom.zoomVelocity -= Input.GetAxis(_settings.zoom.mouseAxisZoom) * _settings.zoom.zoomSpeed * _settings.zoom.invertZoomValue;
                    }
                    else
                    {
                        if (!isUnableToNavigate && !isItemCreatorBusy)
                        {
                            if (Input.touchCount == 1)
                            {
                                // One moving finger rotates. The sensor factors scale it because
                                // touch deltas are measured in pixels.
                                if (Input.GetTouch(0).phase == TouchPhase.Moved && Input.touchSupported)
                                {
                                    StopAllCoroutines();
                                    _settings.axisX.xVelocity += Input.GetTouch(0).deltaPosition.x * _settings.axisX.xSpeedSensor * _settings.axisX.invertXValue;
                                    _settings.axisY.yVelocity -= Input.GetTouch(0).deltaPosition.y * _settings.axisY.ySpeedSensor * _settings.axisY.invertYValue;
                                }
                            }
                        
                            if (Input.touchCount == 3)
                            {
                                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                                {
                                    if (Input.GetTouch(1).phase == TouchPhase.Moved)
                                    {
                                        if (Input.GetTouch(2).phase == TouchPhase.Moved && Input.touchSupported)
                                        {
                                            StopAllCoroutines();
                                            // Three moving fingers pan by the first finger's delta
                                            // times a fixed 0.02.
                                            _settings.axisX.xTranslateVelocity += Input.GetTouch(0).deltaPosition.x * 0.02f * _settings.axisX.invertXValue;
                                            _settings.axisY.yTranslateVelocity -= Input.GetTouch(0).deltaPosition.y * 0.02f * _settings.axisY.invertYValue;
                                        }
                                    }
                                }
                            }
                        
                            if (Input.touchCount == 2)
                            {
                                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                                {
                                    if (Input.GetTouch(1).phase == TouchPhase.Moved)
                                    {
                                        StopAllCoroutines();
                                        Touch touchZero = Input.GetTouch(0);
                                        Touch touchOne = Input.GetTouch(1);
                            
                                        Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                                        Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
                            
                                        float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                                        Debug.Log(prevTouchDeltaMag);
                                        float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
                                        Debug.Log(touchDeltaMag);

                                        // Positive when the fingers close. Example: the gap grows
                                        // from 200 to 220 pixels, so the difference is -20. With
                                        // zoomSpeedSensor 0.001 and no inversion, zoomVelocity
                                        // becomes -0.02, so spreading the fingers moves the camera
                                        // closer.
                                        float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
                                        Debug.Log(deltaMagnitudeDiff);
                                        _settings.zoom.zoomVelocity -= deltaMagnitudeDiff * _settings.zoom.zoomSpeedSensor * -_settings.zoom.invertZoomValue;
                                    }
                                }
                            }
                        }
                    }
                }

                if (_settings.control.keyboardControl)
                {
                    // Only one key counts per frame, checked in the order A, D, W, S. Each adds
                    // 0.25 times the axis speed to the pan velocity. Unlike mouse and touch, keys
                    // do not stop running glides.
                    float speed = 0.25f;
                    if (Input.GetKey(KeyCode.A))
                    {
                        _settings.axisX.xTranslateVelocity += speed * _settings.axisX.xSpeed * _settings.axisX.invertXValue;
                    }
                    else if (Input.GetKey(KeyCode.D))
                    {
                        _settings.axisX.xTranslateVelocity -= speed * _settings.axisX.xSpeed * _settings.axisX.invertXValue;
                    }
                    else if (Input.GetKey(KeyCode.W))
                    {
                        _settings.axisY.yTranslateVelocity += speed * _settings.axisY.ySpeed * _settings.axisY.invertYValue;
                    }
                    else if (Input.GetKey(KeyCode.S))
                    {
                        _settings.axisY.yTranslateVelocity -= speed * _settings.axisY.ySpeed * _settings.axisY.invertYValue;
                    }
                }
            }

            if (_settings.axisX.limitX)
            {
                // Cuts the step so x lands exactly on the limit. Example: limits -60 to 60, offset
                // 0, x at -58, velocity -5. Since -63 is below -60, velocity becomes -2 and x ends
                // at -60.
                if (_settings.axisX.x + _settings.axisX.xVelocity < _settings.axisX.xMinLimit + _settings.axisX.xLimitOffset)
                {
                    _settings.axisX.xVelocity = (_settings.axisX.xMinLimit + _settings.axisX.xLimitOffset) - _settings.axisX.x;
                }
                else if (_settings.axisX.x + _settings.axisX.xVelocity > _settings.axisX.xMaxLimit + _settings.axisX.xLimitOffset)
                {
                    _settings.axisX.xVelocity = (_settings.axisX.xMaxLimit + _settings.axisX.xLimitOffset) - _settings.axisX.x;
                }
                _settings.axisX.x += _settings.axisX.xVelocity;
                transform.Rotate(new Vector3(0, _settings.axisX.xVelocity, 0), Space.World);
            }
            else
            {
                // Without limits, x is left unchanged while the camera turns.
                transform.Rotate(new Vector3(0, _settings.axisX.xVelocity, 0), Space.World);
            }

            if (_settings.axisY.limitY)
            {
                if (_settings.axisY.y + _settings.axisY.yVelocity < _settings.axisY.yMinLimit + _settings.axisY.yLimitOffset)
                {
                    _settings.axisY.yVelocity = (_settings.axisY.yMinLimit + _settings.axisY.yLimitOffset) - _settings.axisY.y;
                }
                else if (_settings.axisY.y + _settings.axisY.yVelocity > _settings.axisY.yMaxLimit + _settings.axisY.yLimitOffset)
                {
                    _settings.axisY.yVelocity = (_settings.axisY.yMaxLimit + _settings.axisY.yLimitOffset) - _settings.axisY.y;
                }
                _settings.axisY.y += _settings.axisY.yVelocity;
                // Pitch turns around the camera's own right axis and yaw around world up, so this
                // pair of rotations adds no roll.
                transform.Rotate(new Vector3(_settings.axisY.yVelocity, 0, 0), Space.Self);
            }
            else
            {
                transform.Rotate(new Vector3(_settings.axisY.yVelocity, 0, 0), Space.Self);
            }

            // The same clamp applied to zoom keeps targetDistance within [minDistance,
            // maxDistance].
            if (_settings.target.targetDistance + _settings.zoom.zoomVelocity < _settings.target.minDistance)
            {
                _settings.zoom.zoomVelocity = (_settings.target.minDistance) - _settings.target.targetDistance;
            }
            else if (_settings.target.targetDistance + _settings.zoom.zoomVelocity > _settings.target.maxDistance)
            {
                _settings.zoom.zoomVelocity = (_settings.target.maxDistance) - _settings.target.targetDistance;
            }

            _settings.target.targetDistance += _settings.zoom.zoomVelocity;
            // CollisionCheck may lower currentDistance; this lerp pulls it back toward
            // targetDistance on the next frame.
            _settings.target.currentDistance = Mathf.Lerp(_settings.target.currentDistance, _settings.target.targetDistance, _settings.zoom.smoothingZoom);

            // Pan moves the target along its own local axes, scaled by 0.01. x is negated, so a
            // positive xTranslateVelocity moves the target to its local left.
            _settings.target.target.Translate(new Vector3(-_settings.axisX.xTranslateVelocity * 0.01f, 0, 0));
            _settings.target.target.Translate(new Vector3(0, _settings.axisY.yTranslateVelocity * 0.01f, 0));

            // While panning (keys, middle button, two or three fingers) the target takes the
            // camera's rotation so its local Translate follows screen axes.
            if ((Input.GetKey(KeyCode.W)) || (Input.GetKey(KeyCode.A)) ||
                (Input.GetKey(KeyCode.S)) || (Input.GetKey(KeyCode.D)) ||
                ((Input.GetMouseButton(2) && Input.touchCount == 0) ||
                 (Input.touchCount >= 2 &&
                  Input.GetTouch(0).phase == TouchPhase.Moved &&
                  Input.GetTouch(1).phase == TouchPhase.Moved)))
            {
                _settings.target.target.rotation = transform.rotation;
                // Same placement as the else branch, written as the target minus forward times
                // distance.
                transform.position = _settings.target.target.position - transform.rotation * Vector3.forward * _settings.target.currentDistance;
            }
            else
            {
                transform.position = (transform.rotation * new Vector3(0, 0, -_settings.target.currentDistance) + _settings.target.target.position);
            }

            // Damping is applied per frame. With 0.9, a yaw velocity of 10 becomes 9, then 8.1.
            _settings.axisX.xVelocity *= _settings.axisX.dampeningX;
            _settings.axisY.yVelocity *= _settings.axisY.dampeningY;
            _settings.axisX.xTranslateVelocity *= _settings.axisX.dampeningX;
            _settings.axisY.yTranslateVelocity *= _settings.axisY.dampeningY;
            _settings.zoom.zoomVelocity = 0;
        }

        void FixedUpdate()
        {
            if (_settings.collision.cameraCollision)
            {
                CollisionCheck();
            }
        }

        private void CollisionCheck()
        {
            // Casts a sphere of collisionRadius from the target toward the camera, up to the
            // current distance, against layer 20 only. A hit pulls the camera in to the hit
            // distance.
            Vector3 DirToTarget = transform.position - _settings.target.target.position;
            Ray CollRay = new Ray(_settings.target.target.position, DirToTarget.normalized);
            Debug.DrawRay(_settings.target.target.position, DirToTarget.normalized, Color.red, 0.1f);

            RaycastHit hit;
            if (Physics.SphereCast(CollRay.origin, _settings.collision.collisionRadius, CollRay.direction, out hit, _settings.target.currentDistance, 1 << 20))
            {
                _settings.target.currentDistance = hit.distance;
            }
        }

        void ResetCachePointerUI()
        {
            // Releasing any mouse button ends a UI block.
            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2))
            {
                _cachePointerUI = false;
            }
        }

        void PressMouseButton()
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) ||
                Input.GetMouseButtonDown(2) || Math.Abs(Input.GetAxis("Mouse ScrollWheel")) != 0f)
            {
                // On any button press or scroll, records whether the pointer is over UI, so a drag
                // starting on a panel does not move the camera.
                _cachePointerUI = EventSystem.current.IsPointerOverGameObject();
            }
        }

        /// <summary>
        /// Glides the target toward targetPos and targetDistance for about one second. step grows
        /// by the frame time, and each frame closes that fraction of the remaining gap, so later
        /// frames close most of it.
        /// </summary>
        IEnumerator CorSmoothTargetPos(Vector3 targetPos, float targetDistance)
        {
            float step = 0;
            while (step < 1)
            {
                _settings.target.target.position = Vector3.Lerp(_settings.target.target.position, targetPos, step);
                _settings.target.targetDistance = Mathf.Lerp(_settings.target.targetDistance, targetDistance, step);
                step += Time.deltaTime;
                yield return null;
            }
        }

        IEnumerator CorSetView(Transform target, float distance)
        {
            // Input is off during the flight and restored when the loop ends, which is when the
            // camera reaches the goal, or when the flight is stopped before that.
            IsEnable = false;
            _isProcessSetView = true;
            // After a short pause, both distances are set to the view's distance, so Update keeps
            // it once input returns.
            yield return new WaitForSeconds(0.25f);
            
            _settings.target.currentDistance = _settings.target.targetDistance = distance;
            float step = 0;
            var startTime = Time.time;
            var journeyTime = 2;

            // The goal camera position is distance units out along the view target's forward, so
            // the camera ends in front of it, looking back.
            var ray = new Ray(target.position, target.forward * distance);
            var camPos = ray.GetPoint(distance);
            while (CustomCamera.transform.position != camPos)
            {
                // step reaches 1 after two seconds. Slerp clamps there and lands exactly on
                // camPos, which ends the loop. Meanwhile the target glides to the view target the
                // same way, and the camera keeps looking at it.
                step = (Time.time - startTime) / journeyTime;
                _settings.target.target.position = Vector3.Slerp(_settings.target.target.position, target.position, step);
                CustomCamera.transform.LookAt(_settings.target.target.position);
                CustomCamera.transform.position = Vector3.Slerp(CustomCamera.transform.position, camPos, step);
                yield return null;
            }
            IsEnable = true;
            _isProcessSetView = false;
        }

        public void SetTargetPos(Vector3 position)
        {
            // Uses a fixed goal distance of 0.5. Nothing is stopped here, so this glide can run
            // alongside other coroutines.
            StartCoroutine(CorSmoothTargetPos(position, 0.5f));
        }
        
        /// <summary>
        /// A bad index throws before any flight starts, since StopAllCoroutines has already run; a
        /// flight it stopped has given the input back.
        /// </summary>
        public void SetView(int index)
        {
            StopAllCoroutines();
            if (_isProcessSetView)
            {
                _isProcessSetView = false;
                IsEnable = true;
            }
            StartCoroutine(CorSetView(cameraViewSettings[index].Target, cameraViewSettings[index].Distance));
        }

        public void SetView(CameraViewSettings cameraViewSettings)
        {
            // Unlike SetView(int), this does not reset _isProcessSetView. The new flight sets the
            // flag and turns input off again itself.
            StopAllCoroutines();
            StartCoroutine(CorSetView(cameraViewSettings.Target, cameraViewSettings.Distance));
        }
    }
}
