using UnityEngine;
using UI.Elements;

/// <summary>
/// Used to set up UI for either Z-Space or regular screen.
/// </summary>
public class zCoreSwitcher : MonoBehaviour
{
    /// <summary>
    /// Camera used for raycasting.
    /// </summary>
    [SerializeField] public Camera raycastCamera;


    /// <summary>
    /// Private variables to hold GO of zCore.
    /// </summary>
    GameObject _zCore;
}
