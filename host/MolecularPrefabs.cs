// The prefab hooks of the molecular and heat items: the vessels' skinned meshes whose first
// blend shape is the liquid level, the colliders their entity components test for overlaps, the
// extra pivots and connectors their classes use, the thermometers' column materials, the ice
// prefab of the glass, the syringe's drop, the tubes' notification, hose and measuring lines.
// Texts the classes write to (volume, temperature, mass, drops) are the children the field rule
// makes for them.
using System.Linq;
using Default;
using Items.Molecular;
using Sandbox.Scripts.Actors;
using SplineMesh;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Prefabs
    {
        // The item's plain body replaced by skinned meshes, one per name, each with a level blend shape.
        private static SkinnedMeshRenderer[] Skinned(GameObject go, params string[] names)
        {
            var meshes = go.transform.Find("Meshes");
            Object.DestroyImmediate(meshes.Find("Body").gameObject);
            return names.Select(n =>
            {
                var renderer = Child(meshes.gameObject, n, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
                renderer.sharedMesh = new Mesh { name = n, bounds = new Bounds(new Vector3(0f, 0.1f, 0f), Vector3.one * 0.2f) };
                renderer.sharedMesh.AddBlendShapeFrame("Level", 100f, new Vector3[0], null, null);
                renderer.materials = new[] { new Material(Shader.Find("Standard")) { name = "mtl_" + n } };
                return renderer;
            }).ToArray();
        }

        private static BoxCollider Box(GameObject go) => go.transform.Find("Colliders/Box").GetComponent<BoxCollider>();

        private static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
        {
            var box = Box(go);
            foreach (var collider in box.gameObject.GetComponents<BoxCollider>()) (collider.center, collider.size) = (center, size);
            return box;
        }

        // The point at this path of the item (made if it is not there yet) moved to its place.
        private static Transform Mark(GameObject go, string path, Vector3 at)
        {
            var t = go.transform.Find(path);
            if (t == null)
            {
                var slash = path.LastIndexOf('/');
                t = Child(go.transform.Find(path.Substring(0, slash)).gameObject, path.Substring(slash + 1)).transform;
            }
            t.localPosition = at;
            return t;
        }

        private static Transform Point(GameObject parent, string name, Vector3 at)
        {
            var t = Child(parent, name).transform;
            t.localPosition = at;
            return t;
        }

        // A vessel: body and liquid (blend shape 1 is the level); what goes in joins it inside,
        // and its placeable area (connector 2) is inside too.
        private static void VesselHook(GameObject go) => Vessel(go, "Body", "Liquid");

        private static void Vessel(GameObject go, params string[] meshes)
        {
            Skinned(go, meshes);
            Mark(go, "Connectors/Connector0", new Vector3(0f, 0.1f, 0f));
            Mark(go, "Connectors/Connector1", new Vector3(0f, 0.02f, 0f));
            Mark(go, "Connectors/Connector2", new Vector3(0f, 0.05f, 0f));
            go.GetComponent<ContainerItem>().componentContainer = new ComponentContainer { collider = Box(go) };
        }

        // The calorimeter also has its inner cup and the lid that opens for the ice.
        private static void CalorimeterHook(GameObject go)
        {
            Vessel(go, "Body", "Liquid", "Cup", "Lid");
            go.transform.Find("Meshes/Lid").gameObject.AddComponent<Animation>();
        }

        private static void GlassHook(GameObject go)
        {
            VesselHook(go);
            var glass = go.GetComponent<MeasuringGlass>();
            // Open at the top, so a hanging weight goes into it: the liquid and the mass take an untagged
            // body, and the box with the overlap trigger is only the glass's foot.
            var body = Child(go.transform.Find("Colliders").gameObject, "Body", typeof(BoxCollider)).GetComponent<BoxCollider>();
            (body.center, body.size) = (new Vector3(0f, 0.1f, 0f), Vector3.one * 0.2f);
            glass.componentContainer.collider = body;
            glass.componentMass = new ComponentMass { collider = body };
            Box(go, new Vector3(0f, 0.01f, 0f), new Vector3(0.1f, 0.02f, 0.1f));
            glass.icePrefab = Resources.Load<GameObject>("Items/mdl_inv_022");
        }

        private static void CylinderHook(GameObject go)
        {
            VesselHook(go);
            go.GetComponent<MeasuringCylinder>().componentMass = new ComponentMass { collider = Box(go) };
        }

        // The thermometer's column is its body's third material; pivot 2 is where it lies on the table.
        private static void ThermometerHook(GameObject go)
        {
            Materials(go, 3);
            Mark(go, "Pivots/Pivot2", Vector3.zero);
        }

        // An ice cube: small, held by its centre.
        private static void IceHook(GameObject go)
        {
            go.GetComponent<Ice>().collider = Box(go, Vector3.zero, Vector3.one * 0.02f);
        }

        // The metal body hangs into a vessel from its top.
        private static void MetalHook(GameObject go)
        {
            Mark(go, "Pivots/Pivot1", new Vector3(0f, 0.1f, 0f));
            go.GetComponent<SolidCylindricalBody>().componentMass = new ComponentMass { collider = Box(go) };
        }

        // The test tube floats from its top in the cylinder; blend shape 1 is how deep it sinks.
        private static void TestTubeHook(GameObject go)
        {
            Skinned(go, "Body", "Depth");
            Mark(go, "Pivots/Pivot1", new Vector3(0f, 0.1f, 0f));
        }

        // The scale: a flat pan, what stands on it stands on its top (connectors 0 and 1).
        private static void ScaleHook(GameObject go)
        {
            go.GetComponent<Weigher>().componentWeigher = new ComponentWeigher { collider = Box(go, new Vector3(0f, 0.03f, 0f), new Vector3(0.3f, 0.06f, 0.3f)) };
            Mark(go, "Connectors/Connector0", new Vector3(0f, 0.05f, 0f));
            Mark(go, "Connectors/Connector1", new Vector3(0f, 0.05f, 0f));
        }

        private static void PsychrometerHook(GameObject go) => Materials(go, 12);

        // The syringe lets its drops (falling at 0.5 a second) go at pivot 2, its spout.
        private static void SyringeHook(GameObject go)
        {
            Point(go.transform.Find("Pivots").gameObject, "Pivot2", new Vector3(0.15f, 0.1f, 0f));
            go.GetComponent<ThermoSyringe>()._drop = Asset(() =>
            {
                var drop = new GameObject("Drop", typeof(MeshRenderer));
                drop.AddComponent<ThermoDrop>()._speed = 0.5f;
                return drop;
            });
        }

        // A water tube: its water (blend shape 0 is the level), the bung shown at the last step, and
        // the notification whose button takes the user through the steps.
        private static void WaterTubeHook(GameObject go)
        {
            var tube = go.GetComponent<ThermoTube>();
            tube._mWater = Skinned(go, "Body", "Water")[1];
            tube._bung = Child(go, "Bung", typeof(MeshRenderer)).transform;
            tube._bung.gameObject.SetActive(false);
            tube._notification = Child(go, "Notification", typeof(RectTransform), typeof(Canvas), typeof(Image), typeof(Button));
            tube._notification.SetActive(false);
            tube._notificationBackground = tube._notification.GetComponent<Image>();
            tube._notificationText = Child(tube._notification, "Text", typeof(Text)).GetComponent<Text>();
            tube._notification.GetComponent<Button>().onClick.AddPersistentListener(tube, nameof(ThermoTube.OnNotification));
        }

        // The closed-tube pair's tube: body, the hose joint (shown once connected), the water
        // (blend shape 0: the level from helperDown to helperUp) and the cap (shown once closed);
        // the hose prefab; the measuring lines of the air column (line) and of the level difference
        // (line2); the measuring ray above the water reading down to the water's own collider.
        private static void ClosedTubeHook(GameObject go)
        {
            var tube = go.GetComponent<ThermoTubeTest>();
            var meshes = Skinned(go, "Body", "Joint", "Water", "Cap");
            meshes[1].enabled = meshes[3].enabled = false;
            // The water: a thin column whose top rises by its level from helperDown to helperUp.
            var corners = Enumerable.Range(0, 8).Select(i => new Vector3(i % 2 * 0.02f - 0.01f, 0f, i / 2 % 2 * 0.02f - 0.01f)).ToArray();
            meshes[2].sharedMesh = new Mesh { name = "Water", vertices = corners, bounds = new Bounds(new Vector3(0f, 0.1f, 0f), new Vector3(0.02f, 0.2f, 0.02f)) };
            meshes[2].sharedMesh.AddBlendShapeFrame("Level", 100f, corners.Select((_, i) => i < 4 ? Vector3.zero : new Vector3(0f, 0.2f, 0f)).ToArray(), null, null);
            Mark(go, "Pivots/Pivot1", new Vector3(0f, 0.3f, 0f));   // held low, as its height slider starts
            Build.Set(tube, "helperUp", Point(go, "HelperUp", new Vector3(0f, 0.2f, 0f)));
            Build.Set(tube, "helperDown", Point(go, "HelperDown", Vector3.zero));
            Build.Set(tube, "atmAmount", 2f);
            Build.Set(tube, "hose", Asset(() => new GameObject("Hose", typeof(Spline), typeof(MeshRenderer))));
            Build.Set(tube, "line", MeasuringLine(go, "Line"));
            Build.Set(tube, "line2", MeasuringLine(go, "Line2"));

            var water = Child(go, "collider_1", typeof(MeshCollider));
            water.layer = 2;
            var ray = Point(go, "TestRay", new Vector3(0f, 0.25f, 0f)).gameObject.AddComponent<TestRay>();
            ray._blendShape = meshes[2].gameObject;
            ray._meshCol = water;
            ray._isWater = true;
            ray._skinnedMeshRenderer = meshes[2];
            Build.Set(ray, "_tubeTest", tube);
            Build.Set(ray, "layerMask", (LayerMask)(1 << 2));
            Build.Set(ray, "_text", Child(ray.gameObject, "Text", typeof(Text)).GetComponent<Text>());
            Build.Set(ray, "line", Segment(ray.gameObject, "Line").gameObject);
            ray.transform.Find("Text").gameObject.SetActive(false);
            ray.transform.Find("Line").gameObject.SetActive(false);
        }

        // A measuring line (hidden until the simulation shows it): its distance text, end circles,
        // the two short ticks and the line between the ends.
        private static TestLine MeasuringLine(GameObject parent, string name)
        {
            var go = Child(parent, name, typeof(TestLine));
            go.SetActive(false);
            var line = go.GetComponent<TestLine>();
            Build.Set(line, "text", Child(go, "Text", typeof(Text)).GetComponent<Text>());
            Build.Set(line, "circles", new[] { Child(go, "Circle0", typeof(Image)).GetComponent<Image>(), Child(go, "Circle1", typeof(Image)).GetComponent<Image>() });
            Build.Set(line, "horLines", new[] { Segment(go, "Tick0"), Segment(go, "Tick1") });
            Build.Set(line, "vertLine", Segment(go, "Vertical"));
            return line;
        }

        private static LineRenderer Segment(GameObject parent, string name)
        {
            var line = Child(parent, name, typeof(LineRenderer)).GetComponent<LineRenderer>();
            line.positionCount = 2;
            return line;
        }
    }
}
