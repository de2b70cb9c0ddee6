// Stand-in for the engine's navigation (UnityEngine.AI): no navigation mesh is baked here, so a
// path goes straight from its start to its end.
namespace UnityEngine.AI
{
    public sealed class NavMeshPath
    {
        /// <summary>The points the path turns at, start and end included.</summary>
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The straight path between the points; none when no area is allowed.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = areaMask == 0 ? new Vector3[0] : new[] { sourcePosition, targetPosition };
            return areaMask != 0;
        }
    }
}
