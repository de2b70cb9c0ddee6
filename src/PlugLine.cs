/*
 * Draws a two-point line from the start transform given to CreatePlugLine to the position of
 * ItemController's GoHitPoint object, updating it every frame. Disable clears the start, zeroes
 * both points and hides the line.
 */
using Default;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class PlugLine : MonoBehaviour
{
    public LineRenderer _line;

    private Transform _transStart;

    private void Start()
    {
        _line.positionCount = 2;
        _line.enabled = false;
    }

    private void Update()
    {
        // While either end is missing, the points are not updated and the line keeps its last
        // positions.
        if (_transStart != null && ItemController.Instance.GoHitPoint != null)
        {
            _line.SetPosition(0, _transStart.position);
            _line.SetPosition(1, ItemController.Instance.GoHitPoint.transform.position);
        }
    }

    public void CreatePlugLine(Transform start)
    {
        _line.enabled = true;

        _transStart = start;
    }

    public Transform GetStartPoint()
    {
        return _transStart;
    }

    public void Disable()
    {
        _transStart = null;
        _line.SetPosition(0, Vector3.zero);
        _line.SetPosition(1, Vector3.zero);
        _line.enabled = false;
    }
}
