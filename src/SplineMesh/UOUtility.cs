/*
 * Small GameObject helpers shared by the spline mesh code.
 */
using System;
using System.Linq;
using UnityEngine;

namespace SplineMesh
{
    public static class UOUtility
    {
        /// <summary>
        /// The new object is parented and then reset to identity local position, rotation and
        /// scale, so it sits exactly on its parent.
        /// </summary>
        public static GameObject Create(string name, GameObject parent, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.parent = parent.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;
            return go;
        }

        public static GameObject Instantiate(GameObject prefab, Transform parent)
        {
            var go = UnityEngine.Object.Instantiate(prefab, parent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            return go;
        }

        /// <summary>
        /// In edit mode Unity does not allow Object.Destroy, so DestroyImmediate is used there; in
        /// play mode destruction is deferred until the end of the frame.
        /// </summary>
        public static void Destroy(GameObject go)
        {
            if (Application.isPlaying)
                UnityEngine.Object.Destroy(go);
            else
                UnityEngine.Object.DestroyImmediate(go);
        }

        public static void Destroy(Component comp)
        {
            if (Application.isPlaying)
                UnityEngine.Object.Destroy(comp);
            else
                UnityEngine.Object.DestroyImmediate(comp);
        }

        public static void DestroyChildren(GameObject go)
        {
            // The children are copied to a list first, because DestroyImmediate detaches each
            // child at once, which would change the transform's child list while it is being
            // enumerated.
            foreach (var child in go.transform.Cast<Transform>().ToList())
            {
                Destroy(child.gameObject);
            }
        }
    }
}
