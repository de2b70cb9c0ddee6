// The prefab hooks of the mechanics and optics items: the stand, its clips and the things they
// hold (trenches, board, spring, spring balance, pendulum ball, launcher, lever) and the optical
// bench with what slides on it (laser, prism on the rotating table, lens, screen, light, picture).
// Sizes are in metres: a stand's rod rises 0.6 from its foot; a trench and the board are 1 long
// and join their clip at their upper end (pivot 1); bench items stand on the bench's top. Each
// helper is a world-space canvas under its item, hidden until its item shows it, with the
// readings as its text children; the parts an item carries (the launcher's gun and ball, the
// lever with its ring prefab, the rotating table's turntable, the double clip's jaws) are item
// prefabs put inside it, as the engine's nested prefabs are.
using System;
using Assets.Scripts;
using Default;
using Substance.Game;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Prefabs
    {
        private static class Mech
        {
            private static GameObject Ui(GameObject parent, string name, params Type[] components) =>
                Child(parent, name, components.Length == 0 ? new[] { typeof(RectTransform) } : components);

            private static Text Text(GameObject parent, string name) => Ui(parent, name, typeof(Text)).GetComponent<Text>();

            // A hidden world-space canvas under the item carrying the helper component.
            private static T Helper<T>(GameObject go, string name, Vector3 at) where T : Component
            {
                var helper = Child(go, name, typeof(RectTransform), typeof(Canvas), typeof(T));
                helper.transform.localPosition = at;
                helper.SetActive(false);
                return helper.GetComponent<T>();
            }

            // An item prefab (made with the hook of this id) put inside another.
            private static T Nested<T>(GameObject parent, int id, Vector3 at) where T : ItemBase
            {
                var item = UnityEngine.Object.Instantiate(Item(id, typeof(T)), parent.transform).GetComponent<T>();
                item.name = "mdl_inv_" + id.ToString("000");
                item.itemData.Id = id;
                item.transform.localPosition = at;
                return item;
            }

            // The turning control of the launcher and the turntable: Control/Panel/Circle/Rotator,
            // the circle (filled by the angle) turned by the rotator, the typed angle in its field.
            private static BallisticGunRotator Rotator(GameObject parent, float angle)
            {
                var panel = Ui(Ui(parent, "Control"), "Panel");
                var circle = Ui(panel, "Circle", typeof(Image));
                circle.GetComponent<Image>().type = Image.Type.Filled;
                circle.transform.localEulerAngles = new Vector3(0f, 0f, angle);
                circle.GetComponent<Image>().fillAmount = 0.0027f * angle;
                var rotator = Ui(circle, "Rotator", typeof(Image), typeof(BallisticGunRotator)).GetComponent<BallisticGunRotator>();
                Build.Set(rotator, "_circle", circle.GetComponent<Image>());
                Build.Set(rotator, "_inputField", Ui(rotator.gameObject, "Angle", typeof(Image), typeof(InputField)).GetComponent<InputField>());
                return rotator;
            }

            // The stand: a rod 0.6 high; clips join it at its middle and slide up and down it.
            // Its height readout lists the stand and what it holds while the simulation runs.
            public static void Stand(GameObject go)
            {
                Box(go, Vector3.zero, new Vector3(0.08f, 0.6f, 0.08f)).transform.localPosition = new Vector3(0f, 0.3f, 0f);
                Mark(go, "Connectors/Connector0", new Vector3(0f, 0.3f, 0f));
                var helper = Helper<BenchHelper>(go, "_helper", new Vector3(-0.2f, 0.3f, 0f));
                go.GetComponent<MechanicSupport>().helper = helper;
                Build.Set(helper, "_container", Ui(helper.gameObject, "Callouts").GetComponent<RectTransform>());
                Build.Set(helper, "_prefabCallout", Asset(() =>
                {
                    var callout = new GameObject("Callout", typeof(RectTransform), typeof(BenchCallout));
                    var c = callout.GetComponent<BenchCallout>();
                    Build.Set(c, "_txtName", Text(callout, "Name"));
                    Build.Set(c, "_txtHeight", Text(callout, "Height"));
                    Build.Set(c, "_button", Ui(callout, "Button", typeof(Image), typeof(Button)).GetComponent<Button>());
                    Build.Set(c, "_axisY", Ui(callout, "Axis").GetComponent<RectTransform>());
                    return callout;
                }));
            }

            // The stand clip: held on the rod at its own origin, it moves up and down the rod; what
            // it holds joins it 0.1 aside and turns its jaws. Its child container is the height
            // mark on the stand.
            public static void StandClip(GameObject go)
            {
                Box(go, new Vector3(0.05f, 0f, 0f), new Vector3(0.16f, 0.05f, 0.06f));
                Mark(go, "Pivots/Pivot1", Vector3.zero);
                Mark(go, "Connectors/Connector0", new Vector3(0.1f, 0f, 0f));
                go.transform.Find("Childs").gameObject.AddComponent<Line>();
                go.GetComponent<ItemBase>().itemData.DirAxis = ActiveAxis.Y;
            }

            // The double stand: a rod like the stand's, without the readout.
            public static void DoubleStand(GameObject go)
            {
                Box(go, new Vector3(0f, 0.3f, 0f), new Vector3(0.08f, 0.6f, 0.08f));
                Mark(go, "Connectors/Connector0", new Vector3(0f, 0.3f, 0f));
            }

            // The double clip: two jaws aside, items the launcher's gun joins; a jaw's blend shape
            // closes it on the tube it holds.
            public static void DoubleStandClip(GameObject go)
            {
                var clip = go.GetComponent<MechanicDoubleStandClip>();
                Box(go, Vector3.zero, new Vector3(0.1f, 0.05f, 0.06f));
                Mark(go, "Pivots/Pivot1", Vector3.zero);
                foreach (var (field, z) in new[] { ("_part1", 0.05f), ("_part2", -0.05f) })
                {
                    var part = Nested<PickableItem>(go.transform.Find("Childs").gameObject, 0, new Vector3(0.1f, 0f, z));
                    part.name = "mdl_inv_104";
                    Box(part.gameObject, Vector3.zero, Vector3.one * 0.04f);
                    Skinned(part.gameObject, "Jaw");
                    Build.Set(clip, field, part);
                }
            }

            // A trench or the board: 1 long, joined at its upper end (pivot 1, x = 0.5).
            private static void Slope(GameObject go, float height, float width)
            {
                Box(go, new Vector3(0f, height / 2f, 0f), new Vector3(1f, height, width));
                Mark(go, "Pivots/Pivot1", new Vector3(0.5f, 0f, 0f));
            }

            // The straight trench: the ball is laid near its upper end; the distance readout runs
            // from the ball's start (axis 1) along the bar (axis 2) to the ball.
            public static void DirectTrench(GameObject go)
            {
                Slope(go, 0.04f, 0.06f);
                Mark(go, "Connectors/Connector0", new Vector3(0.42f, 0.04f, 0f));
                var helper = Helper<DirectTrenchHelper>(go, "_helper", Vector3.zero);
                var axis1 = Ui(helper.gameObject, "_axis1");
                Build.Set(helper, "_axis1", axis1.GetComponent<RectTransform>());
                Build.Set(helper, "_axis2", Ui(axis1, "_axis2").GetComponent<RectTransform>());
                Build.Set(helper, "_canvas", helper.GetComponent<Canvas>());
            }

            // The curved trench: it bends from its upper end down to its lip at the lower end,
            // where the readout of the ball's flight (across and down) starts.
            public static void CurvedTrench(GameObject go)
            {
                Box(go, new Vector3(0f, 0.13f, 0f), new Vector3(0.6f, 0.26f, 0.06f));
                Mark(go, "Pivots/Pivot1", new Vector3(0.3f, 0.26f, 0f));
                Mark(go, "Connectors/Connector0", new Vector3(0.26f, 0.26f, 0f));
                Helper<CurvedTrenchHelper>(go, "_helper", new Vector3(-0.3f, 0.05f, 0f));
            }

            // The board: the block's path from the lower end (axis Y) and the rise of the upper
            // end (height) are read out.
            public static void Board(GameObject go)
            {
                Slope(go, 0.02f, 0.15f);
                Mark(go, "Connectors/Connector0", new Vector3(0f, 0.02f, 0f));
                var helper = Helper<DirectBoardHelper>(go, "_helper", Vector3.zero);
                Build.Set(helper, "_canvas", helper.GetComponent<Canvas>());
                Build.Set(helper, "_axisY", Ui(helper.gameObject, "_axisY").GetComponent<RectTransform>());
                Build.Set(helper, "_height", Ui(helper.gameObject, "_height").GetComponent<RectTransform>());
                helper.transform.Find("_axisY").localPosition = new Vector3(-0.5f, 0.02f, 0f);
                helper.transform.Find("_height").localPosition = new Vector3(0.5f, 0.02f, 0f);
            }

            // The ball: 4 cm across, laid on its side in a trench by its centre.
            public static void Ball(GameObject go)
            {
                Box(go, Vector3.zero, Vector3.one * 0.04f);
                Mark(go, "Pivots/Pivot0", new Vector3(0f, -0.02f, 0f));
                Mark(go, "Pivots/Pivot1", Vector3.zero);
            }

            // The pendulum ball on its holder: the string from the hinge (pivot 1, 0.3 above the
            // ball) to the ball's top (pivot 2); pivot 3 is the ball's centre. Two colliders: the
            // holder and the ball. The readout (shown, its text empty) has its text at
            // Root/_axisY/_txtAxisY.
            public static void BallHolder(GameObject go)
            {
                Box(go, Vector3.zero, Vector3.one * 0.04f);
                var ball = Child(go.transform.Find("Colliders").gameObject, "Ball", typeof(SphereCollider));
                ball.GetComponent<SphereCollider>().radius = 0.02f;
                Mark(go, "Pivots/Pivot0", new Vector3(0f, -0.02f, 0f));
                Mark(go, "Pivots/Pivot1", new Vector3(0f, 0.3f, 0f));
                Mark(go, "Pivots/Pivot2", new Vector3(0f, 0.02f, 0f));
                Mark(go, "Pivots/Pivot3", Vector3.zero);
                var line = go.AddComponent<LineRenderer>();
                line.enabled = false;
                var sphere = go.GetComponent<KinematicSphereSupport>();
                Build.Set(sphere, "_lineRenderer", line);
                var helper = Helper<KinematicSphereSupportHelper>(go, "_helper", Vector3.zero);
                helper.gameObject.SetActive(true);
                Build.Set(sphere, "_helper", helper);
                var axis = Ui(Ui(helper.gameObject, "Root"), "_axisY");
                Build.Set(helper, "_axisY", axis.GetComponent<RectTransform>());
                Build.Set(helper, "_txtAxisY", Text(axis, "_txtAxisY"));
                Ui(axis, "Arrow1");                  // the axis' children 1 and 2, which the support hides
                Ui(axis, "Arrow2");
            }

            // The spring: hung by its top (pivot 1), the weight on its hook 0.057 below; its
            // stretch readout starts from above the hook.
            public static void Spring(GameObject go)
            {
                Skinned(go, "Spring");
                Box(go, new Vector3(0f, -0.03f, 0f), new Vector3(0.03f, 0.06f, 0.03f));
                Mark(go, "Pivots/Pivot1", Vector3.zero);
                Mark(go, "Connectors/Connector0", new Vector3(0f, -0.05741f, 0f));
                Helper<MechanicSpringHelper>(go, "_helper", new Vector3(-0.1f, 0.05f, 0f));
            }

            // A weight: hung by its hook (pivot 1, 3.5 cm above its centre), stands on its base
            // (pivot 0); its centre is pivot 2, another weight hangs from its base.
            public static void Weight(GameObject go)
            {
                Box(go, Vector3.zero, new Vector3(0.03f, 0.06f, 0.03f));
                Mark(go, "Pivots/Pivot0", new Vector3(0f, -0.03f, 0f));
                Mark(go, "Pivots/Pivot1", new Vector3(0f, 0.035f, 0f));
                Mark(go, "Pivots/Pivot2", Vector3.zero);
                Mark(go, "Connectors/Connector0", new Vector3(0f, -0.035f, 0f));
            }

            // The spring balance: hung by its top ring (pivot 1) 0.1 above its middle, its hook
            // 0.1 below; laid on the board by its back (pivot 2). The reading is its helper's text.
            public static void Dynamometer(GameObject go)
            {
                Box(go, Vector3.zero, new Vector3(0.03f, 0.2f, 0.02f));
                Mark(go, "Pivots/Pivot1", new Vector3(0f, 0.1f, 0f));
                Mark(go, "Pivots/Pivot2", new Vector3(0f, 0f, 0.01f));
                Mark(go, "Connectors/Connector0", new Vector3(0f, -0.1f, 0f));
                var helper = Ui(go, "helper", typeof(Canvas));
                helper.transform.localPosition = new Vector3(0f, 0.15f, 0f);
                Text(helper, "Value");
                helper.SetActive(false);
                Build.Set(go.GetComponent<Default.Dynamometer>(), "helper", helper);
            }

            // The lever's mount on the stand, with the lever in it; the lever makes its four rings
            // from the ring prefab.
            public static void LeverMount(GameObject go)
            {
                Box(go, Vector3.zero, Vector3.one * 0.04f);
                Mark(go, "Pivots/Pivot1", Vector3.zero);
                Mark(go, "Connectors/Connector0", new Vector3(0f, 0f, -0.05f));
                var lever = Nested<Lever>(go.transform.Find("Childs").gameObject, 31, new Vector3(0f, 0f, -0.05f));
                Build.Set(go.GetComponent<BindingLever>(), "_lever", lever);
            }

            public static void Lever(GameObject go)
            {
                Box(go, Vector3.zero, new Vector3(0.5f, 0.02f, 0.01f));
                Build.Set(go.GetComponent<Default.Lever>(), "_prefRing", Item(30, typeof(LeverRing)));
            }

            // A ring on the lever: weights hang from it 2 cm below.
            public static void Ring(GameObject go)
            {
                Box(go, Vector3.zero, new Vector3(0.02f, 0.03f, 0.02f));
                Mark(go, "Connectors/Connector0", new Vector3(0f, -0.02f, 0f));
            }

            // The launcher's mount: joined to the stand by its back (pivot 2), carrying the gun,
            // whose barrel points along -x and rises by the angle set on its control (25 at first);
            // the ball waits in the barrel. The flight readout runs from the ball's start (axis 1).
            public static void LauncherMount(GameObject go)
            {
                Box(go, Vector3.zero, new Vector3(0.06f, 0.06f, 0.06f));
                Mark(go, "Pivots/Pivot2", new Vector3(0f, 0f, -0.03f));
                var mount = go.GetComponent<BindingBallisticGun>();
                var gun = Nested<BallisticGun>(go.transform.Find("Childs").gameObject, 103, Vector3.zero);
                gun.transform.localRotation = Quaternion.AngleAxis(-25f, Vector3.forward);
                Build.Set(mount, "_ballisticGun", gun);
                var helper = Child(go, "_helper", typeof(RectTransform), typeof(Canvas), typeof(BallisticGunHelper)).GetComponent<BallisticGunHelper>();
                helper.Rotator = Rotator(helper.gameObject, 25f);
                var axis1 = Ui(helper.gameObject, "_axis1");
                Build.Set(helper, "_axis1", axis1.GetComponent<RectTransform>());
                Build.Set(helper, "_axis2", Ui(axis1, "_axis2").GetComponent<RectTransform>());
                Build.Set(helper, "_canvas", helper.GetComponent<Canvas>());
                Build.Set(mount, "_helper", helper);
            }

            public static void Gun(GameObject go)
            {
                Box(go, new Vector3(-0.05f, 0f, 0f), new Vector3(0.12f, 0.03f, 0.03f));
                Build.Set(go.GetComponent<BallisticGun>(), "_bullet", Nested<KinematicSphere>(go.transform.Find("Childs").gameObject, 93, new Vector3(-0.1f, 0f, 0f)));
            }

            // The aquarium: its glass and its water (the level blend shape), the wave material,
            // the timer text, and the ball and float prefabs it sets in.
            public static void Aquarium(GameObject go)
            {
                Skinned(go, "Glass", "Water");
                Box(go, new Vector3(0f, 0.1f, 0f), new Vector3(1f, 0.2f, 0.3f));
                var aquarium = go.GetComponent<Default.Aquarium>();
                aquarium._wavesMaterial = ScriptableObject.CreateInstance<SubstanceGraph>();
                aquarium._ball = Item(93, typeof(KinematicSphere));
                aquarium._float = Item(8, typeof(MechanicFloat));
            }

            // The optical bench: items slide along its top, 0.04 up; one that does not slide (the
            // grating) stands at its connector, the top's middle.
            public static void Bench(GameObject go)
            {
                Box(go, new Vector3(0f, 0.02f, 0f), new Vector3(1f, 0.04f, 0.1f));
                go.transform.Find("Childs").localPosition = new Vector3(0f, 0.04f, 0f);
                Mark(go, "Connectors/Connector0", Vector3.zero);
            }

            // The rotating table: a base sliding on the bench with the turntable in it.
            public static void RotatingTable(GameObject go)
            {
                Box(go, new Vector3(0f, 0.01f, 0f), new Vector3(0.16f, 0.02f, 0.16f));
                Mark(go, "Pivots/Pivot1", Vector3.zero);
                Nested<OpticTableRotator>(go.transform.Find("Childs").gameObject, 101, new Vector3(0f, 0.02f, 0f)).itemData.Id = 102;
            }

            // The turntable: a disc the prism stands on, turned by its control, which shows while
            // the simulation runs.
            public static void Turntable(GameObject go)
            {
                Box(go, new Vector3(0f, 0.01f, 0f), new Vector3(0.15f, 0.02f, 0.15f));
                Mark(go, "Pivots/Pivot1", Vector3.zero);
                Mark(go, "Connectors/Connector0", new Vector3(0f, 0.02f, 0f));
                var canvas = Child(go, "Helper", typeof(RectTransform), typeof(Canvas));
                var rotator = Rotator(canvas, 0f);
                rotator.transform.parent.parent.parent.gameObject.SetActive(false);
                Build.Set(go.GetComponent<OpticTableRotator>(), "_helper", rotator);
            }

            // A bench item: it stands on the bench by its foot (pivot 1) and slides along it.
            private static void OnBench(GameObject go, float height, int materials)
            {
                Box(go, new Vector3(0f, height / 2f, 0f), new Vector3(0.04f, height, 0.06f));
                Mark(go, "Pivots/Pivot1", Vector3.zero);
                if (materials > 1) Materials(go, materials);
            }

            // The laser: its beam leaves the aperture 5 cm up along +x; the dot marks where it ends.
            public static void Laser(GameObject go)
            {
                OnBench(go, 0.1f, 1);
                go.AddComponent<LineRenderer>();
                var origin = Child(go, "laserPointOrigin").transform;
                origin.localPosition = new Vector3(0.025f, 0.05f, 0f);
                origin.localEulerAngles = new Vector3(0f, 90f, 0f);
                var laser = go.GetComponent<OpticLazer>();
                Build.Set(laser, "laserPointOrigin", origin);
                var dot = Child(go, "laserPoint", typeof(MeshRenderer));
                dot.SetActive(false);
                Build.Set(laser, "laserPoint", dot);
            }

            // The prism: collider 0 is picked, collider 1 (the glass, 4 cm through) takes the beam
            // while the simulation runs; its angle readout is filled by the laser.
            public static void Prism(GameObject go)
            {
                OnBench(go, 0.06f, 1);
                var glass = Child(go.transform.Find("Colliders").gameObject, "Glass", typeof(BoxCollider)).GetComponent<BoxCollider>();
                glass.center = new Vector3(0f, 0.03f, 0f);
                glass.size = new Vector3(0.04f, 0.06f, 0.04f);
                glass.enabled = false;
                var helper = Helper<PrismHelper>(go, "helper", new Vector3(0f, 0.12f, 0f));
                go.GetComponent<OpticPrism>().helper = helper;
                foreach (var name in new[] { "_imgIncidence", "_imgRefraction" })
                {
                    var image = Ui(helper.gameObject, name, typeof(Image)).GetComponent<Image>();
                    image.type = Image.Type.Filled;
                    Build.Set(helper, name, image);
                }
                CameraView(go);
            }

            private static void CameraView(GameObject go) =>
                go.GetComponent<ItemBase>().itemData.CameraView = new CameraViewSettings { Target = go.transform, Distance = 0.5f };

            public static void Lens(GameObject go)
            {
                OnBench(go, 0.12f, 1);
                var cam = Child(go, "_focusCam", typeof(Camera));
                cam.SetActive(false);
                Build.Set(go.GetComponent<OpticLens>(), "_focusCam", cam.GetComponent<Camera>());
            }

            public static void Screen(GameObject go)
            {
                OnBench(go, 0.2f, 2);
                CameraView(go);
            }

            public static void Light(GameObject go)
            {
                OnBench(go, 0.12f, 2);
                var light = Child(go, "_light", typeof(Light)).GetComponent<Light>();
                light.intensity = 0f;
                Build.Set(go.GetComponent<OpticLight>(), "_light", light);
            }

            public static void Picture(GameObject go) => OnBench(go, 0.12f, 4);

            public static void Grating(GameObject go) => OnBench(go, 0.1f, 1);
        }
    }
}
