// The prefab registry: what the lab loads from Resources, as the engine's asset files would give it.
// Items/mdl_inv_NNN for each inventory id of the data: the item's class on a Rigidbody tagged
// "Pickable", with the children ItemBase.Awake looks up ("Meshes" with a renderer, "Colliders"
// with a box and its "Unlayering" trigger and CheckCollision, "Pivots" 0 (the foot) and 1 (where it
// joins a parent), "Connectors" 0 (where a child joins it), "Childs", and "AnchorUI" where the item
// has a sim-mode panel). The named children and renderers of one item's class come from its hook
// in Specific, which each area adds in its own file.
using System;
using System.Collections.Generic;
using Default;
using Items.Electricity;
using Items.Molecular;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>The item class of each inventory id (the Inventory array of Physics_MainBase.json).</summary>
        public static readonly Dictionary<int, Type> ItemClasses = new Dictionary<int, Type>
        {
            { 1, typeof(MechanicStandClip) }, { 2, typeof(MechanicSpring) }, { 3, typeof(MechanicWeight) },
            { 4, typeof(OpticLazer) }, { 5, typeof(MechanicSupport) }, { 6, typeof(MechanicDoubleStandClip) },
            { 7, typeof(MechanicSupportDoubleStandClip) }, { 8, typeof(MechanicFloat) }, { 9, typeof(OpticLight) },
            { 10, typeof(PickableItem) }, { 11, typeof(OpticLens) }, { 12, typeof(PickableItem) },
            { 13, typeof(OpticPrism) }, { 14, typeof(OpticScreen) }, { 15, typeof(OpticPicture) },
            { 16, typeof(PickableItem) }, { 18, typeof(Dynamometer) }, { 19, typeof(MeasuringCylinder) },
            { 20, typeof(Thermometer) }, { 21, typeof(Calorimeter) }, { 22, typeof(Ice) },
            { 23, typeof(SolidCylindricalBody) }, { 24, typeof(TestTube) }, { 25, typeof(ContainerItem) },
            { 30, typeof(LeverRing) }, { 31, typeof(Lever) }, { 32, typeof(BindingLever) },
            { 37, typeof(MeasuringGlass) }, { 39, typeof(ThermoTube) }, { 40, typeof(ThermoTubeTest) },
            { 41, typeof(ThermoSyringe) }, { 42, typeof(ThermoPsychrometer) }, { 43, typeof(Aquarium) },
            { 50, typeof(Coil) }, { 51, typeof(CoilCore) }, { 52, typeof(Magnet) },
            { 53, typeof(DirectTrench) }, { 54, typeof(Compass) }, { 55, typeof(CurvedTrench) },
            { 56, typeof(MilliAmmeter) }, { 57, typeof(MagnetFieldDevice) }, { 60, typeof(VoltageSource) },
            { 61, typeof(Ammeter) }, { 62, typeof(Voltmeter) }, { 63, typeof(Bulb) },
            { 64, typeof(Items.Electricity.Resistor) }, { 65, typeof(Rheostat) }, { 66, typeof(MechanicWeight) },
            { 67, typeof(CircuitBreaker) }, { 92, typeof(DirectBoard) }, { 93, typeof(KinematicSphere) },
            { 94, typeof(KinematicSphereSupport) }, { 102, typeof(OpticTableMain) }, { 103, typeof(BallisticGun) },
            { 104, typeof(BindingBallisticGun) }, { 105, typeof(BallisticGunConnectArea) }, { 106, typeof(Weigher) },
        };

        /// <summary>Per-item hook: adds the children, renderers and settings one item's class needs.</summary>
        public static readonly Dictionary<int, Action<GameObject>> Specific = new Dictionary<int, Action<GameObject>>
        {
            { 50, Coil }, { 51, Inserted }, { 52, Inserted },
            { 1, Mech.StandClip }, { 2, Mech.Spring }, { 3, Mech.Weight }, { 5, Mech.Stand }, { 6, Mech.DoubleStandClip }, { 7, Mech.DoubleStand }, { 18, Mech.Dynamometer },
            { 30, Mech.Ring }, { 31, Mech.Lever }, { 32, Mech.LeverMount }, { 43, Mech.Aquarium }, { 53, Mech.DirectTrench }, { 55, Mech.CurvedTrench },
            { 66, Mech.Weight }, { 92, Mech.Board }, { 93, Mech.Ball }, { 94, Mech.BallHolder }, { 103, Mech.Gun }, { 104, Mech.LauncherMount },
            { 4, Mech.Laser }, { 9, Mech.Light }, { 10, Mech.Grating }, { 11, Mech.Lens }, { 12, Mech.Bench }, { 13, Mech.Prism }, { 14, Mech.Screen },
            { 15, Mech.Picture }, { 102, Mech.RotatingTable }, { 101, Mech.Turntable },
            { 54, Compass }, { 56, Meter }, { 57, FieldDevice }, { 60, Source }, { 61, Meter }, { 62, Voltmeter }, { 63, Bulb }, { 64, Resistor }, { 65, Rheostat }, { 67, Switch },
            { 19, CylinderHook }, { 20, ThermometerHook }, { 21, CalorimeterHook }, { 22, IceHook }, { 23, MetalHook }, { 24, TestTubeHook },
            { 25, VesselHook }, { 37, GlassHook }, { 39, WaterTubeHook }, { 40, ClosedTubeHook }, { 41, SyringeHook }, { 42, PsychrometerHook }, { 106, ScaleHook },
        };

        private static bool _registered;

        /// <summary>Registers every prefab once; called by the lab's scene builders.</summary>
        public static void Register()
        {
            if (_registered) return;
            _registered = true;
            foreach (var item in ItemClasses)
                Resources.Register("Items/mdl_inv_" + item.Key.ToString("000"), Item(item.Key, item.Value));
            Resources.Register("InventoryActionsSimModePanel", Asset(SimModePanel));
        }

        /// <summary>A prefab: built as a scene object is (nothing wakes), then made an asset.</summary>
        public static GameObject Asset(Func<GameObject> build)
        {
            GameObject go = null;
            Engine.Building(() => go = build());
            SceneManager.MakeAsset(go);
            return go;
        }

        private static GameObject Item(int id, Type type) => Asset(() =>
        {
            var go = new GameObject("mdl_inv_" + id.ToString("000"), typeof(Rigidbody));
            go.tag = "Pickable";
            var body = Child(Child(go, "Meshes"), "Body", typeof(MeshFilter), typeof(MeshRenderer));
            body.GetComponent<MeshRenderer>().materials = new[] { new Material(Shader.Find("Standard")) { name = "mtl_" + id } };
            // The box carries the overlap check too: a trigger of its size, tagged "Unlayering".
            var box = Child(Child(go, "Colliders"), "Box", typeof(BoxCollider), typeof(BoxCollider), typeof(CheckCollision));
            box.tag = "Unlayering";
            box.GetComponents<BoxCollider>()[1].isTrigger = true;
            Box(go, new Vector3(0f, 0.1f, 0f), Vector3.one * 0.2f);
            var pivots = Child(go, "Pivots");
            Child(pivots, "Pivot0");
            Child(pivots, "Pivot1").transform.localPosition = new Vector3(0f, -0.1f, 0f);
            Child(Child(go, "Connectors"), "Connector0").transform.localPosition = new Vector3(0f, 0.2f, 0f);
            var childs = Child(go, "Childs");
            var item = (ItemBase)go.AddComponent(type);
            // Awake sets these again; given here so the field rule makes no child for them.
            item.itemData.Transform = go.transform;
            item.itemData.Rigidbody = go.GetComponent<Rigidbody>();
            item.itemData.ChildsContainer = childs.transform;
            item.itemData.AnchorUI = go.transform;
            // Moved along the table and turned about the vertical.
            item.itemData.DirAxis = ActiveAxis.ZX;
            item.itemData.RotAxis = ActiveAxis.Y;
            if (type.GetMethod(nameof(ItemBase.GetInventoryActions)).DeclaringType != typeof(ItemBase))
                Child(go, "AnchorUI").transform.localPosition = new Vector3(0f, 0.3f, 0f);
            if (Specific.TryGetValue(id, out var specific)) specific(go);
            return go;
        });

        // Items that go into another (the core and the magnet into the coil): joined at their end.
        private static void Inserted(GameObject go) =>
            Mark(go, "Pivots/Pivot1", Vector3.zero);

        // The sim-mode panel an item carries at its AnchorUI: its actions button and camera-view
        // button, both hidden until the item shows them.
        private static GameObject SimModePanel()
        {
            var go = new GameObject("InventoryActionsSimModePanel", typeof(RectTransform));
            var panel = go.AddComponent<InventoryActionsSimModePanel>();
            var root = Child(go, "Root");
            Build.Set(panel, "Root", root);
            panel.ActionsMenu = Child(root, "ActionsMenu").AddComponent<ElmntInventoryActionSimModeMenu>();
            panel.ActionsMenu._button = HiddenButton(panel.ActionsMenu.gameObject);
            panel.CamView = Child(root, "CamView").AddComponent<ElmntInventoryActionSimModeCamView>();
            panel.CamView._button = HiddenButton(panel.CamView.gameObject);
            return go;
        }

        internal static GameObject PlugLine()
        {
            var go = new GameObject("PlugLine", typeof(LineRenderer));
            go.AddComponent<PlugLine>()._line = go.GetComponent<LineRenderer>();
            return go;
        }

        private static Button HiddenButton(GameObject parent)
        {
            var button = Child(parent, "Button", typeof(Image), typeof(Button));
            button.SetActive(false);
            return button.GetComponent<Button>();
        }
    }
}
