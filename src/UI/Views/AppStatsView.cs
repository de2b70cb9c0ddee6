/*
 * Shows a frames-per-second counter that counts Update calls and refreshes its text every half
 * second of real time.
 */
using TMPro;
using UnityEngine;

namespace UI.Views
{
    public class AppStatsView : MonoBehaviour
    {
        private const float FPSMeasurePeriod = 0.5f;
        private int _fpsAccumulator;
        private float _fpsNextPeriod;
        private int _currentFps;

        [SerializeField] private TextMeshProUGUI fpsText;

        private void Start()
        {
            _fpsNextPeriod = Time.realtimeSinceStartup + FPSMeasurePeriod;
        }

        private void Update()
        {
            _fpsAccumulator++;
            
            if (Time.realtimeSinceStartup > _fpsNextPeriod)
            {
                // Frames are divided by the period, so 31 frames in 0.5 s gives 62 FPS.
                _currentFps = (int) (_fpsAccumulator / FPSMeasurePeriod);
                _fpsAccumulator = 0;
                // Adding the period to the previous deadline, rather than to the current time,
                // keeps the measuring windows evenly spaced.
                _fpsNextPeriod += FPSMeasurePeriod;
                fpsText.text = _currentFps + " FPS";
            }
        }
    }
}
