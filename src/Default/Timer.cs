/*
 * On-screen stopwatch for a simulation run: StartTimer shows it and records the start, Update
 * writes the elapsed time each frame, PauseTimer freezes and resumes it, PinTimer adds a red copy
 * of the current reading, and StopTimer hides it and removes the pins. The yellow live text is
 * created once in Start, so Start must run before any Update with the timer on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class Timer : Singleton<Timer>
    {
        [SerializeField]
        private GameObject _root;
        [SerializeField]
        private GameObject _txtTimerPref;

        private Text _txtTimer;
        private int _minutes, _seconds, _fraction;
        private float _startTime;

        private float _playTime;

        private bool _isTimerEnable, _isTimerPaused;
        private List<GameObject> _timerValues = new List<GameObject>();
        private float _newStartTime;

        private void Update()
        {
            if (_isTimerEnable)
            {
                if (_isTimerPaused)
                {
                    float time = _playTime + _startTime;
                    // While paused, this keeps _newStartTime at Time.time minus the elapsed time.
                    // For example, paused at 10 s and resumed at Time.time 25, the start becomes
                    // 15 and the count goes on from 10.
                    _newStartTime = Time.time - time + _startTime;
                    return;
                }

                _playTime = Time.time - _startTime;
                _minutes = (int)(_playTime / 60);
                _seconds = (int)(_playTime % 60);
                // Example: 75.25 s shows as 1'15"25, where the last part is hundredths.
                _fraction = (int)((_playTime * 100) % 100);
                _txtTimer.text = string.Format("{0}'{1}\"{2}", _minutes, _seconds, _fraction);
            }
        }

        private void Start()
        {
            GameObject timer = Instantiate(_txtTimerPref);
            timer.transform.SetParent(_root.transform, false);
           
            _txtTimer = timer.GetComponent<Text>();
            _txtTimer.color = Color.yellow;
        }

        private void SetActive(bool value)
        {
            _root.SetActive(value);
        }

        public void StartTimer()
        {
            SetActive(true);
            _startTime = Time.time;
            _isTimerEnable = true;
            // A run stopped while paused leaves the pause flag set; each start runs unpaused.
            _isTimerPaused = false;
        }

        public void PauseTimer(bool value)
        {
            if (!value)
            {
                // Resuming takes the start value that was kept current during the pause.
                _startTime = _newStartTime;
            }
            _isTimerPaused = value;
        }

        public void StopTimer()
        {
            SetActive(false);
            _startTime = Time.time;
            _isTimerEnable = false;
            foreach (var text in _timerValues)
            {
                Destroy(text);
            }

            _timerValues.Clear();
        }

        public void PinTimer()
        {
            GameObject timer = Instantiate(_txtTimerPref);
            timer.transform.SetParent(_root.transform, false);

            Text timerValue = timer.GetComponent<Text>();
            timerValue.color = Color.red;
            timerValue.text = _txtTimer.text;

            _timerValues.Add(timer);
        }

    }
}
