// Stand-in for the engine's player: it runs the frame loop and takes the screen and input as
// typed commands, one a line (see README): click, type, set, drag/drop, mouse, down/up, key,
// hold/release, scroll, wait, show, quit. PATH is a GameObject path by names from a root of a loaded
// scene; a name may carry [i] to pick the i-th of same-named siblings. `show` prints what a person
// would see under PATH, and in its header the cursor and what OnGUI drew.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public sealed class Player
    {
        private readonly TextWriter _out;
        private GameObject _mouseOver;

        public Player(TextWriter output)
        {
            _out = output;
            Engine.UseThisThread();
        }

        /// <summary>Loads the first scene and lets its start run.</summary>
        public void Start(string scene)
        {
            SceneManager.LoadScene(scene);
            Settle();
        }

        /// <summary>Reads commands until quit, the end of input or Application.Quit.</summary>
        public void Run(TextReader input)
        {
            string line;
            while (!Application.QuitRequested && (line = input.ReadLine()) != null)
                if (!Execute(line)) break;
        }

        /// <summary>Runs one command; false on quit.</summary>
        public bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "quit": return false;
                    case "click": Click(Find(rest)); break;
                    case "type": Type(rest); break;
                    case "set": Set(rest); break;
                    case "drag": Drag(Find(rest)); break;
                    case "drop": Drop(); break;
                    case "mouse": Mouse(rest); break;
                    case "down": Button(rest, true); break;
                    case "up": Button(rest, false); break;
                    case "key": Key(rest, true); Frame(); Key(rest, false); break;
                    case "hold": Key(rest, true); break;
                    case "release": Key(rest, false); break;
                    case "scroll": Input.Scroll(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "show": Show(rest); return true;
                    default: _out.WriteLine("unknown command: " + verb); return true;
                }
            }
            catch (PlayerException e)
            {
                _out.WriteLine(e.Message);
                return true;
            }
            catch (Exception e)
            {
                // What a script throws from the user's action is logged, and the player goes on, as
                // the engine does.
                Debug.LogException(e);
            }
            Settle();
            return !Application.QuitRequested;
        }

        private sealed class PlayerException : Exception
        {
            public PlayerException(string message) : base(message) { }
        }

        // --- time ------------------------------------------------------------------------------

        /// <summary>Runs frames for the given simulated seconds, then lets pending work finish.</summary>
        public void Wait(float seconds)
        {
            var frames = Mathf.CeilToInt(seconds / Time.FrameLength);
            for (var i = 0; i < frames && !Application.QuitRequested; i++) Frame();
        }

        // A frame starts once the web requests under way have had their answer: the network runs on
        // real time, the frames on simulated time, and a run gives the same result however fast the
        // network is.
        // The same holds for the real-time work an async void method awaits (an async file copy):
        // while one waits and nothing is queued for it, the frame waits too (for a few seconds at most).
        private static void Frame()
        {
            var started = DateTime.UtcNow;
            while ((UnityWebRequest.Working || Engine.AwaitingRealTime) && DateTime.UtcNow - started < TimeSpan.FromSeconds(5))
                System.Threading.Thread.Sleep(1);
            Engine.Step();
        }

        // One frame, then more while web requests, async continuations or input are pending.
        private static void Settle()
        {
            Frame();
            for (var i = 0; i < 600 && (UnityWebRequest.InFlight > 0 || Engine.HasPendingContinuations || Input.HasPending) &&
                            !Application.QuitRequested; i++)
                Frame();
        }

        // --- paths -----------------------------------------------------------------------------

        /// <summary>The object at a path of names from a scene root (active or not).</summary>
        public static GameObject Resolve(string path)
        {
            var parts = path.Trim().Trim('/').Split('/');
            if (parts.Length == 0 || parts[0].Length == 0) return null;
            var (rootName, rootIndex) = NameAndIndex(parts[0]);
            var roots = SceneManager.AllRoots().Where(r => r.name == rootName).ToList();
            if (rootIndex >= roots.Count) return null;
            var t = roots[rootIndex].transform;
            foreach (var part in parts.Skip(1))
            {
                var (name, index) = NameAndIndex(part);
                var matches = t.Children.Where(c => !c._destroyed && c.name == name).ToList();
                if (index >= matches.Count) return null;
                t = matches[index];
            }
            return t.gameObject;
        }

        private static (string, int) NameAndIndex(string part)
        {
            if (part.EndsWith("]"))
            {
                var open = part.LastIndexOf('[');
                if (open > 0 && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out var i))
                    return (part.Substring(0, open), i);
            }
            return (part, 0);
        }

        private static GameObject Find(string path)
        {
            var go = Resolve(path);
            if (go == null) throw new PlayerException("no object at " + path);
            if (!go.activeInHierarchy) throw new PlayerException("not shown: " + path);
            return go;
        }

        // A path followed by a value: the longest prefix that names an object.
        private static (GameObject, string) FindWithValue(string rest)
        {
            var words = rest.Split(' ');
            for (var n = words.Length - 1; n >= 1; n--)
            {
                var go = Resolve(string.Join(" ", words.Take(n)));
                if (go != null) return (Find(string.Join(" ", words.Take(n))), string.Join(" ", words.Skip(n)));
            }
            throw new PlayerException("no object at " + rest);
        }

        // --- pointer and keys ------------------------------------------------------------------

        private static EventSystem Events =>
            EventSystem.current ?? throw new PlayerException("no EventSystem in the loaded scenes");

        private static bool IsUi(GameObject go) => go.transform is RectTransform;

        private void Click(GameObject go)
        {
            if (!IsUi(go))
            {
                Input.MoveMouse(ScreenPointOf(go));
                Frame();
                Button("0", true);
                Frame();
                Button("0", false);
                return;
            }
            // The pointer goes onto the element: a screen canvas has it at its position in pixels,
            // a canvas in the world where the camera sees it.
            var top = go.transform;
            while (top.parent is RectTransform) top = top.parent;
            Input.MoveMouse(top.parent != null ? ScreenPointOf(go) : go.transform.position);
            Input.Queue(KeyCode.Mouse0, true);
            // The element is passed to the EventSystem by object, not found by a raycast from the
            // pointer as Unity's EventSystem does, so an element covered by another one still gets
            // the press here.
            Events.PointerDown(go);
            Frame();
            Input.Queue(KeyCode.Mouse0, false);
            Events.PointerUp(go);
        }

        private void Drag(GameObject go)
        {
            Input.Queue(KeyCode.Mouse0, true);
            Events.PointerDown(go);
            Events.PointerMove(new Vector2(Events.pixelDragThreshold + 1, 0));
            Frame();
        }

        private void Drop()
        {
            Input.Queue(KeyCode.Mouse0, false);
            Events.PointerUp(null);
        }

        private void Mouse(string rest)
        {
            var xy = rest.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            var position = new Vector3(xy[0], xy[1], 0f);
            var es = EventSystem.current;
            if (es != null)
            {
                if (es.pointer.pointerDrag != null)
                    es.PointerMove((Vector2)(position - Input.mousePosition));
                else es.PointerEnter(null);
            }
            Input.MoveMouse(position);
            Frame();
            SendMouseOver();
        }

        private void Button(string rest, bool down)
        {
            var b = rest.Length == 0 ? 0 : int.Parse(rest);
            Input.Queue(KeyCode.Mouse0 + b, down);
            // OnMouseDown and OnMouseUp go to the collider under the pointer at that moment; Unity
            // sends OnMouseUp to the collider that got OnMouseDown, even after the pointer has
            // left it, and also sends OnMouseDrag and OnMouseUpAsButton, which this method does
            // not.
            if (b != 0) return;
            SendMouseOver();
            if (_mouseOver == null) return;
            foreach (var mb in _mouseOver.GetComponents<MonoBehaviour>())
                Engine.CallMessage(mb, down ? "OnMouseDown" : "OnMouseUp", null);
        }

        // The engine's OnMouseEnter/Exit: the collider under the pointer.
        private void SendMouseOver()
        {
            // The collider under the pointer is looked up only on mouse and left-button commands,
            // with a ray from Camera.main alone; Unity checks every frame, from each camera, and
            // also sends OnMouseOver each frame while the pointer stays on a collider, which this
            // method does not.
            var cam = Camera.main;
            GameObject over = null;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out var hit))
                over = hit.collider.gameObject;
            if (over == _mouseOver) return;
            if (_mouseOver != null)
                foreach (var mb in _mouseOver.GetComponents<MonoBehaviour>()) Engine.CallMessage(mb, "OnMouseExit", null);
            _mouseOver = over;
            if (over != null)
                foreach (var mb in over.GetComponents<MonoBehaviour>()) Engine.CallMessage(mb, "OnMouseEnter", null);
        }

        private static Vector3 ScreenPointOf(GameObject go)
        {
            var cam = Camera.main ?? throw new PlayerException("no main camera");
            var collider = go.GetComponentInChildren<Collider>();
            var p = cam.WorldToScreenPoint(collider != null ? collider.bounds.center : go.transform.position);
            return new Vector3(p.x, p.y, 0f);
        }

        private static void Key(string rest, bool down)
        {
            if (!Enum.TryParse<KeyCode>(rest, true, out var key)) throw new PlayerException("unknown key: " + rest);
            Input.Queue(key, down);
        }

        // --- values ----------------------------------------------------------------------------

        private void Type(string rest)
        {
            var (go, text) = FindWithValue(rest);
            var field = go.GetComponent<TextEntry>();
            if (field == null) throw new PlayerException("not an input field: " + go.name);
            field.Type(text);
        }

        private void Set(string rest)
        {
            var (go, value) = FindWithValue(rest);
            var toggle = go.GetComponent<Toggle>();
            var slider = go.GetComponent<Slider>();
            var dropdown = go.GetComponent<TMP_Dropdown>();
            if (toggle != null)
            {
                var on = value == "on" || value == "1" || value == "true";
                if (toggle.isOn != on) Click(go);
            }
            else if (slider != null) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (dropdown != null) dropdown.value = int.Parse(value);
            else throw new PlayerException("nothing to set on " + go.name);
        }

        // --- the screen ------------------------------------------------------------------------

        /// <summary>What a person would see under PATH (everything shown when empty).</summary>
        public void Show(string path)
        {
            var sb = new StringBuilder();
            if (path.Length > 0) Describe(Find(path), 0, sb);
            else
            {
                sb.AppendLine($"[screen {UnityEngine.Screen.width}x{UnityEngine.Screen.height} " +
                              (UnityEngine.Screen.fullScreen ? "fullscreen]" : "windowed]") +
                              $" [window {UnityEngine.Screen.window}]" + (Cursor.visible ? "" : " [cursor hidden]") +
                              string.Concat(GUI.Drawn.Select(d => $" [drawn {d.image.name} at {F(d.position.x)},{F(d.position.y)}]")));
                foreach (var root in SceneManager.AllRoots().Where(r => r.activeInHierarchy).ToList())
                    Describe(root, 0, sb);
            }
            _out.Write(sb.ToString());
        }

        private static bool Describe(GameObject go, int depth, StringBuilder sb)
        {
            var line = new StringBuilder();
            line.Append(' ', depth * 2).Append(go.name);
            var siblings = go.transform.parent?.Children.Where(c => c.name == go.name).ToList();
            if (siblings != null && siblings.Count > 1) line.Append('[').Append(siblings.IndexOf(go.transform)).Append(']');
            var seen = What(go);
            if (seen.Length > 0) line.Append("  ").Append(seen);
            var children = new StringBuilder();
            var group = go.GetComponent<CanvasGroup>();
            if (group == null || group.alpha >= 0.01f)
                foreach (var child in go.transform.Children.ToList())
                    if (child.gameObject.activeInHierarchy)
                        Describe(child.gameObject, depth + 1, children);
            if (seen.Length == 0 && children.Length == 0) return false;
            sb.AppendLine(line.ToString());
            sb.Append(children);
            return true;
        }

        private static string What(GameObject go)
        {
            var parts = new List<string>();
            var group = go.GetComponent<CanvasGroup>();
            if (group != null && group.alpha < 0.01f) parts.Add("(transparent)");
            else if (group != null && group.alpha < 0.99f)
                parts.Add(string.Format(CultureInfo.InvariantCulture, "(alpha {0:0.00})", group.alpha));
            if (go.GetComponent<TextEntry>() is TextEntry field) parts.Add($"[input \"{field.text}\"]");
            else if (go.GetComponent<Text>() is Text text && text.enabled) parts.Add(Quote(text.text));
            else if (go.GetComponent<TMP_Text>() is TMP_Text tmp && tmp.enabled) parts.Add(Quote(tmp.text));
            else if (go.GetComponent<TEXDraw>() is TEXDraw tex && tex.enabled) parts.Add(Quote(tex.text));
            if (go.GetComponent<Toggle>() is Toggle toggle) parts.Add(toggle.isOn ? "[x]" : "[ ]");
            if (go.GetComponent<Slider>() is Slider slider)
                parts.Add(string.Format(CultureInfo.InvariantCulture, "[slider {0:0.###} of {1:0.###}..{2:0.###}]",
                    slider.value, slider.minValue, slider.maxValue));
            if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown)
                parts.Add(Choice(dropdown.value, dropdown.options.Select(o => o.text)));
            if (go.GetComponent<Image>() is Image image && image.type == Image.Type.Filled && image.enabled)
                parts.Add(string.Format(CultureInfo.InvariantCulture, "[fill {0:0.##}]", image.fillAmount));
            if (go.GetComponent<Selectable>() is Selectable selectable)
                parts.Add(selectable.IsInteractable() ? "<" + selectable.GetType().Name.ToLowerInvariant() + ">" : "(disabled)");
            if (go.GetComponent<Image>() is Image picture && picture.enabled && picture.sprite != null)
                parts.Add($"[sprite {picture.sprite.name}]");
            if (go.GetComponent<Graphic>() is Graphic graphic && graphic.enabled && graphic.color != Color.white)
                parts.Add($"[color {Value(graphic.color)}]");
            // The plain layout keeps a panel at its anchor: one moved from there by its whole width or
            // height has slid off the screen's edge.
            if (go.transform is RectTransform rect && (Math.Abs(rect.anchoredPosition.x) >= rect.sizeDelta.x && rect.sizeDelta.x > 0 ||
                                                       Math.Abs(rect.anchoredPosition.y) >= rect.sizeDelta.y && rect.sizeDelta.y > 0))
                parts.Add("(off screen)");
            if (!IsUi(go) && (go.GetComponent<Collider>() != null || go.GetComponent<Renderer>() != null))
                parts.Add("@ " + go.transform.position);
            foreach (var renderer in go.GetComponents<Renderer>().Where(r => r.enabled))
            {
                var materials = renderer.Shown;
                for (var i = 0; i < materials.Length; i++)
                {
                    var values = materials[i] == null ? "" : string.Join(" ", materials[i].Shown().Select(v => v.name + "=" + Value(v.value)));
                    if (values.Length > 0) parts.Add($"[mat{i} {values}]");
                }
                if (renderer is SkinnedMeshRenderer skinned && skinned.Weights.Count > 0)
                    parts.Add("[shapes " + string.Join(" ", skinned.Weights.Select(F)) + "]");
                if (renderer is LineRenderer line && line.Points.Count > 0)
                    parts.Add($"[line {line.Points.Count} {line.Points[0]}..{line.Points[line.Points.Count - 1]}]");
            }
            if (go.GetComponent<AudioSource>() is AudioSource sound && sound.isPlaying)
                parts.Add($"[playing {sound.clip.name}]");
            if (go.GetComponent<Light>() is Light light && light.enabled)
                parts.Add($"[light {F(light.intensity)} {Value(light.color)} range {F(light.range)}]");
            return string.Join(" ", parts.Where(p => p.Length > 0));
        }

        private static string F(float value) => value.ToString("0.###", CultureInfo.InvariantCulture);

        // A material value: a number, a colour (r,g,b,a), or a texture's tiling as scale+offset.
        private static string Value(object value)
        {
            if (value is float number) return F(number);
            if (value is Color c) return $"({F(c.r)},{F(c.g)},{F(c.b)},{F(c.a)})";
            var (scale, offset) = ((Vector2, Vector2))value;
            return $"({F(scale.x)},{F(scale.y)})+({F(offset.x)},{F(offset.y)})";
        }

        private static string Quote(string s) =>
            string.IsNullOrEmpty(s) ? "" : "\"" + s.Replace("\n", "\\n") + "\"";

        private static string Choice(int value, IEnumerable<string> options)
        {
            var list = options.ToList();
            var chosen = value >= 0 && value < list.Count ? list[value] : "";
            return $"[dropdown {value} \"{chosen}\" of {string.Join("|", list)}]";
        }
    }
}
