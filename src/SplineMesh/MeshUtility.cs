/*
 * Helpers for rewriting Unity meshes, either by flipping triangle winding or by copying a source
 * mesh into a target while overriding chosen vertex data.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace SplineMesh
{
    public class MeshUtility
    {
        /// <summary>
        /// Returns the triangles array of a given mesh, with the orientation (clockwise/counter clockwise) reversed.
        /// </summary>
        public static int[] GetReversedTriangles(Mesh mesh)
        {
            // Works on a copy, so the mesh's own triangle array is left unchanged until the caller
            // assigns the result.
            var result = mesh.triangles.ToArray();
            int numOfSets = result.Length / 3;
            // Swapping the first two indices of each triple flips its winding: triangle (4, 7, 9)
            // becomes (7, 4, 9). A trailing group of fewer than three indices is left as is.
            for (int i = 0; i < numOfSets; i++)
            {
                int storeFirst = result[i * 3];
                result[i * 3] = result[i * 3 + 1];
                result[i * 3 + 1] = storeFirst;
            }
            return result;
        }

        /// <summary>
        /// Every stream passed as null is taken from source, and every non-null one replaces it.
        /// Bounds and tangents are recomputed at the end from the final data.
        /// </summary>
        public static void Update(Mesh mesh, Mesh source,
            IEnumerable<int> triangles = null, IEnumerable<Vector3> vertices = null,
            IEnumerable<Vector3> normals = null, IEnumerable<Vector2> uv = null, IEnumerable<Vector2> uv2 = null,
            IEnumerable<Vector2> uv3 = null, IEnumerable<Vector2> uv4 = null, IEnumerable<Vector2> uv5 = null,
            IEnumerable<Vector2> uv6 = null, IEnumerable<Vector2> uv7 = null, IEnumerable<Vector2> uv8 = null)
        {
            mesh.hideFlags = source.hideFlags;
            mesh.indexFormat = source.indexFormat;
            // Clearing triangles first means the old indices never refer past the end of a shorter
            // vertex array while the new streams are being assigned.
            mesh.triangles = new int[0];
            mesh.vertices = vertices == null ? source.vertices : vertices.ToArray();
            mesh.normals = normals == null ? source.normals : normals.ToArray();
            mesh.uv = uv == null ? source.uv : uv.ToArray();
            mesh.uv2 = uv2 == null ? source.uv2 : uv2.ToArray();
            mesh.uv3 = uv3 == null ? source.uv3 : uv3.ToArray();
            mesh.uv4 = uv4 == null ? source.uv4 : uv4.ToArray();
            mesh.uv5 = uv5 == null ? source.uv5 : uv5.ToArray();
            mesh.uv6 = uv6 == null ? source.uv6 : uv6.ToArray();
            mesh.uv7 = uv7 == null ? source.uv7 : uv7.ToArray();
            mesh.uv8 = uv8 == null ? source.uv8 : uv8.ToArray();
            // setting triangles now avoid bound errors
            mesh.triangles = triangles == null ? source.triangles : triangles.ToArray();
            mesh.RecalculateBounds();
            mesh.RecalculateTangents();
        }
    }
}
