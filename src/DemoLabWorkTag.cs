/*
 * OnEnable is empty, so enabling the component runs nothing here.
 */
using UnityEngine;

public class DemoLabWorkTag : MonoBehaviour
{
    private void OnEnable()
    {
    }
}
