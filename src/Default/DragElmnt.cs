/*
 * Tells a short tap from a held press. A press starts a 0.15 s timer, and only if the pointer is
 * released before the timer ends does the element raise OnClick and open its panel. Opening the
 * panel shows the root and hides the icon and background images; closing it reverses that.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Default
{
    public class DragElmnt : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private GameObject _root;
        [SerializeField] private Image _imgIcon;
        [SerializeField] private Image _imgBackground;

        private bool _isClick;

        public event Action OnClick;

        public void OnPointerDown(PointerEventData eventData)
        {
            // A new press restarts the timer, so only the latest press is judged.
            StopAllCoroutines();
            StartCoroutine(CorClickOnElmnt());
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _isClick = false;
        }

        public void SetActivePanel(bool value)
        {
            _root.SetActive(value);
            _imgBackground.enabled = !value;
            _imgIcon.enabled = !value;
        }

        public void SetImageBackground(Sprite sprite)
        {
            _imgBackground.sprite = sprite;
        }

        private IEnumerator CorClickOnElmnt()
        {
            _isClick = true;
            yield return new WaitForSeconds(0.15f);
            if (!_isClick)
            {
                OnClick?.Invoke();
                SetActivePanel(true);
            }
        }
    }
}
