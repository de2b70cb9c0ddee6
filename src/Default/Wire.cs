/*
 * Routes a wire between two transforms. Once CreateWire has set both ends, each frame outside
 * simulation it recomputes a NavMesh path whenever either end has moved. The path is resampled
 * every 0.004 units and thinned to points more than 0.01 apart, then passed to SplineForWire,
 * which draws it. If either end is destroyed it raises OnDeleteWire with its Id. PlugA and PlugB
 * record the plugs the wire joins, which ElectricCircuitCore compares when checking for an
 * existing connection.
 */
using System;
using System.Collections.Generic;
using SharpCircuit;
using UnityEngine;
using UnityEngine.AI;

namespace Default
{
    public class Wire : MonoBehaviour
    {
        /// <summary>
        /// Doubles as the "wire created" flag; Update does nothing while it is null.
        /// </summary>
        private NavMeshPath _path;
        
        private Transform _start;
        
        private Transform _end;

        /// <summary>
        /// Both cached positions start at the origin, and recomputation is skipped while both ends
        /// sit where they were last frame.
        /// </summary>
        private Vector3 cachedStartPos;
        private Vector3 cachedEndPos;
        
        private float stepBetweenPoints = 0.004f;
        private float distanceBetweenPoints = 0.01f;
        
        public int Id { get; set; }

        public SplineForWire Spline { get; private set; }

        public Plug PlugA { get; private set; }

        public Plug PlugB { get; private set; }
        
        public event Action<int> OnDeleteWire;

        private void Awake() => Spline = GetComponent<SplineForWire>();

        private void Update()
        {
            if (SimulationManager.IsEnableSimulation)
                return;

            if (_path != null)
            {
                // Unity objects compare equal to null once destroyed, so this also catches ends
                // whose objects were removed.
                if (_start == null | _end == null)
                {
                    OnDeleteWire?.Invoke(Id);
                    return;
                }
                
                if (cachedStartPos == _start.position && cachedEndPos == _end.position)
                {
                    return;
                }

                cachedStartPos = _start.position;
                cachedEndPos = _end.position;
                
                // Each end must have a child at index 0 with its own child at index 0; the path
                // runs between those grandchildren.
                NavMesh.CalculatePath(_start.GetChild(0).GetChild(0).position, _end.GetChild(0).GetChild(0).position, NavMesh.AllAreas, _path);

                List<Vector3> middlePoints = new List<Vector3>();

                // Order is end, its child, NavMesh corners, the other end's child, the other end,
                // so the wire leaves and enters through each end's child.
                middlePoints.Add(cachedStartPos);
                middlePoints.Add(_start.GetChild(0).position);
                middlePoints.AddRange(_path.corners);
                middlePoints.Add(_end.GetChild(0).position);
                middlePoints.Add(cachedEndPos);

                List<Vector3> fillingPointsForNavmesh = new List<Vector3>();
                //Fill points
                for (int i = 0; i < middlePoints.Count - 1; i++)
                {
                    //length of current section of the _path
                    int pointsCount = (int)(Vector3.Distance(middlePoints[i], middlePoints[i + 1]) / stepBetweenPoints);

                    float step = 1f / pointsCount;
                    float timeStep = 0;

                    while (timeStep < 1)
                    {
                        timeStep = timeStep + step;

                        Vector3 pointInSegment = Vector3.Lerp(middlePoints[i], middlePoints[i + 1], timeStep);

                        fillingPointsForNavmesh.Add(pointInSegment);
                    }
                }
                
                List<Vector3> controlPoints = new List<Vector3>();

                // Thinning starts from the first sample, which is itself never added in this loop.
                Vector3 lastAddedPoint = fillingPointsForNavmesh[0];
                
                for (int i = 0; i < fillingPointsForNavmesh.Count - 1; i++)
                {
                    // Example: samples at 0.004 spacing keep roughly every third one, since only
                    // points more than 0.01 from the last kept point are added.
                    if (Vector3.Distance(lastAddedPoint, fillingPointsForNavmesh[i + 1]) > distanceBetweenPoints)
                    {
                        if (fillingPointsForNavmesh[i + 1].y < 1f)
                        {
                            fillingPointsForNavmesh[i + 1] = new Vector3(fillingPointsForNavmesh[i + 1].x,
                                    1.0015f, fillingPointsForNavmesh[i + 1].z); //волшебное число! из-за высоты линии кол-во точек уменьшалось.
                        }

                        controlPoints.Add(fillingPointsForNavmesh[i + 1]);
                        lastAddedPoint = fillingPointsForNavmesh[i + 1];
                    }
                }

                // The first and last kept points are replaced by the first and final samples so
                // the spline reaches both ends; if no sample lies more than 0.01 from the first,
                // controlPoints is empty and this throws.
                controlPoints[0] = fillingPointsForNavmesh[0];
                controlPoints[controlPoints.Count -1] = fillingPointsForNavmesh[fillingPointsForNavmesh.Count - 1];
                Spline._controlPoints = controlPoints.ToArray();
                Spline.Tick();
            }
        }

        /// <summary>
        /// Must be called before Update builds anything, since it creates the path object that
        /// gates Update.
        /// </summary>
        public void CreateWire(Transform start, Transform end)
        {
            _start = start;
            _end = end;
            _path = new NavMeshPath();
        }
        
        public void SetPlugs(Plug a, Plug b)
        {
            PlugA = a;
            PlugB = b;
        }
    }
}
