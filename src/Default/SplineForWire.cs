/*
 * Draws a wire as a smooth curve through the control points that Wire supplies, using cubic
 * Hermite segments with Catmull-Rom style tangents rendered by a LineRenderer. Alongside the line
 * it keeps a pool of small trigger objects placed at each sample. Their select, enter and exit
 * callbacks are re-raised with this wire's Id. Tick does nothing while the simulation is on or
 * when fewer than two control points exist.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Default
{
    public class SplineForWire : MonoBehaviour
    {
        public LineRenderer _line;
        /// <summary>
        /// Samples per segment; the line gets _numberOfPoints × (control points − 1) positions, for
        /// example 10 × 3 = 30 for four control points.
        /// </summary>
        public int _numberOfPoints;

        public float _width = 0.002f;
        public System.Collections.Generic.List<GameObject> _points;

        /// <summary>
        /// Assigned by Wire just before it calls Tick.
        /// </summary>
        public Vector3[] _controlPoints;

        public int Id { get; set; }
        public bool IsSelect { get; set; }

        public event Action<int> OnSelectWire;
        public event Action<int> OnEnterWire;
        public event Action<int> OnExitWire;

        /// <summary>
        /// The pool list is created here, so Tick depends on Start having run first.
        /// </summary>
        private void Start()
        {
            _line.SetWidth(_width, _width);
            _points = new System.Collections.Generic.List<GameObject>();
        }

        public void Tick()
        {
            if (SimulationManager.IsEnableSimulation)
                return;
            
            if (_line == null || _controlPoints == null || _controlPoints.Length < 2)
                return;

            int count = _numberOfPoints * (_controlPoints.Length - 1);
            _line.positionCount = count;
            GeneratePoints(count);

            for (var i = 0; i < _controlPoints.Length - 1; i++)
            {
                var startPoint = _controlPoints[i];
                var endPoint = _controlPoints[i + 1];

                // Inner points use half the difference of their neighbours as tangent; the first
                // and last segments use their own chord. Example: points (0,0,0), (1,0,0), (3,0,0)
                // give the middle tangent (1.5,0,0).
                var cr1 = i > 0 ? 0.5f * (_controlPoints[i + 1] - _controlPoints[i - 1]) : _controlPoints[i + 1]  - _controlPoints[i];
                var cr2 = i < _controlPoints.Length - 2 ? 0.5f * (_controlPoints[i + 2] - _controlPoints[i]) :  _controlPoints[i + 1] - _controlPoints[i];

                Vector3 currentPoint;
                
                float t;

                float step = 1.0f / _numberOfPoints;
                // Other segments stop short of t = 1 because the next segment begins at that
                // point; the last uses 1/(n−1) so its final sample lands exactly on the end. With
                // n = 10 the step is about 0.111 and j = 9 gives t = 1.
                if (i == _controlPoints.Length - 2)
                {
                    step = 1.0f / (_numberOfPoints - 1);//for the last point of spline
                }

                for (var j = 0; j < _numberOfPoints; j++)
                {
                    
                    t = j * step;

                    // Hermite basis: at t = 0 only startPoint remains, and at t = 1 only endPoint
                    // remains.
                    currentPoint = ((2.0f * t * t * t - 3.0f * t * t + 1.0f) * startPoint) + ((t * t * t - 2.0f * t * t + t) * cr1) + ((-2.0f * t * t * t + 3.0f * t * t) * endPoint) + ((t * t * t - t * t) * cr2);
                    var k = j +i * _numberOfPoints;
                    if (currentPoint.y < 1f)
                    {
                        currentPoint = new Vector3(currentPoint.x, 1.0015f, currentPoint.z); //волшебное число! из-за высоты линии кол-во точек уменьшалось.
                    }
                    
                    _line.SetPosition(k, currentPoint);
                    _points[k].transform.position = currentPoint;
                    // Each sample faces the next pool object; when GeneratePoints grows the pool
                    // it adds one more than the shortfall, so index k + 1 exists after growth.
                    _points[k].transform.LookAt(_points[k + 1].transform);
                }
            }
        }

        /// <summary>
        /// Growing re-activates existing objects and creates the missing ones plus one, each with a
        /// trigger sphere and a WireTrigger. Shrinking only toggles activity, so surplus objects
        /// are kept and reused.
        /// </summary>
        private void GeneratePoints(int count)
        {
            if (_points.Count < count)
            {
                var diff = count - _points.Count;

                // Points deactivated while the wire was shorter are all below count again.
                foreach (var point in _points)
                    point.SetActive(true);

                for (int i = 0; i < diff + 1; i++)
                {
                    var go = new GameObject("point");
                    var collider = go.AddComponent<SphereCollider>();
                    collider.center = new Vector3(0,0,0.0025f);
                    collider.radius = 0.01f;
                    collider.isTrigger = true;
                    var wireTrigger = go.AddComponent<WireTrigger>();
                    // Each lambda reads Id when it fires, so an Id set later is still used; Invoke
                    // without a null check throws if the event has no subscriber.
                    wireTrigger.OnSelectWire += () => OnSelectWire.Invoke(Id);
                    wireTrigger.OnEnterWire += () => OnEnterWire.Invoke(Id);
                    wireTrigger.OnExitWire += () => OnExitWire.Invoke(Id);
                    go.transform.parent = this.transform;
                    _points.Add(go);
                }
            }
            else
            {
                for (int i = 0; i < _points.Count; i++)
                {
                    if (i < count)
                    {
                        if (!_points[i].activeSelf)
                        {
                            _points[i].SetActive(true);
                        }
                    }
                    else
                    {
                        if (_points[i].activeSelf)
                        {
                            _points[i].SetActive(false);
                        }
                    }
                }
            }
        }
        
        public void SetMaterial(Material material)
        {
            _line.material = material;
        }
    }
}
