/*
 * Holds a string id and a list of Unit entries for a UI content area, and caches its own
 * RectTransform when it awakes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContentController : MonoBehaviour
{
    public string _id;
    public RectTransform _rect { get; set; }
    public List<Unit> _units = new List<Unit>();

    private void Awake()
    {
        _rect = GetComponent<RectTransform>();
    }
}
