/*
 * A UI button that gets a color, a label and a callback from InitElement, then runs that callback
 * on every pointer press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ElementButton : MonoBehaviour, IPointerDownHandler
{
    public Image _image;
    public Text _text;

    public event System.Action OnButtonDown;

    public void InitElement(Color32 color, string text, System.Action action)
    {
        _image.color = color;
        _text.text = text;

        // Each call adds one more handler, so calling InitElement twice makes a single press run
        // both actions.
        OnButtonDown += action;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        OnButtonDown?.Invoke();
    }
}
