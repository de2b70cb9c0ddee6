// The lab's UI in the lab scene: the LabView with its panels (header, task, inventory, item
// actions, control app, results, footer). The element prefabs the panels instantiate are made here
// as assets (the task and results panels with theirs in TaskViews.cs).
using System.Reflection;
using Default;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    internal static class LabViews
    {
        public static void Build(GameObject canvas)
        {
            var lab = Host.Build.View<LabView>(canvas, "LabView", true);
            var go = lab.gameObject;

            var header = Host.Build.View<HeaderPanel>(go, "HeaderPanel", true);
            Host.Build.Set(header, "experimentName", Host.Build.Text(header.gameObject, "ExperimentName"));
            Host.Build.Set(lab, "headerPanel", header);

            Host.Build.Set(lab, "taskPanel", TaskViews.Task(go));
            Host.Build.Set(lab, "inventoryPanel", Inventory(go));
            Host.Build.Set(lab, "inventoryActPanel", Actions(go));
            Host.Build.Set(lab, "controlAppPanel", ControlApp(go));
            Host.Build.Set(lab, "tableResultPanel", TaskViews.Results(go));
            Host.Build.Set(lab, "footerPanel", Footer(go));
        }

        /// <summary>
        /// The Main scene's LabView, to which the menu switches while the lab scene (with its own
        /// LabView) is loaded: its panel fields point at an inactive stand-by object, so the field
        /// rule makes no panels for it.
        /// </summary>
        public static LabView Shell(GameObject views)
        {
            var lab = Host.Build.View<LabView>(views, "LabView");
            var none = Host.Build.Child(lab.gameObject, "None");
            none.SetActive(false);
            foreach (var field in new[] { "headerPanel", "taskPanel", "inventoryPanel", "inventoryActPanel", "controlAppPanel", "tableResultPanel", "footerPanel" })
                Host.Build.Set(lab, field, none.AddComponent(typeof(LabView).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).FieldType));
            return lab;
        }

        // A panel that slides: its root with a scroll list, and the button (with its arrow) that
        // slides it.
        internal static (GameObject root, ScrollRect scroll, Button button, Image arrow) Sliding(GameObject panel)
        {
            var root = Host.Build.Child(panel, "Root");
            ((RectTransform)root.transform).sizeDelta = new Vector2(400f, 900f);
            var scroll = Host.Build.Child<ScrollRect>(root, "Scroll");
            scroll.content = Host.Build.Child(scroll.gameObject, "Content", typeof(VerticalLayoutGroup)).GetComponent<RectTransform>();
            var button = Host.Build.Child<Button>(panel, "ShowHide");
            return (root, scroll, button, Host.Build.Child<Image>(button.gameObject, "Arrow"));
        }

        private static InventoryPanel Inventory(GameObject lab)
        {
            var panel = Host.Build.View<InventoryPanel>(lab, "InventoryPanel", true);
            var (root, scroll, button, arrow) = Sliding(panel.gameObject);
            Host.Build.Set(panel, "_settings", new InventoryPanel.ManageSettings { root = root, scrollRect = scroll, btnShowHide = button, imgShowHide = arrow });
            Host.Build.Set(panel, "_source", Color.white);
            Host.Build.Set(panel, "_select", Color.yellow);
            Host.Build.Set(panel, "_prefInventoryElmnt", Prefabs.Asset(() =>
            {
                var element = new GameObject("InventoryElmnt", typeof(RectTransform), typeof(Image), typeof(Button));
                var item = element.AddComponent<InventoryElmnt>();
                Host.Build.Set(item, "_button", element.GetComponent<Button>());
                Host.Build.Set(item, "_imgBackground", Host.Build.Child<Image>(element, "Icon"));
                Host.Build.Set(item, "_txtItemName", Host.Build.Text(element, "Name"));
                Host.Build.Child<Outline>(element, "Glow");
                return element;
            }));
            return panel;
        }

        // The item's action menu: its elements go into a container laid under the actions button.
        private static InventoryActPanel Actions(GameObject lab)
        {
            var panel = Host.Build.View<InventoryActPanel>(lab, "InventoryActPanel");
            Host.Build.Set(panel, "_containerPrefab", Prefabs.Asset(() => new GameObject("Actions", typeof(RectTransform), typeof(VerticalLayoutGroup))));
            Host.Build.Set(panel, "_prefBtnInventoryElmnt", Prefabs.Asset(() =>
            {
                var go = new GameObject("ActionButton", typeof(RectTransform), typeof(Image), typeof(Button));
                var element = go.AddComponent<BtnInventoryElmnt>();
                Host.Build.Set(element, "_button", go.GetComponent<Button>());
                Host.Build.Set(element, "_text", Host.Build.Text(go, "Text"));
                return go;
            }));
            Host.Build.Set(panel, "_prefSldInventoryElmnt", Prefabs.Asset(() =>
            {
                var go = new GameObject("ActionSlider", typeof(RectTransform));
                var element = go.AddComponent<SldInventoryElmnt>();
                Host.Build.Set(element, "_txtActionName", Host.Build.Text(go, "Name"));
                Host.Build.Set(element, "_slider", Host.Build.Child<Slider>(go, "Slider"));
                Host.Build.Set(element, "_txtMeasure", Host.Build.Text(go, "Value"));
                return go;
            }));
            Host.Build.Set(panel, "_prefTglInventoryElmnt", Prefabs.Asset(() =>
            {
                var go = new GameObject("ActionToggle", typeof(RectTransform), typeof(Toggle));
                var element = go.AddComponent<TglInventoryElmnt>();
                Host.Build.Set(element, "_toggle", go.GetComponent<Toggle>());
                Host.Build.Set(element, "_text", Host.Build.Text(go, "Text"));
                return go;
            }));
            Host.Build.Set(panel, "_canvas", lab.GetComponentInParent<Canvas>());
            return panel;
        }

        private static ControlAppPanel ControlApp(GameObject lab)
        {
            var panel = Host.Build.View<ControlAppPanel>(lab, "ControlAppPanel");
            Host.Build.Set(panel, "_container", Host.Build.Child(panel.gameObject, "Buttons").transform);
            Host.Build.Set(panel, "closeButton", Host.Build.Child<Button>(panel.gameObject, "Close"));
            Host.Build.Set(panel, "_prefControlAppElmnt", Prefabs.Asset(() =>
            {
                var go = new GameObject("ControlAppElmnt", typeof(RectTransform), typeof(Image), typeof(Button));
                Host.Build.Set(go.AddComponent<ControlAppElmnt>(), "_button", go.GetComponent<Button>());
                Host.Build.Text(go, "Text");
                return go;
            }));
            return panel;
        }

        private static FooterPanel Footer(GameObject lab)
        {
            var footer = Host.Build.Child(lab, "FooterPanel").AddComponent<FooterPanel>();
            var root = Host.Build.Child(footer.gameObject, "Root");
            var simulation = Host.Build.Child(root, "Simulation").AddComponent<ElmntSimulation>();
            var play = Host.Build.Child(simulation.gameObject, "Play", typeof(Image), typeof(Button));
            Host.Build.Set(simulation, "_playButton", play.GetComponent<Button>());
            Host.Build.Set(simulation, "image", play.GetComponent<Image>());
            Host.Build.Set(simulation, "_stopButton", Host.Build.Child<Button>(simulation.gameObject, "Stop"));
            footer.SettingsPanel = new FooterPanel.Settings
            {
                root = root, elmntSimulation = simulation,
                btnMainView = Host.Build.Child<Button>(root, "MainView"),
                btnBoardView = Host.Build.Child<Button>(root, "BoardView"),
                btnCheckExperiment = Host.Build.Child<Button>(root, "Check"),
            };
            return footer;
        }
    }
}
