/*
 * A component that holds serialized scene references and exposes them through read-only
 * properties: canvases, a main camera and a UI camera, four view transforms for table, board, top
 * and side, and a fake set of the same four views. Two GameObject arrays, one of objects to hide
 * and one of helpers, also have public setters.
 */
using UnityEngine;

/// <summary>
/// Contains all links created for a valid zCore integration.
/// </summary>
public class ZCoreDataComponent : MonoBehaviour
{
    // PRIMARY CORE (ZCORES)

    [SerializeField] Canvas[] _canvas;

    [SerializeField] Camera _mainCamera;

    [SerializeField] Camera _uiCamera;

    [SerializeField] Transform _tableView;

    [SerializeField] Transform _boardView;

    [SerializeField] Transform _topView;

    [SerializeField] Transform _sideView;

    public Canvas[] canvas => _canvas;

    public Camera mainCamera => _mainCamera;

    public Camera uiCamera => _uiCamera;

    public Transform tableView => _tableView;

    public Transform boardView => _boardView;

    public Transform topView => _topView;

    public Transform sideView => _sideView;

    // TEMP GO'S TO DEACTIVATE

    [SerializeField] GameObject[] goToHide;
    [SerializeField] GameObject[] helpers;

    public GameObject[] GoToHide { get => goToHide; set => goToHide = value; }
    public GameObject[] Helpers { get => helpers; set => helpers = value; }

    // FAKE CORE (CANVASES)

    [SerializeField] Transform _tableViewFake;

    [SerializeField] Transform _boardViewFake;

    [SerializeField] Transform _topViewFake;

    [SerializeField] Transform _sideViewFake;

    /// <summary>
    /// The F-suffixed properties return the fake-core transforms, not the primary view transforms.
    /// </summary>
    public Transform tableViewF => _tableViewFake;

    public Transform boardViewF => _boardViewFake;

    public Transform topViewF => _topViewFake;

    public Transform sideViewF => _sideViewFake;
}
