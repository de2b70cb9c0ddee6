using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Raises events when the pointer is pressed or released over the button.
/// </summary>
public class ViewButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Raised when the pointer goes down over this object. Subscribers are never cleared here, so
    /// each one must unsubscribe itself.
    /// </summary>
    public event System.Action onPointerDown;
    public event System.Action onPointerUp;

    public void OnPointerDown(PointerEventData eventData)
    {
        onPointerDown?.Invoke();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        onPointerUp?.Invoke();
    }
}
