/*
 * Drives a simulation from one play/pause toggle and a stop button, turning clicks into
 * OnPlaySimulation and OnPauseSimulation calls and swapping the toggle's sprite. The space key
 * presses the toggle. Clicks change nothing unless both events have a subscriber.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class ElmntSimulation : MonoBehaviour
    {
        [SerializeField] private Button _playButton;
        [SerializeField] private Button _stopButton;
        [SerializeField] private Image image;

        [SerializeField] private Sprite _sprtPlaySimulation;
        [SerializeField] private Sprite _sprtPauseSimulation;

        private bool _isSimulation;
        /// <summary>
        /// _isSimulation marks that a run has started; _isPause, as named, is true while the run is
        /// going and the pause sprite is shown.
        /// </summary>
        private bool _isPause;
        private Color _sourceColor;
        
        public event Action<bool> OnPlaySimulation;
        public event Action<bool> OnPauseSimulation;

        private void Start()
        {
            _playButton.onClick.AddListener(() =>
            {
                if (OnPlaySimulation != null && OnPauseSimulation != null)
                {
                    // Trace from idle: the first click starts the run and shows the pause sprite;
                    // the second sends Pause true and shows the play sprite; the third sends Pause
                    // false to resume and shows the pause sprite again.
                    if (!_isPause)
                    {
                        _isPause = true;
                        if (!_isSimulation)
                        {
                            OnPlaySimulation(true);
                            _isSimulation = true;
                        }
                        else
                        {
                            OnPauseSimulation(false);
                        }
                        SetSprite(true);
                    }
                    else
                    {
                        _isPause = false;
                        OnPauseSimulation(true);
                        SetSprite(false);
                    }
                }
            });

            _stopButton.onClick.AddListener(() =>
            {
                if (OnPlaySimulation != null && OnPauseSimulation != null)
                {
                    _isPause = false;
                    _isSimulation = false;
                    // Stop sends Pause false before Play false, so listeners are resumed before
                    // they are told to stop, and both flags return to idle.
                    OnPauseSimulation(false);
                    OnPlaySimulation(false);
                    SetSprite(false);
                }
            });
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                _playButton.onClick.Invoke();
            }
        }

        private void SetSprite(bool value)
        {
            if (value)
                image.sprite = _sprtPauseSimulation; 
            else
                image.sprite = _sprtPlaySimulation;
        }
    }
}
