/*
 * Fades an input field's tip CanvasGroup fully in or out over half a second with DOTween.
 */
using DG.Tweening;
using UnityEngine;

namespace Utilities
{
    public static class TooltipHandler 
    {
        private static float _fadeTime = 0.5f;

        /// <summary>
        /// true fades to alpha 1 and false fades to alpha 0.
        /// </summary>
        public static void ShowInputFieldTip(CanvasGroup canvasGroup, bool val)
        {
            if(val)
                canvasGroup.DOFade(1, _fadeTime);
            else
                canvasGroup.DOFade(0, _fadeTime);
        }
    }
}
