using System;
using System.Collections.Generic;
using Default;
using UnityEngine;
using Xunit;

// Electricity: wiring plugs, the circuit CircuitManager builds and the solver runs, the meters,
// bulb, rheostat, switch, coil, compass, magnet and field indicator. `Lab 11` lists [0] source,
// [1] ammeter, [2] voltmeter, [3] bulb, [4] resistor (3 Ω), [5] rheostat, [6] switch; `Lab 19`
// lists [0] coil, [1] iron core, [2] magnet, [3] compass, [4] milliammeter, [5] field indicator,
// [6] source, [7] ammeter, [8] switch. The source has 1 Ω inside.
public class ElectricityTests
{

    private static Run Lab(int experiment, params (int item, string at)[] items)
    {
        var run = Run.Lab(experiment);
        foreach (var (i, at) in items) run.Place(i, at);
        return run;
    }

    // An item on the table by its inventory id ("060", the second of a kind "067[1]"), or a path under it.
    private static string Of(string item) => "DynamicRoot/mdl_inv_" + item.Insert(3, "(Clone)");

    private static void Wire(Run run, params string[] plugs)
    {
        for (var i = 0; i + 1 < plugs.Length; i += 2) run.Do($"click {Of(plugs[i])}", $"click {Of(plugs[i + 1])}");
    }

    // Opens the item's action menu unless it is open, and clicks or sets one of its controls.
    private static void Use(Run run, string item, string verb, string control)
    {
        var shown = Player.Resolve(Of(item) + Run.Actions + control.Split(' ')[0]);
        if (shown == null || !shown.activeInHierarchy) run.Do($"click {Of(item)}{Run.Menu}");
        run.Do($"{verb} {Of(item)}{Run.Actions}{control}");
    }

    private static void Set(Run run, string item, string control)
    {
        Use(run, item, "set", control);
        run.Do("wait 1");
    }

    // Where a needle points: degrees about the vertical, -180..180.
    private static float Needle(string item) => Mathf.DeltaAngle(0f, Player.Resolve(Of(item + "/Arrow")).transform.eulerAngles.y);

    // Selects the item and drags its gizmo's x handle by dx along x.
    private static void Move(Run run, string item, float dx)
    {
        run.Do($"click {Of(item)}");
        var handle = Player.Resolve("Gizmo/Handles/x").transform.position;
        run.Do("mouse " + Run.ScreenAt(handle), "down", "mouse " + Run.ScreenAt(handle + Vector3.right * dx), "up", "wait 0.1");
    }

    private static int Wires => Singleton<WireManager>.Instance.Wires.Count;

    [Fact]
    public void ClickingPlugsOfTwoItemsWiresThemAndAWireIsSelectedAndDeleted()
    {
        using var run = Lab(11, (0, "600 540"), (4, "1050 540"));
        Wire(run, "060/Plus", "060/Plus", "060/Plus", "060/Minus");  // the same plug, a plug of the same item
        Assert.Equal(0, Wires);
        run.Do($"click {Of("060/Plus")}");
        Assert.True(UnityEngine.Object.FindObjectOfType<PlugLine>()._line.enabled);   // the preview line
        run.Do($"click {Of("064/Plus")}", "wait 0.1");
        Assert.Equal(1, Wires);
        Assert.False(UnityEngine.Object.FindObjectOfType<PlugLine>()._line.enabled);
        var wire = Player.Resolve("LabSceneApp/Wire(Clone)").transform;
        Assert.True(Vector3.Distance(Player.Resolve(Of("060/Plus")).transform.position, wire.GetChild(0).position) < 0.01f);

        run.Do($"click LabSceneApp/Wire(Clone)/point[{wire.childCount / 2}]", "key Delete", "wait 0.1");
        Assert.Equal(0, Wires);
        Assert.DoesNotContain("Wire(Clone)", run.Show("LabSceneApp"));

        Wire(run, "060/Plus", "064/Plus");
        run.Do("wait 0.1");
        var spline = Player.Resolve("LabSceneApp/Wire(Clone)").GetComponent<SplineForWire>();
        var longest = spline._line.positionCount;
        Move(run, "064", -0.3f);
        var shorter = spline._line.positionCount;
        Move(run, "064", 0.6f);                                            // longer than at first
        run.Do($"click LabSceneApp/Wire(Clone)/point[{(shorter + longest) / 2}]", "key Delete", "wait 0.1");
        Assert.Equal(0, Wires);                                            // a point the shorter wire left off

        Wire(run, "060/Plus", "064/Plus");
        run.Do($"click {Of("064")}", "click Gizmo/PopUp/Delete", "wait 0.1");    // its item deleted: the wire goes
        Assert.Equal(0, Wires);
    }

    [Fact]
    public void MetersReadTheSeriesCircuitOfSourceAmmeterAndResistorAndResetOnStop()
    {
        using var run = Lab(11, (0, "600 540"), (1, "800 540"), (4, "1050 540"), (2, "1300 540"));
        Wire(run, "060/Plus", "061/Plus", "061/Minus", "064/Plus", "064/Minus", "060/Minus");
        run.Do(Run.Stop);                                                   // a button after a plug: no click on the plug
        Wire(run, "064/Plus", "062/Plus", "064/Minus", "062/Minus");
        run.Do("key Space");
        Set(run, "060", "ActionSlider(Clone)/Slider 4");
        Assert.Contains("_txtVoltageBoard  \"4.0 V\"", run.Show(Of("060")));
        Assert.Contains("Value  \"1.0\"", run.Show(Of("061")));            // 4 V / (3 Ω + 1 Ω)
        Assert.Contains("Value  \"3.0\"", run.Show(Of("062")));
        Assert.Equal(10f, Needle("061"), 0);                                // 1 A: 10°
        Assert.Equal(30f, Needle("062"), 0);                                // 3 V: 30°

        run.Do(Run.Stop, "wait 2");
        Assert.DoesNotContain("Helper", run.Show(Of("061")));
        Assert.Equal(0f, Needle("061"), 0);
        Assert.Equal(0f, Needle("062"), 0);
    }

    [Fact]
    public void SwitchOpensAndClosesTheCircuitAndTheRheostatSliderSetsTheCurrent()
    {
        using var run = Lab(11, (0, "500 540"), (6, "700 540"), (6, "880 540"), (5, "1100 540"), (1, "1350 540"));
        Wire(run, "060/Plus", "067/Plus", "067/Minus", "067[1]/Plus", "067[1]/Minus", "065/Plus", "065/Minus", "061/Plus", "061/Minus", "060/Minus");
        run.Do("key Space");
        Set(run, "060", "ActionSlider(Clone)/Slider 4");
        Assert.Contains("Value  \"0.0\"", run.Show(Of("061")));            // the switch starts open

        Set(run, "067[1]", "ActionToggle(Clone) on");
        Assert.Contains("Value  \"0.0\"", run.Show(Of("061")));            // the other switch in series still open
        Set(run, "067", "ActionToggle(Clone) on");
        Assert.Contains("Value  \"0.8\"", run.Show(Of("061")));            // 4 V / (4 Ω + 1 Ω)
        Set(run, "065", "ActionSlider(Clone)/Slider 1");
        Assert.Contains("Value  \"2.0\"", run.Show(Of("061")));            // 4 V / (1 Ω + 1 Ω)
        Assert.Equal(-3f / 71.4f, Player.Resolve(Of("065/Slider")).transform.localPosition.x, 4);   // the contact moved
        Set(run, "067", "ActionToggle(Clone) off");
        Assert.Contains("Value  \"0.0\"", run.Show(Of("061")));
    }

    [Fact]
    public void BulbWarmsAndGlowsInTheCircuitAndGoesDarkWhenStopped()
    {
        using var run = Lab(11, (0, "700 540"), (3, "1100 540"));
        Wire(run, "060/Plus", "063/Plus", "063/Minus", "060/Minus");
        run.Do("key Space");
        Set(run, "060", "ActionSlider(Clone)/Slider 3");
        run.Do("wait 3");
        var dim = run.Show(Of("063"));
        Assert.Contains("Light  [light 1 (0.729,0.729,0.465,0.972) range 0.232]", dim);       // yellow, short reach
        Assert.Contains("[mat4 _EmissionColor=(0.762,0.762,0.348,0.762)]", dim);
        Set(run, "060", "ActionSlider(Clone)/Slider 6");
        run.Do("wait 3");
        var bright = run.Show(Of("063"));
        Assert.Contains("Light  [light 1 (2.012,2.012,2.012,2.683) range 0.4]", bright);
        Assert.Contains("[mat4 _EmissionColor=(1.19,1.19,1.19,1.19)]", bright);

        run.Do(Run.Stop);
        var dark = run.Show(Of("063"));
        Assert.Contains("Light  [light 1 (0,0,0,0) range 0]", dark);
        Assert.Contains("[mat4 _EmissionColor=(0,0,0,0)]", dark);
    }

    [Fact]
    public void PoweredCoilTurnsTheCompassAndTheCoreSliderChangesItsInductance()
    {
        using var run = Lab(19, (0, "960 540"), (3, "1030 540"), (1, "960 540"), (6, "700 540"));   // the compass first: the core reaches to it
        Wire(run, "060/Plus", "050/Plus", "050/Minus", "060/Minus");
        var coil = Player.Resolve(Of("050")).GetComponent<Items.Electricity.Coil>();
        run.Do("key Space", "wait 1");
        Assert.Equal(162f, Needle("054"), 0);                               // no current: the rest heading
        Set(run, "060", "ActionSlider(Clone)/Slider 4");
        run.Do("wait 15");
        Assert.InRange(Mathf.DeltaAngle(180f, Needle("054")), -5f, 5f);     // 2 A through the coil beside it

        Set(run, "050/Childs/mdl_inv_051(Clone)", "ActionSlider(Clone)/Slider 0");
        Assert.Equal(80e-9, coil.Inductor.inductance, 12);                  // fully inserted: 40 nH more
        run.Do(Run.Stop);
        Assert.Equal(40e-9, coil.Inductor.inductance, 12);
        run.Do("key Space", "wait 1");
        Assert.Equal(80e-9, coil.Inductor.inductance, 12);                  // a new run: the core still in
    }

    [Fact]
    public void MagnetMovedThroughTheCoilDrivesTheMilliammeter()
    {
        using var run = Lab(19, (0, "960 540"), (2, "960 540"), (4, "1250 540"));
        Wire(run, "050/Plus", "056/Plus", "056/Minus", "050/Minus");
        const string magnet = "050/Childs/mdl_inv_052(Clone)";
        run.Do("key Space");
        float Peak(int button)
        {
            Use(run, magnet, "click", $"ActionButton(Clone)[{button}]");
            var peak = 0f;
            for (var i = 0; i < 90; i++)
            {
                run.Do("wait 0.016");
                var angle = Mathf.DeltaAngle(0f, Needle("056"));
                if (Math.Abs(angle) > Math.Abs(peak)) peak = angle;
            }
            return peak;
        }
        var fastIn = Peak(1);
        var slowOut = Peak(0);
        Assert.True(fastIn < -40f && slowOut > 10f && slowOut < 25f, $"{fastIn} {slowOut}");   // -5 mA, then +2 mA: 10° a mA
        Use(run, magnet, "set", "ActionToggle(Clone) on");
        Assert.True(Peak(1) > 40f);                                         // turned round: the other way
    }

    [Fact]
    public void FieldIndicatorOpacityFollowsTheSourceVoltage()
    {
        using var run = Lab(19, (6, "700 540"), (5, "1100 540"));
        Wire(run, "060/Plus", "057/Plus", "057/Minus", "060/Minus");
        string Glow() => run.Show(Of("057/Meshes/Body"));
        run.Do("key Space");
        Set(run, "060", "ActionSlider(Clone)/Slider 6");
        Assert.Contains("[mat5 _OpacityLevel=0.5]", Glow());
        Set(run, "060", "ActionSlider(Clone)/Slider 3");
        Assert.Contains("[mat5 _OpacityLevel=0.5]", Glow());                // it does not fade while running
        run.Do(Run.Stop);
        Assert.Contains("[mat5 _OpacityLevel=0]", Glow());
    }

    [Fact]
    public void MetersJoinedInALoopWithNoResistanceStopTheSimulationWithTheSolversMessage()
    {
        using var run = Lab(19, (7, "800 540"), (4, "1100 540"));
        Wire(run, "061/Plus", "056/Plus", "061/Minus", "056/Minus");
        var log = new List<string>();
        Application.LogCallback keep = (text, stack, type) => log.Add(text);
        Application.logMessageReceived += keep;
        run.Do("key Space", "wait 0.5");
        Application.logMessageReceived -= keep;
        Assert.Contains("Voltage source/wire loop with no resistance!", log);
        Assert.False(SimulationManager.IsEnableSimulation);
    }
}
