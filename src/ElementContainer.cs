/*
 * Builds palette buttons by cloning one ElementButton prefab. Each button goes under one of three
 * parents (operators, numbers or operands) and takes that group's color. The caller supplies the
 * label and the action that runs on press. Pointer enter and exit on the container itself are
 * passed on as two events.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ElementContainer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Transform _transform;
    public Transform _containerOperator;
    public Transform _containerNumber;
    public Transform _containerOperand;

    public Color32 _colorOperator;
    public Color32 _colorNumber;
    public Color32 _colorOperand;

    /// <summary>
    /// Prefab cloned for every added element; InitElement sets its image color and text, so both
    /// references must be assigned on the prefab.
    /// </summary>
    public ElementButton _pElementButton;


    /// <summary>
    /// Raised with no arguments, so listeners learn only that the pointer entered or left this
    /// object's area.
    /// </summary>
    public event System.Action _OnContainerEnter;
    public event System.Action _OnContainerExit;

    public void AddOperator(string text, System.Action action)
    {
        // Every call clones a new button; nothing here removes earlier ones.
        ElementButton element = Instantiate(_pElementButton, _containerOperator);
        element.InitElement(_colorOperator, text, action);
    }

    public void AddNumber(string text, System.Action action)
    {
        ElementButton element = Instantiate(_pElementButton, _containerNumber);
        element.InitElement(_colorNumber, text, action);
    }

    public void AddOperand(string text, System.Action action)
    {
        ElementButton element = Instantiate(_pElementButton, _containerOperand);
        element.InitElement(_colorOperand, text, action);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _OnContainerExit?.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _OnContainerEnter?.Invoke();
    }
}
