/*
 * While _isWater is set, each frame measures the drop from this object to a collider named
 * collider_1. It shows that distance with a localized unit in a label placed halfway along the
 * ray, then rebakes the blend-shaped mesh into the mesh collider.
 */
using Localization;
using System;
using UnityEngine;
using UnityEngine.UI;

public class TestRay : MonoBehaviour
{
    public RaycastHit hit;
    public GameObject _blendShape;
    public GameObject _meshCol;
    public GameObject _canvas;

    [SerializeField] private Default.ThermoTubeTest _tubeTest;
    
    /// <summary>
    /// When false, Update does nothing at all.
    /// </summary>
    public bool _isWater;

    [SerializeField] private Text _text;
    [SerializeField] private LayerMask layerMask;
    [SerializeField] private GameObject line;

    [HideInInspector] public SkinnedMeshRenderer _skinnedMeshRenderer;
    private string _unit ;
    private Mesh colmesh;


    // Start is called before the first frame update
    void Start()
    {
        _unit = LocalizationSettings.GetLocalizedString(5005);
        _skinnedMeshRenderer = _blendShape.GetComponent<SkinnedMeshRenderer>();
        _text.text = "0.1 " + _unit;
    }

    // Update is called once per frame
    void Update()
    {
        if (_isWater)
        {
            // isLeftTube comes from the nearest ThermoTubeTest up the hierarchy, and
            // isRepositioned from the serialized _tubeTest. This block only ever switches the
            // label and line on.
            if (transform.GetComponentInParent<Default.ThermoTubeTest>().isLeftTube)
            {
                if (!_text.gameObject.activeSelf && !line.gameObject.activeSelf && !_tubeTest.isRepositioned)
                {
                    _text.gameObject.SetActive(true);
                    line.SetActive(true);
                }
            }

            // The ray goes straight down for at most 10 units and hits only layers in layerMask.
            if (Physics.Raycast(transform.position, Vector3.down, out hit, 10 , layerMask))
            {
                if (hit.collider.name == "collider_1")
                {
                    // The distance is rounded to four decimals, so 0.123456 shows as 0.1235
                    // followed by the unit.
                    _text.text = Math.Round(hit.distance, 4) + _unit;

                    Vector3 thisPosition = _text.transform.position;
                    // The ray origin is at hit.point.y plus the distance, so this places the label
                    // at the midpoint: with the origin at y 1.0 and the hit at 0.6, the label sits
                    // at 0.8.
                    _text.transform.position = new Vector3(thisPosition.x, hit.point.y + hit.distance / 2, thisPosition.z);
                }

            }
            Debug.DrawRay(transform.position, Vector3.down, Color.green, 1);

            // The weight of blend shape 0 is read from the renderer cached in Start and written to
            // the renderer fetched here from the same object.
            SkinnedMeshRenderer smr = _blendShape.GetComponent<SkinnedMeshRenderer>();
            float shapeWeight = _skinnedMeshRenderer.GetBlendShapeWeight(0);
            smr.SetBlendShapeWeight(0, shapeWeight);

            // Bakes the deformed mesh every frame so the collider follows the current blend shape;
            // a new Mesh is allocated each frame and the one baked before it destroyed.
            Destroy(colmesh);
            colmesh = new Mesh();
            smr.BakeMesh(colmesh);

            _meshCol.GetComponent<MeshCollider>().sharedMesh = colmesh;
        }
    }
}
