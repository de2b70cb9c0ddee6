/*
 * Shows a distance bar from the vertical axis marker to a point, and a height bar from that axis
 * to the height marker, each labelled with a fixed metre suffix. SetStartPos collapses the
 * distance bar and clears its label.
 */
using UnityEngine;
using UnityEngine.UI;

public class DirectBoardHelper : MonoBehaviour
{
    [SerializeField] private RectTransform _axisY;
    [SerializeField] private Text _txtAxisY;
    [SerializeField] private RectTransform _height;
    [SerializeField] private Text _txtHeight;
    [SerializeField] private Canvas _canvas;

    private void OnDisable()
    {
    }

    public void SetStartPos()
    {
        _axisY.sizeDelta = new Vector2(_axisY.rect.width, 0);
        _txtAxisY.text = "";
    }

    public void SetPos(Vector3 pos)
    {        
        var dist = Vector3.Distance(pos, _axisY.position);
        _axisY.sizeDelta = new Vector2(_axisY.rect.width, dist * 1000 / _canvas.scaleFactor);
        _txtAxisY.text = dist.ToString("0.00") + "м";

        // The height bar is given a fixed rotation before sizing. A height marker below the axis
        // yields a negative height.
        _height.rotation = Quaternion.Euler(0, 180, 180);
        var height = _height.position.y - _axisY.position.y;
        _height.sizeDelta = new Vector2(_height.rect.width, height * 1000 / _canvas.scaleFactor);
        _txtHeight.text = height.ToString("0.00") + "м";
    }
}
