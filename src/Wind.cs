/*
 * Draws a flat arrow outline pointing along the object's local +Z axis, only while the object is
 * selected. It then draws the same outline turned 90 degrees about that axis, giving two crossed
 * arrows visible from any side.
 */
using UnityEngine;

public class Wind : MonoBehaviour
{
        [MinValue(0)]
    	public float m_Speed = 1.0f;

    	void OnDrawGizmosSelected()
    	{
        Vector3[] pArray = new Vector3[]{ new Vector3(0, 0, 1.5f), new Vector3(1, 0, 0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(0.5f, 0, -1f), new Vector3(-0.5f, 0, -1f), new Vector3(-0.5f, 0, 0.5f), new Vector3(-1f, 0, 0.5f), new Vector3(0, 0, 1.5f) };
        // Draw the path in the scene view
        Gizmos.matrix = transform.localToWorldMatrix;

        int i = 0;
        int l = pArray.Length;

        while (i < l)
        {
            Gizmos.DrawLine(pArray[i], pArray[(i + 1) % l]);
            i++;
        }

        // Multiplying on the right applies the turn in local space, so the copy spins about the
        // arrow's own Z axis.
        Gizmos.matrix = Gizmos.matrix * Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, 90), Vector3.one);

        for (int i2 = 0; i2 < l; i2++)
        {
            Gizmos.DrawLine(pArray[i2], pArray[(i2 + 1) % l]);
        }
    }
}
