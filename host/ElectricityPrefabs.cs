// The electricity items' hooks of the prefab registry and the wire prefab. A plug is a small
// sphere tagged "Plug" on top of the item; under it the wire's anchor chain that Wire and
// WireManager walk: GetChild(0) where the wire starts, its child where the wire leaves it
// straight, and that one's child where the wire's route on the table begins. Meters and the
// compass get a needle (its tip shows where it points), meters a readout (a text under "Helper",
// hidden until the simulation runs); the values an item's inspector would hold are set here.
using Default;
using Items.Electricity;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Prefabs
    {
        // The coil: its plugs, the body its field is measured from and the ends of its axis.
        private static void Coil(GameObject go)
        {
            var coil = go.GetComponent<Coil>();
            (coil.GoPlus, coil.GoMinus) = Plugs(go);
            coil.Point1 = Child(go, "Point1").transform;
            coil.Point1.localPosition = new Vector3(-0.1f, 0.1f, 0f);
            coil.Point2 = Child(go, "Point2").transform;
            coil.Point2.localPosition = new Vector3(0.1f, 0.1f, 0f);
            coil.field = go.GetComponentInChildren<BoxCollider>();
        }

        private static void Source(GameObject go)
        {
            var (plus, minus) = Plugs(go);
            Build.Set(go.GetComponent<VoltageSource>(), "GoPlus", plus);
            Build.Set(go.GetComponent<VoltageSource>(), "GoMinus", minus);
        }

        private static void Meter(GameObject go)
        {
            var meter = go.GetComponent<Ammeter>();
            (meter.GoPlus, meter.GoMinus) = Plugs(go);
            Build.Set(meter, "arrow", Needle(go));
            Build.Set(meter, "helper", Helper(go));
        }

        private static void Voltmeter(GameObject go)
        {
            var meter = go.GetComponent<Voltmeter>();
            (meter.GoPlus, meter.GoMinus) = Plugs(go);
            Build.Set(meter, "_arrow", Needle(go));
            Build.Set(meter, "_helper", Helper(go));
        }

        // The lamp's glass model: the filament is its fifth material, the glass its eighth.
        private static void Bulb(GameObject go)
        {
            var bulb = go.GetComponent<Bulb>();
            (bulb.GoPlus, bulb.GoMinus) = Plugs(go);
            Materials(go, 8);
            var light = Child(go, "Light", typeof(Light));
            light.transform.localPosition = new Vector3(0f, 0.15f, 0f);
            Build.Set(bulb, "lightSource", light.GetComponent<Light>());
            Build.Set(bulb, "maxLightIntensity", 1f);
        }

        private static void Resistor(GameObject go)
        {
            var resistor = go.GetComponent<Items.Electricity.Resistor>();
            (resistor.GoPlus, resistor.GoMinus) = Plugs(go);
            Build.Set(resistor, "resistance", 3f);
        }

        // The rheostat's slider contact starts in the middle of its 0–8 Ω winding.
        private static void Rheostat(GameObject go)
        {
            var rheostat = go.GetComponent<Rheostat>();
            (rheostat.GoPlus, rheostat.GoMinus) = Plugs(go);
            rheostat.MovingPart = Child(go, "Slider", typeof(MeshFilter), typeof(MeshRenderer));
            Build.Set(rheostat, "resistance", 4f);
        }

        // The switch's lever stands raised (open) at 30°.
        private static void Switch(GameObject go)
        {
            var breaker = go.GetComponent<CircuitBreaker>();
            (breaker.GoPlus, breaker.GoMinus) = Plugs(go);
            breaker.MovingPart = Child(go, "Lever", typeof(MeshFilter), typeof(MeshRenderer));
            breaker.MovingPart.transform.localEulerAngles = new Vector3(0f, 0f, 30f);
        }

        private static void Compass(GameObject go) => Build.Set(go.GetComponent<Compass>(), "Arrow", Needle(go));

        // The field indicator's glow is its sixth material.
        private static void FieldDevice(GameObject go)
        {
            var device = go.GetComponent<MagnetFieldDevice>();
            (device.GoPlus, device.GoMinus) = Plugs(go);
            Materials(go, 6);
        }

        // A plug on each side of the item's top, each with the wire's anchor chain.
        private static (GameObject, GameObject) Plugs(GameObject go) =>
            (Plug(go, "Plus", -0.06f), Plug(go, "Minus", 0.06f));

        private static GameObject Plug(GameObject item, string name, float x)
        {
            var plug = Child(item, name, typeof(SphereCollider));
            plug.tag = "Plug";
            plug.transform.localPosition = new Vector3(x, 0.22f, 0f);
            plug.GetComponent<SphereCollider>().radius = 0.02f;
            var anchor = Child(plug, "Anchor");
            Child(anchor, "Out").transform.localPosition = new Vector3(0f, 0.03f, 0f);
            Child(anchor.transform.GetChild(0).gameObject, "Route").transform.localPosition = new Vector3(0f, -0.25f, 0.12f);
            return plug;
        }

        // A needle turning about the vertical, 0.1 long: its tip's place shows where it points.
        private static Transform Needle(GameObject go)
        {
            var needle = Child(go, "Arrow");
            needle.transform.localPosition = new Vector3(0f, 0.15f, -0.1f);
            Child(needle, "Tip", typeof(MeshFilter), typeof(MeshRenderer)).transform.localPosition = new Vector3(0f, 0f, 0.1f);
            return needle.transform;
        }

        private static GameObject Helper(GameObject go)
        {
            var helper = Child(go, "Helper");
            helper.transform.localPosition = new Vector3(0f, 0.3f, 0f);
            Child(helper, "Value", typeof(Text));
            helper.SetActive(false);
            return helper;
        }

        // The body drawn with this many materials (the classes index their slots).
        private static void Materials(GameObject go, int count)
        {
            var materials = new Material[count];
            for (var i = 0; i < count; i++) materials[i] = new Material(Shader.Find("Standard")) { name = "mtl_" + i };
            go.GetComponentInChildren<MeshRenderer>().materials = materials;
        }

        // A wire: its line and the spline that draws it between the two plugs.
        internal static GameObject Wire()
        {
            var go = new GameObject("Wire", typeof(LineRenderer));
            var spline = go.AddComponent<SplineForWire>();
            spline._line = go.GetComponent<LineRenderer>();
            spline._numberOfPoints = 2;
            go.AddComponent<Default.Wire>();
            return go;
        }
    }
}
