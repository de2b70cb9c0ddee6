// Stand-in for the engine's navigation module (UnityEngine.AI): there is no baked navigation
// mesh, so every path is the straight one, corners = [source, target]; NavMeshAgent walks that
// line on the frame loop at its speed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public sealed class NavMeshPath
    {
        private Vector3[] _corners = new Vector3[0];

        public Vector3[] corners => _corners.ToArray();
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        public int GetCornersNonAlloc(Vector3[] results)
        {
            var n = Math.Min(results.Length, _corners.Length);
            Array.Copy(_corners, results, n);
            return n;
        }

        public void ClearCorners()
        {
            _corners = new Vector3[0];
            status = NavMeshPathStatus.PathInvalid;
        }

        internal void Set(Vector3[] points, NavMeshPathStatus pathStatus)
        {
            _corners = points;
            status = pathStatus;
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
        public Vector3 normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The straight path between the two points (no obstacles are known here).</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (areaMask == 0)
            {
                path.ClearCorners();
                return false;
            }
            path.Set(new[] { sourcePosition, targetPosition }, NavMeshPathStatus.PathComplete);
            return true;
        }

        /// <summary>Every point is on the (unbounded) navigation surface.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = areaMask, hit = areaMask != 0 };
            return areaMask != 0;
        }

        public static int GetAreaFromName(string areaName) =>
            areaName == "Walkable" ? 0 : areaName == "Not Walkable" ? 1 : areaName == "Jump" ? 2 : -1;
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public float height = 2f;
        public float baseOffset;
        public bool autoBraking = true;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public int areaMask = NavMesh.AllAreas;
        [NonSerialized] private NavMeshPath _path = new NavMeshPath();
        [NonSerialized] private bool _hasPath;
        [NonSerialized] private bool _stopped;
        [NonSerialized] private int _lastFrame = -1;
        [NonSerialized] private Vector3 _destination;

        public bool isOnNavMesh => gameObject != null && gameObject.activeInHierarchy;
        public bool isStopped { get { Advance(); return _stopped; } set { Advance(); _stopped = value; } }
        public bool hasPath { get { Advance(); return _hasPath; } }
        public bool pathPending => false;
        public NavMeshPathStatus pathStatus => _path.status;
        public Vector3 destination { get => _destination; set => SetDestination(value); }
        public NavMeshPath path { get => _path; set { _path = value ?? new NavMeshPath(); _hasPath = _path.corners.Length > 0; } }
        public float remainingDistance { get { Advance(); return _hasPath ? Vector3.Distance(transform.position, _destination) : 0f; } }
        public Vector3 velocity => _hasPath && !_stopped ? (_destination - transform.position).normalized * speed : Vector3.zero;

        public bool SetDestination(Vector3 target)
        {
            Advance();
            _destination = target;
            _hasPath = NavMesh.CalculatePath(transform.position, target, areaMask, _path);
            _lastFrame = Time.frameCount;
            return _hasPath;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath navPath) =>
            NavMesh.CalculatePath(transform.position, targetPosition, areaMask, navPath);

        public void ResetPath()
        {
            _hasPath = false;
            _path.ClearCorners();
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        public void Move(Vector3 offset) => transform.position += offset;

        // Walks toward the destination for the frames that passed since the last look.
        private void Advance()
        {
            if (!_hasPath || transform == null) { _lastFrame = Time.frameCount; return; }
            var frames = _lastFrame < 0 ? 0 : Time.frameCount - _lastFrame;
            _lastFrame = Time.frameCount;
            if (_stopped || frames <= 0 || !updatePosition) return;
            var step = speed * Time.deltaTime * frames;
            var to = _destination - transform.position;
            if (to.magnitude <= stoppingDistance) return;
            transform.position = Vector3.MoveTowards(transform.position, _destination, Mathf.Min(step, to.magnitude - stoppingDistance));
            if (updateRotation && to.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0f, to.z).sqrMagnitude > 1e-8f ? new Vector3(to.x, 0f, to.z) : to);
        }
    }
}
