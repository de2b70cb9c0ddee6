// The lab's scenes, as the engine's scene files would give them: `_Lab` (the lab's UI, managers,
// camera, gizmo and layer; its LabSceneStart takes the LabView of its own scene, so a reload builds
// the UI anew), `_Room_Low`/`_Room_High` (the room: the marker board and the table tagged "Table"),
// and `LabTest`, the stand-alone lab start: Bootstrap with an experiment and both of the others in
// one scene. The serialized-field rule fills what is not set.
using System;
using Default;
using Items.Electricity.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class LabScenes
    {
        /// <summary>The experiment the lab test scene starts (`Lab N`).</summary>
        public static int Experiment = 3;

        public static void Test()
        {
            Build.Root("EventSystem", typeof(EventSystem));
            var boot = Build.Root("Bootstrap", typeof(Bootstrap));
            Build.Set(boot.GetComponent<Bootstrap>(), "experimentId", Experiment);
            Lab();
            Room();
        }

        public static void Lab()
        {
            Prefabs.Register();
            LabViews.Build(Build.Canvas("LabUI"));
            var app = Build.Root("LabSceneApp", typeof(LabSceneStart), typeof(LayerLab), typeof(SimulationManager),
                typeof(CameraManager), typeof(WireManager), typeof(CircuitManager));
            Build.Set(app.GetComponent<WireManager>(), "_prefPlugLine", Prefabs.Asset(Prefabs.PlugLine));
            Build.Set(app.GetComponent<WireManager>(), "_prefWire", Prefabs.Asset(Prefabs.Wire));
            Build.Root("DynamicRoot", typeof(DynamicRoot));
            Build.Root("MouseHoverState", typeof(MouseHoverState));
            Build.Root("ItemController", typeof(ItemController)).SetActive(false);
            Camera(app.GetComponent<CameraManager>());
            Gizmo();

            var canvas = Build.Canvas("LabCanvas");
            var timer = canvas.AddComponent<Timer>();
            var stopwatch = Build.Child(canvas, "Stopwatch");
            stopwatch.SetActive(false);
            Build.Set(timer, "_root", stopwatch);
            Build.Set(timer, "_txtTimerPref", Prefabs.Asset(() => new GameObject("Time", typeof(RectTransform), typeof(Text))));
            TaskViews.Tools(canvas);
        }

        // The lab camera orbits a target over the table; the views it flies to look back at
        // their targets from their forward side.
        private static void Camera(CameraManager manager)
        {
            var camera = Build.Root("LabCamera", typeof(Camera), typeof(ExtendCamera));
            camera.tag = "MainCamera";
            var target = Build.Root("CameraTarget");
            target.transform.position = new Vector3(0f, 1f, 0f);
            Build.Set(camera.GetComponent<ExtendCamera>(), "_settings", new ExtendCamera.Settings
            {
                target = new ExtendCamera.Settings.Target { target = target.transform, currentDistance = 3f, maxDistance = 6f, minDistance = 0.5f },
                control = new ExtendCamera.Settings.Control(),
                axisX = new ExtendCamera.Settings.AxisX(),
                axisY = new ExtendCamera.Settings.AxisY { initialAngleY = 30f },
                zoom = new ExtendCamera.Settings.Zoom(),
                collision = new ExtendCamera.Settings.Collision(),
            });
            camera.GetComponent<ExtendCamera>().cameraViewSettings = new System.Collections.Generic.List<CameraViewSettings>
            {
                new CameraViewSettings { Target = Point("MainView", new Vector3(0f, 1f, 0f), new Vector3(-30f, 180f, 0f)), Distance = 3f },
                new CameraViewSettings { Target = Point("BoardView", new Vector3(0f, 2f, 3f), new Vector3(0f, 180f, 0f)), Distance = 2f },
            };
            Build.Set(manager, "_posToView", Point("Overview", new Vector3(0f, 4f, -4f), new Vector3(45f, 0f, 0f)));
        }

        private static Transform Point(string name, Vector3 position, Vector3 euler)
        {
            var t = Build.Root(name).transform;
            t.position = position;
            t.rotation = Quaternion.Euler(euler);
            return t;
        }

        // The gizmo's handles x, y, z (moving) and rx, ry, rz (turning) point their up along their
        // axis, on the gizmo layer (12); the popup holds the delete and focus buttons. It waits
        // behind the camera until an item is selected.
        private static void Gizmo()
        {
            var gizmo = Build.Root("Gizmo", typeof(Default.Gizmo));
            gizmo.transform.position = new Vector3(0f, 0f, -100f);
            var handles = Build.Child(gizmo, "Handles");
            Handle(handles, "x", new Vector3(0.08f, 0f, 0f), new Vector3(0f, 0f, -90f), 0.1f);
            Handle(handles, "y", new Vector3(0f, 0.08f, 0f), Vector3.zero, 0.1f);
            Handle(handles, "z", new Vector3(0f, 0f, 0.08f), new Vector3(90f, 0f, 0f), 0.1f);
            Handle(handles, "rx", new Vector3(0f, 0.12f, 0.12f), new Vector3(0f, 0f, -90f), 0.03f);
            Handle(handles, "ry", new Vector3(0.12f, 0f, 0.12f), Vector3.zero, 0.03f);
            Handle(handles, "rz", new Vector3(0.12f, 0.12f, 0f), new Vector3(90f, 0f, 0f), 0.03f);
            var popup = Build.Child(gizmo, "PopUp", typeof(RectTransform), typeof(Canvas));
            popup.SetActive(false);
            var component = gizmo.GetComponent<Default.Gizmo>();
            Build.Set(component, "_root", handles);
            Build.Set(component, "_popupRoot", popup);
            Build.Set(component, "_btnDelete", Build.Child<Button>(popup, "Delete"));
            Build.Set(component, "_btnFocus", Build.Child<Button>(popup, "Focus"));
        }

        private static void Handle(GameObject handles, string name, Vector3 position, Vector3 euler, float length)
        {
            var handle = Build.Child(handles, name, typeof(BoxCollider));
            handle.layer = 12;
            handle.transform.localPosition = position;
            handle.transform.localEulerAngles = euler;
            handle.GetComponent<BoxCollider>().size = new Vector3(0.02f, length, 0.02f);
        }

        // The room: the marker board (its second material shows the experiment's picture, else the
        // board text), the floor and the table, whose top is at height 1.
        public static void Room()
        {
            var app = Build.Root("RoomSceneApp", typeof(RoomSceneStart));
            var start = app.GetComponent<RoomSceneStart>();
            var board = Build.Root("MarkerBoard", typeof(MeshRenderer));
            board.transform.position = new Vector3(0f, 2f, 3f);
            board.GetComponent<MeshRenderer>().materials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
            Build.Set(start, "_markerBoard", board);
            var text = Build.Text(Build.Canvas("BoardCanvas"), "BoardText");
            text.gameObject.SetActive(false);
            Build.Set(start, "tmpBoard", text);
            start.boardTextFonts = new System.Collections.Generic.List<TMP_FontAsset>
                { ScriptableObject.CreateInstance<TMP_FontAsset>(), ScriptableObject.CreateInstance<TMP_FontAsset>() };
            var floor = Build.Root("Floor", typeof(BoxCollider)).GetComponent<BoxCollider>();
            floor.center = new Vector3(0f, -0.5f, 0f);
            floor.size = new Vector3(20f, 1f, 20f);
            var table = Build.Root("Table", typeof(BoxCollider));
            table.tag = "Table";
            var box = table.GetComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.5f, 0f);
            box.size = new Vector3(4f, 1f, 2f);
        }
    }
}
