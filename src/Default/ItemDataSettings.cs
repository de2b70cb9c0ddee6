/*
 * Serializable per-item settings: identity, scene references, connection data, a table placement
 * flag, highlighting and UI links, gizmo axes and a camera view. Most public fields are hidden
 * from the inspector with HideInInspector but stay serialized; DirAxis, RotAxis and CameraView
 * remain visible.
 */
using System;
using System.Collections.Generic;
using HighlightingSystem;
using UnityEngine;

namespace Default
{
    [Serializable]
    public class ItemDataSettings
    {
        [HideInInspector] public int Id;
        [HideInInspector] public string Name;

        [HideInInspector] public Transform Transform;
        [HideInInspector] public SkinnedMeshRenderer[] SkinnedMeshRenderers;
        [HideInInspector] public MeshRenderer[] MeshRenderers;
        [HideInInspector] public Material[] Materials;
        [HideInInspector] public Rigidbody Rigidbody;
        [HideInInspector] public Collider[] Colliders;
        [HideInInspector] public Joint Joint;
        [HideInInspector] public Transform[] Pivots;
        [HideInInspector] public Transform[] Connectors;
        [HideInInspector] public Transform ChildsContainer;

        [HideInInspector] public List<int> parentId;
        [HideInInspector] public bool CanStayOnTable;

        [HideInInspector] public Highlighting InventoryHighlighting;

        [HideInInspector] public CreatedInventory CreatedInventory { get; set; }

        [HideInInspector] public InventoryActionsSimModePanel InventoryActionsSimModePanel { get; set; }

        [HideInInspector] public int ExperimentId;
        [HideInInspector] public Transform AnchorUI;
        public ActiveAxis DirAxis;
        public ActiveAxis RotAxis;
        public CameraViewSettings CameraView;
    }

    [Serializable]
    public class Highlighting
    {
        [HideInInspector] public Highlighter HighLighter;
        [HideInInspector] public Color HighLightColor;
        [HideInInspector] public bool IsHighLight;

        /// <summary>
        /// Only switches highlighting on, with HighLightColor, while IsHighLight is true; nothing
        /// here switches it off.
        /// </summary>
        public void HighLightUpdate()
        {
            if (IsHighLight)
            {
                HighLighter.On(HighLightColor);
            }
        }
    }
}
