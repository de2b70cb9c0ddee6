/*
 * Spins and pulses an image while the object is enabled. A linear endless rotation and a yoyo
 * scale tween are created paused, started together by DOPlay, and killed on disable, which puts
 * the image back to its first scale.
 */
using DG.Tweening;
using UnityEngine;

namespace UI.Components
{
    public class DotweenCircleController : MonoBehaviour
    {

        public RectTransform image;  
        private float scaleValue = 0.2f;
        private Vector3 _scale;

        private void Awake()
        {
            _scale = image.localScale;
        }
        
        private void OnEnable()        
        {
            image.DORotate(new Vector3(0f, 0f, -360f), 2.5f, RotateMode.FastBeyond360)
                .SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental).Pause();
            // The target scale is fixed when the tween is created. Flipping scaleValue on each
            // step only decides whether the next enable grows or shrinks the image.
            image.DOScale(image.localScale.x + scaleValue, 1).SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Yoyo).OnStepComplete(()=>
                {
                    scaleValue = -scaleValue;
                }).Pause();
            image.DOPlay();
        }
        
        private void OnDisable()
        {
            // With false, tweens stop without jumping to their end values; the scale goes back
            // to the one it started with, so the next enable pulses from there.
            image.DOKill(false);
            image.localScale = _scale;
        }
    }
    
}
