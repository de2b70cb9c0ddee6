using System.Linq;
using Items.Molecular;
using SharpMoleculae.Matters;
using TMPro;
using UnityEngine;
using Xunit;

// Molecular physics and heat (`Lab N` of category 2): vessels filled by their action buttons,
// mixing, ice melting, a metal body in water, the floating test tube, the scale, the psychrometer,
// the syringe and the tubes; then the heat-balance, melting and displacement rules they rest on.
public class MolecularTests
{
    private const string Content = "LabUI/LabView/InventoryPanel/Root/Scroll/Content";
    private const string Calorimeter = "DynamicRoot/mdl_inv_021(Clone)", Glass = "DynamicRoot/mdl_inv_037(Clone)";
    private const string Cylinder = "DynamicRoot/mdl_inv_019(Clone)", Scale = "DynamicRoot/mdl_inv_106(Clone)";

    // Drags the inventory item of that name to a point of the screen (960 540 is the table's centre).
    private static void Place(Run run, string name, string at = "960 540")
    {
        var content = Player.Resolve(Content).transform;
        var i = Enumerable.Range(0, content.childCount).First(k => content.GetChild(k).GetComponentInChildren<TMP_Text>().text == name);
        run.Do("mouse 900 500", $"drag {Content}/InventoryElmnt(Clone)[{i}]", "mouse " + at, "drop", "wait 0.2");
    }

    // Opens the item's action menu and presses its i-th button.
    private static void Act(Run run, string item, int button = 0, float wait = 1f) =>
        run.Do("click " + item + Run.Menu, $"click {item}{Run.Menu}/Actions(Clone)/ActionButton(Clone)[{button}]", "wait " + wait);

    [Fact]
    public void HotAndColdWaterMixInTheCalorimeter()
    {
        using var run = Run.Lab(9);
        Place(run, "Калориметр");
        Place(run, "Склянка", "1300 540");
        Place(run, "Термометр");
        run.Do("key Space", "wait 0.5");
        Act(run, Calorimeter);                           // 100 ml at 50°
        Act(run, Glass);                                 // 100 ml at 12°
        Assert.Contains("temperatureText  \"t\\n50°\"", run.Show(Calorimeter));
        Act(run, Calorimeter, wait: 3f);                 // pour the glass in
        var shown = run.Show(Calorimeter);
        Assert.Contains("temperatureText  \"t\\n31°\"", shown);
        Assert.Contains("vText  \"V\\n200\"", shown);
        Assert.Contains("vText  \"V\\n0\"", run.Show(Glass));
    }

    [Fact]
    public void CylinderOnTheScaleIsTaredFilledWithWaterPouredOutAndFilledWithOil()
    {
        using var run = Run.Lab(23);
        Place(run, "Мірний циліндр");
        Place(run, "Терези", "1300 540");
        run.Do("key Space", "wait 0.5");
        Act(run, Cylinder, 0, 3f);                       // put on the scale
        Assert.Contains("massText  \"200\"", run.Show(Scale));
        Act(run, Scale);                                 // tare
        Act(run, Cylinder, 1);                           // 59 ml of water
        Assert.Contains("vText  \"V\\n59\"", run.Show(Cylinder));
        Assert.Contains("massText  \"59\"", run.Show(Scale));
        Act(run, Cylinder, 1);                           // pour out
        Assert.Contains("vText  \"V\\n0\"", run.Show(Cylinder));
        Assert.Contains("massText  \"0\"", run.Show(Scale));
        Act(run, Cylinder, 2);                           // 18.8 ml of oil, 925 kg/m3
        Assert.Contains("vText  \"V\\n19\"", run.Show(Cylinder));
        Assert.Contains("massText  \"17.3", run.Show(Scale));
    }

    [Fact]
    public void MetalBodyInHotWaterTakesItsTemperatureAndRaisesTheLevel()
    {
        using var run = Run.Lab(25);
        Place(run, "Склянка");
        run.Do("key Space", "wait 0.5");
        Act(run, Glass);                                 // 200 ml at 60°
        run.Do(Run.Stop, "wait 0.5");
        Place(run, "Металевий циліндр");                 // 315 g at 24°, 500 J/(kg·K), 40 ml
        Place(run, "Термометр");
        run.Do("wait 4");
        var shown = run.Show(Glass);
        Assert.Contains("temperatureText  \"t\\n54°\"", shown);
        Assert.Contains("vText  \"V\\n240\"", shown);
    }

    [Fact]
    public void TestTubeMassSetsHowItFloatsAndTheWaterItDisplaces()
    {
        using var run = Run.Lab(5);
        Place(run, "Мірний циліндр");                     // 200 ml of water
        Place(run, "Пробірка");
        run.Do("key Space", "wait 0.5", "click " + Cylinder + Run.Menu,
            $"set {Cylinder}{Run.Menu}/Actions(Clone)/ActionSlider(Clone)/Slider 16", "wait 2");
        Assert.Contains("vText  \"V\\n216\"", run.Show(Cylinder));
        var tube = Player.Resolve(Cylinder + "/Childs/mdl_inv_024(Clone)").GetComponent<TestTube>();
        Assert.Equal(0.125f, tube.transform.localPosition.y, 3);
        Assert.Contains("[shapes 25]", run.Show(Cylinder + "/Childs/mdl_inv_024(Clone)"));
    }

    [Fact]
    public void PsychrometerColumnsRiseAndTheSyringeCountsItsDrops()
    {
        using var run = Run.Lab(27);
        Place(run, "Психрометр");
        Place(run, "Шприц", "600 540");
        Place(run, "Склянка", "1300 540");
        run.Do("key Space");
        Act(run, "DynamicRoot/mdl_inv_041(Clone)");      // draw 20 drops
        Act(run, "DynamicRoot/mdl_inv_041(Clone)", wait: 10.5f);
        Assert.Contains("_text  \"20\"", run.Show("DynamicRoot/mdl_inv_041(Clone)"));
        Assert.Equal(20, run.Show().Split('\n').Count(l => l.StartsWith("Drop(Clone)")));
        var columns = run.Show("DynamicRoot/mdl_inv_042(Clone)");
        Assert.Contains("[mat2 _DisplacementY=0.795]", columns);          // dry
        Assert.Contains("[mat11 _DisplacementY=0.695]", columns);         // wet
    }

    [Fact]
    public void ConnectedWaterTubesAreBroughtTogetherFilledAndKeepOneLevel()
    {
        const string stand = "DynamicRoot/mdl_inv_005(Clone)";
        using var run = Run.Lab(27);
        Place(run, "Трубка з водою", "600 540");
        Assert.DoesNotContain("mdl_inv_039", run.Show("DynamicRoot"));      // not on the bare table
        Place(run, "Штатив");
        Place(run, "Штатив", "1300 540");
        Place(run, "Трубка з водою", "960 600");
        Assert.DoesNotContain("Notification", run.Show(stand + "[0]"));     // alone, no partner yet
        Place(run, "Трубка з водою", "1300 600");
        const string note = stand + "[0]/Childs/mdl_inv_039(Clone)/Notification";
        run.Do("click " + note, "wait 3");               // the tubes go up, the stands together
        Assert.Contains("Body  @ (1.09, 1.00, -0.40)", run.Show(stand + "[0]"));
        Assert.Contains("Body  @ (1.09, 1.38, -0.00)", run.Show(stand + "[1]/Childs"));   // the other tube went up too
        run.Do("click " + note, "wait 3", "click " + note, "wait 1");   // water in, then the bung
        Assert.Contains("Bung  @", run.Show(stand + "[0]"));
        Assert.Equal(2, run.Show("DynamicRoot").Split("[shapes 50]").Length - 1);   // the water in both tubes at one level
    }

    [Fact]
    public void RaisingTheOpenTubePushesWaterIntoTheClosedOne()
    {
        const string clip = "DynamicRoot/mdl_inv_007(Clone)/Childs/mdl_inv_006(Clone)";
        using var run = Run.Lab(27);
        Place(run, "Подвійний штатив");
        Place(run, "Подвійна лапка штатива", Run.ScreenAt(Player.Resolve("DynamicRoot/mdl_inv_007(Clone)").transform.position + new Vector3(0f, 0.4f, -0.04f)));
        var jaws = Player.Resolve(clip + "/Childs").transform;
        Place(run, "Закрита трубка", Run.ScreenAt(jaws.GetChild(0).position + new Vector3(0f, 0f, -0.03f)));
        Place(run, "Закрита трубка", Run.ScreenAt(jaws.GetChild(1).position + new Vector3(0f, 0f, -0.03f)));
        string left = clip + "/Childs/mdl_inv_104[0]/Childs/mdl_inv_040(Clone)", right = clip + "/Childs/mdl_inv_104[1]/Childs/mdl_inv_040(Clone)";
        run.Do("key Space", "wait 0.5");
        Act(run, left);                                  // connect
        Act(run, right);                                 // water in both
        Act(run, left);                                  // close: an air column 72 mm high
        Assert.Contains("Text  \"72 мм\"", run.Show(left + "/Line"));
        Assert.Contains("Text  \"0.15 м\"", run.Show(left + "/TestRay"));
        var baked = Player.Resolve(left + "/collider_1").GetComponent<MeshCollider>().sharedMesh;
        run.Do("wait 0.1");
        Assert.True(baked == null);                      // the water's collider mesh of a frame before is let go
        run.Do("click " + right + Run.Menu, $"set {right}{Run.Menu}/Actions(Clone)/ActionSlider(Clone)/Slider -5", "wait 2");
        Assert.Contains("Text  \"53 мм\"", run.Show(left + "/Line"));       // 60 of 100 of the water in the closed tube
        Assert.Contains("Text  \"0.13 м\"", run.Show(left + "/TestRay"));
        Assert.Contains("Text  \"10 мм\"", run.Show(right + "/Line2"));     // the open tube's level 1 cm above it
    }

    // Heat balance: a solid first takes its heat of fusion; too little heat leaves the mix at 0°.
    [Fact]
    public void IceThatTakesMoreHeatThanTheWaterHasLeavesTheMixAtZero()
    {
        var water = new Matter(10, 0.1);
        water.MixWith(new Matter(0, 0.1, 1000, Matter.Phases.Solid));
        Assert.Equal(0, water.Temperature);
        Assert.Equal(0.2, water.Volume, 6);
    }

    // A container keeps what it holds, poured in part or whole, within its own volume.
    [Fact]
    public void PouringPartKeepsTheSourceTemperatureAndTheTargetCapsItsVolume()
    {
        var glass = SharpMoleculae.Container.Container.Empty(0.25);
        glass.FillWith(new Matter(80, 0.2));
        var cup = SharpMoleculae.Container.Container.Empty(0.15);
        cup.FillWith(new Matter(20, 0.1));
        glass.PourTo(cup, 0.1);
        Assert.Equal(80, glass.Matter.Temperature, 6);
        Assert.Equal(0.1, glass.Matter.Volume, 6);
        Assert.Equal(50, cup.Matter.Temperature, 6);
        Assert.Equal(0.15, cup.Matter.Volume, 6);
        var jug = SharpMoleculae.Container.Container.Empty(0.25);
        glass.PourTo(jug, 0.04);                          // into an empty one: that part only
        Assert.NotSame(glass.Matter, jug.Matter);
        Assert.Equal(0.06, glass.Matter.Volume, 6);
        Assert.Equal(0.04, jug.Matter.Volume, 6);
        Assert.Equal(80, jug.Matter.Temperature, 6);
    }

    // Ice melts in hot water and cools it; the body put into the empty calorimeter first counts
    // once in the water poured in after it.
    [Fact]
    public void IceCubesMeltInHotWaterPouredOverABodyAndCoolIt()
    {
        using var run = Run.Lab(10);
        Place(run, "Калориметр");
        Place(run, "Склянка", "1300 540");
        Place(run, "Металевий циліндр");
        Place(run, "Термометр");
        run.Do("key Space", "wait 0.5");
        Act(run, Calorimeter);                           // 250 ml at 84° and the body's 40 ml
        Assert.Contains("vText  \"V\\n290\"", run.Show(Calorimeter));
        Act(run, Glass, wait: 4f);                       // 30 cubes of ice
        Assert.Equal(30, Player.Resolve(Glass + "/Childs").transform.childCount);
        Act(run, Calorimeter, wait: 6f);                 // one cube moved over: 36 ml more; it melts
        var shown = run.Show(Calorimeter);
        Assert.Contains("vText  \"V\\n326\"", shown);
        Assert.Contains("temperatureText  \"t\\n66°\"", shown);
        Assert.Equal(29, Player.Resolve(Glass + "/Childs").transform.childCount);
        Assert.Null(Player.Resolve("mdl_inv_022(Clone)"));      // the melted cube is gone
    }
}
