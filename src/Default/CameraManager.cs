/*
 * Flies the extended camera between its free pose and a fixed overview transform, either while Tab
 * is held or through ToggleBoardView. The outbound coroutine saves the pose it leaves. The return
 * coroutine flies back to that pose, snaps to it exactly, clears the saved flag and gives input
 * back to ExtendCamera through IsEnable. Every new flight first stops any coroutine of this
 * component, so at most one flight runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Default
{
    public class CameraManager : MonoBehaviour
    {
        [SerializeField] private Transform _posToView;
        private float _journeyTime = 1f;

        /// <summary>
        /// This is the pose to return to. Start seeds only the position; the first outbound flight
        /// overwrites both position and rotation.
        /// </summary>
        private Vector3 _currentCamPos;
        private Quaternion _currentCamRot;

        /// <summary>
        /// Set while Tab is held, so the outbound flight starts once per press rather than every
        /// frame.
        /// </summary>
        private bool _isCamStayToView;
        private bool _isCamPosStored;
        private float _startTime;

        private bool zCoreAvailable;
        public ExtendCamera ExtendCamera;

        private bool isBoardView;

        public void ToggleBoardView()
        {
            // This flag is separate from the Tab state, so Tab and the toggle can disagree about
            // which way the camera is heading.
            isBoardView = !isBoardView;
            SetBoardView(isBoardView);
        }

        private void Start()
        {
            _currentCamPos = ExtendCamera.CustomCamera.transform.position;
            zCoreAvailable = false;
        }

        private void SetBoardView(bool value)
        {
            if (value)
            {
                Debug.Log("TOGGLEN");
                StopAllCoroutines();
                StartCoroutine(CorCamPosToView(_posToView));
            }
            else
            {
                StopAllCoroutines();
                StartCoroutine(CorCamPosOrigin());
            }
        }

        private void Update()
        {
            if (zCoreAvailable) return;
            if (Input.GetKey(KeyCode.Tab) && !_isCamStayToView)
            {
                _isCamStayToView = true;
                StopAllCoroutines();
                StartCoroutine(CorCamPosToView(_posToView));
            }
            // Releasing Tab always starts the return, even when the flight to the view began from
            // ToggleBoardView.
            if (Input.GetKeyUp(KeyCode.Tab))
            {
                StopAllCoroutines();
                StartCoroutine(CorCamPosOrigin());
                _isCamStayToView = false;
            }
        }

        public void EnableCamera() => ExtendCamera.IsEnable = true;
        public void DisableCamera() => ExtendCamera.IsEnable = false;

        /// <summary>
        /// Stores the pose it leaves so the return flight lands there; a flight that starts from the
        /// overview or from a return under way keeps the pose stored before. Camera input stays off
        /// and is re-enabled only by the return trip.
        /// </summary>
        IEnumerator CorCamPosToView(Transform trans)
        {
            DisableCamera();

            if (!_isCamPosStored)
            {
                _currentCamPos = ExtendCamera.CustomCamera.transform.position;
                _currentCamRot = ExtendCamera.CustomCamera.transform.rotation;
                _isCamPosStored = true;
            }
            _startTime = Time.time;
            // Finishes when the camera reaches the target.
            while (ExtendCamera.CustomCamera.transform.position != trans.position)
            {
                // The fraction is elapsed time over one second, and Slerp clamps it at 1. Each
                // frame starts from the current pose, so the motion eases out. Example: at 0.25 s
                // the camera covers a quarter of the remaining gap; from 1 s on it lands exactly
                // on the target, which ends the loop.
                float fracJourney = (Time.time - _startTime) / _journeyTime;
                ExtendCamera.CustomCamera.transform.position = Vector3.Slerp(ExtendCamera.CustomCamera.transform.position, trans.position, fracJourney);
                ExtendCamera.CustomCamera.transform.rotation = Quaternion.Slerp(ExtendCamera.CustomCamera.transform.rotation, trans.rotation, fracJourney);
                yield return null;
            }
        }

        IEnumerator CorCamPosOrigin()
        {
            DisableCamera();
            _startTime = Time.time;
            while (ExtendCamera.CustomCamera.transform.position != _currentCamPos)
            {
                float fracJourney = (Time.time - _startTime) / _journeyTime;
                ExtendCamera.CustomCamera.transform.position = Vector3.Slerp(ExtendCamera.CustomCamera.transform.position, _currentCamPos, fracJourney);
                ExtendCamera.CustomCamera.transform.rotation = Quaternion.Slerp(ExtendCamera.CustomCamera.transform.rotation, _currentCamRot, fracJourney);
                yield return null;
            }

            // Snaps to the exact saved pose and clears the stored flag, so the next outbound
            // flight saves a fresh pose. Then it hands input back.
            ExtendCamera.CustomCamera.transform.position = _currentCamPos;
            ExtendCamera.CustomCamera.transform.rotation = _currentCamRot;
            _isCamPosStored = false;
            EnableCamera();
        }
    }
}
