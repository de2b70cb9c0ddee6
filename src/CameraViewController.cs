/*
 * Holds the serialized settings and private state for a camera controller: view position and view
 * mode, angle limits on two axes, per-view scale factors, turn, zoom and pan speeds, zoom bounds,
 * and buttons for switching between view positions. The class declares only fields and two enums,
 * and no methods.
 */
using UnityEngine.UI;
using UnityEngine;

public class CameraViewController : MonoBehaviour
{
    public GameObject[] boardViewHidden;
    public ViewPosition viewPos;

    //Add for the camera panning and distance for reaching the limit
    public ViewMode viewMode;
    public float minAngle;
    float m_MinAngleX;

    public float maxAngle = 90f;
    float m_MaxAngleX = 60f;

    /// <summary>
    /// The Y-axis limits span 114 to 246 degrees, a 132-degree window centred on 180.
    /// </summary>
    float m_MinAngleY = 114f;
    float m_MaxAngleY = 246f;

    Vector3 _tableOriginAngle;
    Vector3 _sideOriginAngle;

    /// <summary>
    /// The current table scale starts equal to the base table scale; both are 3.2.
    /// </summary>
    float _tableViewerScale = 3.2f;
    float _baseTableViewerScale = 3.2f;

    float _boardViewerScale = 9.0f;
    float _topViewerScale = 4.0f;

    public Camera cameraMain;

    public Transform pointOfInterest;
    public Transform pointOfViewport;

    float depth = 50;
    bool isSet = false;

    [SerializeField] float turnSpeed = 40.0f;
    [SerializeField] float zoomSpeed = 1.0f;
    [SerializeField] float panSpeed = 2.0f;

    /// <summary>
    /// The current minimum zoom starts at the base minimum of 1.0, with a smaller item minimum of
    /// 0.1 and a maximum of 5.0.
    /// </summary>
    float m_MinZoom = 1.0f;
    float m_BaseMinZoom = 1.0f;
    float m_ItemMinZoom = 0.1f;
    float m_MaxZoom = 5.0f;

    public const float SENSITIVITY = 0.1f;

    static float sensitivity = 0.099999994f;

    Vector3 _stepPos;
    Vector3 _currentPos;
    static Vector3 _deltaPos;

    bool isSetToPos = false;

    GameObject m_GoCurPoint = null;
    GameObject m_GoOldPoint = null;

    #region Toggle Pos View

    [SerializeField] Button Top;
    [SerializeField] Button Side;
    [SerializeField] Button Table;
    [SerializeField] Button Board;
    [SerializeField] Button Toggler;

    bool isViewPosToggled = false;
    #endregion

    public enum ViewMode
    {
        Free,
        Fixed
    }

    public enum ViewPosition
    {
        Table,
        Board,
        Top,
        Side,
        LastView
    }

    float m_InitDistance = 0;
    float m_InitDistanceSaved;

    static float DeltaTime = 0;
    
}
