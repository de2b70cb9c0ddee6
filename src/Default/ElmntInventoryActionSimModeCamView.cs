/*
 * A button bound to one camera view setting. Constructor stores the setting and subscribes the
 * button, so each click raises OnClick with that setting. Each call to Constructor adds another
 * listener, so two calls raise the event twice per click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class ElmntInventoryActionSimModeCamView : MonoBehaviour
    {
        [SerializeField] public Button _button;
        private CameraViewSettings _cameraView;

        /// <summary>
        /// Событие нажатия на кнопку с объектом
        /// </summary>
        public event Action<CameraViewSettings> OnClick;

        public void Constructor(CameraViewSettings cameraView)
        {
            _cameraView = cameraView;
            _button.onClick.AddListener(() =>
            {
                OnClick?.Invoke(_cameraView);
            });
        }

        public void SetParent(Transform parent)
        {
            this.transform.SetParent(parent, false);
        }

        public void SetActive(bool value)
        {
            _button.gameObject.SetActive(value);
        }
    }
}
