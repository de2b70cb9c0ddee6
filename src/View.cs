using DG.Tweening;
using UnityEngine;

public class View : MonoBehaviour
{
    public CanvasGroup canvasGroup;

    public virtual void Show()
    {
        gameObject.SetActive(true);
        // A hide fade still running is killed, so its end does not deactivate the view again.
        canvasGroup.DOKill(false);
        canvasGroup.DOFade(1, 0.15f);
    }

    public virtual void Hide()
    {
        // The object is deactivated only after the 0.15 s fade has finished, so the fade can be
        // seen.
        canvasGroup.DOFade(0, 0.15f).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
