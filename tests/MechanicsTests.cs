using System;
using System.Globalization;
using Default;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MechanicsTests
{
    private readonly ITestOutputHelper _o;
    public MechanicsTests(ITestOutputHelper o) { _o = o; }
    private const string Item = "LabUI/LabView/InventoryPanel/Root/Scroll/Content/InventoryElmnt(Clone)";

    private static string ScreenAt(Vector3 world)
    {
        var p = Camera.main.WorldToScreenPoint(world);
        return string.Format(CultureInfo.InvariantCulture, "{0:0} {1:0}", p.x, p.y);
    }

    private static Transform Find(string path) => Player.Resolve(path).transform;

    private static void Place(Run run, int item, string at) =>
        run.Do("mouse 900 500", $"drag {Item}[{item}]", "mouse " + at, "drop", "wait 0.2");

    [Fact]
    public void Scratch()
    {
        Host.LabScenes.Experiment = 3;
        using var run = new Run("LabTest");
        run.Do("wait 1");
        Place(run, 3, "700 540");
        var stand = Find("DynamicRoot/mdl_inv_005(Clone)");
        _o.WriteLine("stand " + stand.position + " cam " + Camera.main.transform.position);
        Place(run, 0, ScreenAt(stand.position + new Vector3(0f, 0.3f, -0.04f)));
        _o.WriteLine(run.Show("DynamicRoot"));
        var clip = Find("DynamicRoot/mdl_inv_005(Clone)/Childs/mdl_inv_001(Clone)");
        Place(run, 13, ScreenAt(clip.position + new Vector3(0.1f, 0f, -0.03f)));
        _o.WriteLine(run.Show("DynamicRoot"));
        _o.WriteLine("angle " + DirectTrench.Angle);
    }
}
