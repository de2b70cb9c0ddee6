/*
 * Builds mechanics and optics setups in experiment labs by dragging inventory items to world
 * points turned into screen points. It then runs the simulation with Space and compares the texts,
 * joints, velocities and material values the item classes produce with values the tests compute.
 * Private members are reached by reflection with the Private flags, both to call handlers such as
 * KinematicSphere.OnCollisionEnter and to read fields. The helpers depend on earlier placements: a
 * clip is aimed at the stand found at its path, Aside at an existing clip, and OnBench at the
 * bench at Bench.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Default;
using UnityEngine;
using Xunit;

// Mechanics and optics in the lab test start (`Lab N`): items set up on stands, clips, the board
// and the optical bench, run, and the readings their classes compute. Motion the engine's physics
// would make is done here as it would happen (the ball moved, the landing sent).
public class MechanicsTests
{
    /// <summary>
    /// Stand resolves to the first stand of that name. Appending "[1]" to a path, as done for
    /// stand2 below, picks the second sibling.
    /// </summary>
    private const string Stand = "DynamicRoot/mdl_inv_005(Clone)";
    private const string Clip = Stand + "/Childs/mdl_inv_001(Clone)";
    private const string Bench = "DynamicRoot/mdl_inv_012(Clone)";
    /// <summary>
    /// These flags select the non-public instance members that the tests read or call by
    /// reflection.
    /// </summary>
    private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    private static Transform Find(string path) => Player.Resolve(path).transform;

    private static T Get<T>(string path) where T : Component => Find(path).GetComponent<T>();

    // Drags inventory item [index] (mechanics: 0 clip, 1 spring, 2 weight 100 g, 3 stand, 7 spring
    // balance, 11 lever mount, 13 trench, 14 curved trench, 15 weight 50 g, 16 board, 17 ball,
    // 18 ball holder, 20 launcher; optics: 0 laser, 1 light, 2 grating, 3 lens, 4 bench, 5 prism,
    // 6 screen, 7 picture, 9 rotating table) to the world point and drops it.
    private static void Place(Run run, int index, Vector3 at) => run.Place(index, Run.ScreenAt(at));

    // A stand at x, a clip on its rod at this height above its foot; a held item is dropped 0.1 aside.
    private static void StandAndClip(Run run, float x, float height, string stand = Stand)
    {
        // The stand goes on the table top at y 1. The clip is dropped on its rod, height above the
        // stand's position and 0.04 towards −z.
        Place(run, 3, new Vector3(x, 1f, 0f));
        Place(run, 0, Find(stand).position + new Vector3(0f, height, -0.04f));
    }

    /// <summary>
    /// This point is 0.1 along x and 0.03 towards −z from the clip, where an item dropped is taken
    /// by that clip.
    /// </summary>
    private static Vector3 Aside(string clip) => Find(clip).position + new Vector3(0.1f, 0f, -0.03f);

    /// <summary>
    /// x runs along the bench in its local space, and TransformPoint turns that point into world
    /// space, so a moved or turned bench still works.
    /// </summary>
    private static void OnBench(Run run, int index, float x) => Place(run, index, Find(Bench).TransformPoint(new Vector3(x, 0.04f, -0.05f)));

    private static string Text(string path) => Get<UnityEngine.UI.Text>(path).text;

    /// <summary>
    /// The invariant culture keeps '.' as the decimal mark, matching the texts the items write.
    /// </summary>
    private static string F(float value, string format) => value.ToString(format, CultureInfo.InvariantCulture);

    [Fact]
    public void TrenchTakesTheClipsAngleAndItsHelperFollowsTheBallUntilItLands()
    {
        using var run = Run.Lab(18);
        StandAndClip(run, -0.8f, 0.3f);
        Place(run, 13, Aside(Clip));
        const string trench = Clip + "/Childs/mdl_inv_053(Clone)";
        // The test takes the clip's height above 0.975 as the sine of the trench's angle. For
        // example, a clip at y 1.275 gives a sine of 0.3 and an angle of 17.46°.
        var angle = Mathf.Asin(Find(Clip).position.y - 0.975f) * Mathf.Rad2Deg;
        Assert.Equal(angle, DirectTrench.Angle, 3);
        Assert.Equal(angle, Find(trench).localEulerAngles.z, 2);
        Assert.Equal(17f, Find(Clip + "/_part2").localEulerAngles.y, 2);      // the jaws open for a trench
        // The ball is put 0.3 along the trench in the trench's own space, so it lands on the
        // trench.
        Place(run, 17, Find(trench).TransformPoint(new Vector3(0.3f, 0.04f, -0.03f)));

        run.Do("key Space", "wait 0.2");
        Assert.Equal("0.04 м", Text(trench + "/_helper/_txtDistance"));       // from the start mark
        Assert.Contains("Name  \"Лапка штатива\"", run.Show(Stand + "/_helper")); // the clip's name in the chosen language
        var ball = Find("DynamicRoot/mdl_inv_093(Clone)");
        var start = Find(trench + "/_helper/_axis1").position;
        // The ball is moved by hand, and after 0.1 s the text must follow its distance from
        // _axis1, rounded to two decimals, followed by " м".
        ball.position += new Vector3(-0.3f, -0.1f, 0f);
        run.Do("wait 0.1");
        Assert.Equal(F(Vector3.Distance(ball.position, start), "0.00") + " м", Text(trench + "/_helper/_txtDistance"));

        // The landing is simulated by calling the private OnCollisionEnter with a Collision built
        // from the Table's collider; the stopwatch then has two children.
        typeof(KinematicSphere).GetMethod("OnCollisionEnter", Private)
            .Invoke(ball.GetComponent<KinematicSphere>(), new object[] { new Collision(Get<Collider>("Table")) });
        run.Do("wait 0.1");
        Assert.Equal(2, Find("LabCanvas/Stopwatch").childCount);               // the landing pinned the time
    }

    [Fact]
    public void CurvedTrenchClipKeepsItsLimitAndTheHelperMeasuresTheFlight()
    {
        using var run = Run.Lab(3);
        StandAndClip(run, -0.8f, 0.4f);
        Place(run, 14, Aside(Clip));
        const string trench = Clip + "/Childs/mdl_inv_055(Clone)";
        Place(run, 17, Find(trench).TransformPoint(new Vector3(0f, 0.15f, -0.03f)));
        run.Do("click " + Clip);
        var handle = Find("Gizmo/Handles/y").position;
        // The y handle is dragged 0.3 down and the clip is then deselected. It stops at local y
        // 0.266 rather than following the drag.
        run.Do("mouse " + Run.ScreenAt(handle), "down", "mouse " + Run.ScreenAt(handle + Vector3.down * 0.3f), "up", "wait 0.1",
            "mouse 300 300", "down", "up");
        Assert.Equal(0.266f, Find(Clip).localPosition.y, 3);                   // no lower with a curved trench

        run.Do("key Space", "wait 0.1");
        var lip = Find(trench + "/_helper").position;
        // The ball is put 0.2 to the side of and 0.15 below the helper's lip, and the axis texts
        // show those two distances.
        Find("DynamicRoot/mdl_inv_093(Clone)").position = lip + new Vector3(-0.2f, -0.15f, 0f);
        run.Do("wait 0.1");
        Assert.Equal("0.20 м", Text(trench + "/_helper/_txtAxisX"));
        Assert.Equal("0.15 м", Text(trench + "/_helper/_txtAxisY"));
    }

    [Fact]
    public void LauncherAngleTypedOrDraggedTurnsTheGunAndTheShotIsPushedAlongIt()
    {
        using var run = Run.Lab(3);
        Place(run, 3, new Vector3(-0.8f, 1f, 0f));
        Place(run, 20, Find(Stand).position + new Vector3(0f, 0.3f, -0.04f));
        const string mount = Stand + "/Childs/mdl_inv_104(Clone)";
        const string rotator = mount + "/_helper/Control/Panel/Circle/Rotator";
        var gun = Find(mount + "/Childs/mdl_inv_103");
        // The typed 10 is raised to 25, so the Circle fill is 25/360 ≈ 0.07 and the gun's z is 360
        // − 25 = 335. A typed 40 gives 320.
        run.Do("type " + rotator + "/Angle 10");
        Assert.Contains("Circle  [fill 0.07]", run.Show(mount));               // the lowest launch angle is 25
        Assert.Equal(335f, gun.localEulerAngles.z, 2);
        run.Do("type " + rotator + "/Angle 40");
        Assert.Equal(320f, gun.localEulerAngles.z, 2);
        var c = Find(rotator).position;
        // Dragging the rotator upward raises the angle past 40; the gun's z is 360 minus it and
        // the Circle's z equals it, both to the whole degree.
        run.Do("mouse " + Run.ScreenAt(c), "drag " + rotator, "mouse " + Run.ScreenAt(c + Vector3.up * 0.05f),
            "mouse " + Run.ScreenAt(c + Vector3.up * 0.1f), "drop");
        var angle = float.Parse(Get<UnityEngine.UI.InputField>(rotator + "/Angle").text, CultureInfo.InvariantCulture);
        Assert.True(angle > 40f);
        Assert.Equal(360f - angle, gun.localEulerAngles.z, 0);
        Assert.Equal(angle, Find(mount + "/_helper/Control/Panel/Circle").localEulerAngles.z, 0);

        run.Do("key Space", "wait 0.1");
        var ball = Get<Rigidbody>("DynamicRoot/mdl_inv_093");
        Assert.False(ball.isKinematic);
        // The speed after one fixed step must lie between 39 and 41, divided by 0.15 and times
        // fixedDeltaTime. With a step of 0.02 that is 5.2 to about 5.47.
        Assert.InRange(ball.velocity.magnitude, 39f / 0.15f * Time.fixedDeltaTime, 41f / 0.15f * Time.fixedDeltaTime);
        // atan2(vy, −vx) equal to the angle means the shot rises along the gun towards negative x.
        Assert.Equal(angle, Mathf.Atan2(ball.velocity.y, -ball.velocity.x) * Mathf.Rad2Deg, 0);
    }

    [Fact]
    public void WeightOnTheSpringGetsItsSpringJointAndTheExtensionIsShown()
    {
        using var run = Run.Lab(3);
        StandAndClip(run, -0.8f, 0.45f);
        Place(run, 1, Aside(Clip));
        const string spring = Clip + "/Childs/mdl_inv_002(Clone)";
        Place(run, 2, Find(spring).position + new Vector3(0f, -0.05f, -0.015f));
        // A weight left on the table, hung on nothing, must not raise an exception when the run
        // sets up the joints.
        Place(run, 15, new Vector3(0.5f, 1f, 0f));                             // a weight standing on the table
        var thrown = new List<string>();
        // The callback gathers only the Exception-type log messages, and it is removed again right
        // after the start.
        Application.LogCallback keep = (text, stack, type) => { if (type == LogType.Exception) thrown.Add(text); };
        Application.logMessageReceived += keep;
        run.Do("key Space", "wait 0.1");
        Application.logMessageReceived -= keep;
        Assert.Empty(thrown);
        var weight = Find("DynamicRoot/mdl_inv_003(Clone)");
        var joint = weight.GetComponent<SpringJoint>();
        // The tuple compares the spring, the damper and the connected body in one assertion.
        Assert.Equal((20f, 2f, Find(Clip).GetComponent<Rigidbody>()), (joint.spring, joint.damper, joint.connectedBody));

        var hook = Find(spring + "/Connectors/Connector0").position.y;
        // The 0.05 pull shows as 0.05 м, and blend shape 0 is the hook-to-weight gap times 400, so
        // a 0.1 gap gives 40.
        weight.position += Vector3.down * 0.05f;                               // the spring stretches
        run.Do("wait 0.1");
        Assert.Equal("0.05 м", Text(spring + "/_helper/_txtAxisY"));
        Assert.Equal((hook - weight.position.y) * 400f, Find(spring).GetComponentInChildren<SkinnedMeshRenderer>().GetBlendShapeWeight(0), 2);
    }

    [Fact]
    public void SpringLaunchedBallStretchesTheSpringAndIsReleasedWithItsImpulse()
    {
        using var run = Run.Lab(2);
        StandAndClip(run, -0.8f, 0.3f);
        Place(run, 1, Aside(Clip));
        // The ball belongs to the second stand's clip, found with "[1]", while the spring is on
        // the first stand.
        const string stand2 = Stand + "[1]", ball = stand2 + "/Childs/mdl_inv_001(Clone)/Childs/mdl_inv_094(Clone)";
        StandAndClip(run, 0.8f, 0.3f, stand2);
        Place(run, 18, Aside(stand2 + "/Childs/mdl_inv_001(Clone)"));
        // After the run starts, the ball's first two action buttons are pressed, each from a
        // freshly opened menu. After 3 s, the first spring's helper shows the stretch and the
        // force.
        run.Do("key Space", "wait 0.1", "click " + ball + Run.Menu, "click " + ball + Run.Actions + "ActionButton(Clone)[0]",
            "click " + ball + Run.Menu, "click " + ball + Run.Actions + "ActionButton(Clone)[1]", "wait 3");
        Assert.Contains("\"0.0458 м\\n2.02 Н\"", (run.Show(Stand + "[0]/Childs/mdl_inv_001(Clone)/Childs/mdl_inv_002(Clone)/_helper")));
        var rope = Get<LineRenderer>(ball);
        Assert.InRange(rope.GetPosition(0).y - rope.GetPosition(5).y, 0.01f, 0.015f);  // the tied rope hangs 1.2 cm in the middle
        Assert.Equal(RenderMode.WorldSpace, Get<Canvas>("HelperMassCanvas").renderMode);  // the mass label stands at the ball

        // Button [2] releases the ball at 0.068 / 0.043 ≈ 1.581, checked to three decimals.
        run.Do("click " + ball + Run.Menu, "click " + ball + Run.Actions + "ActionButton(Clone)[2]", "wait 0.1");
        var body = Get<Rigidbody>("DynamicRoot/mdl_inv_094(Clone)");
        Assert.Equal(0.068f / 0.043f, body.velocity.magnitude, 3);
        var start = Find(stand2 + "/Childs/mdl_inv_001(Clone)/Connectors/Connector0").position;
        body.transform.position += new Vector3(-0.3f, -0.2f, 0f);                       // in flight
        run.Do("wait 0.1");
        // The flight distance is measured in the x–z plane from the second clip's Connector0, so
        // height is left out.
        var flown = Vector2.Distance(new Vector2(start.x, start.z), new Vector2(body.transform.position.x, body.transform.position.z));
        Assert.Equal(F(flown, "0.00") + " м", Text("DynamicRoot/_helper/Root/_axisY/_txtAxisY"));
        Assert.Contains("DistanceRuler", run.Show("DynamicRoot"));
    }


    [Fact]
    public void PendulumLengthMovesItsPivotAndStartHingesAndPushesIt()
    {
        using var run = Run.Lab(3);
        StandAndClip(run, -0.8f, 0.5f);
        Place(run, 18, Find(Clip).position + new Vector3(0.05f, 0f, -0.03f));
        const string ball = Clip + "/Childs/mdl_inv_094(Clone)";
        run.Do("key Space", "wait 0.1", "click " + ball + Run.Menu);
        // Before any change, the pendulum's length reads 0.30 м.
        Assert.Equal("0.30 м", Text(ball + "/_helper/Root/_axisY/_txtAxisY"));
        // Setting the slider to 0.2 shortens the length, so the ball then hangs 0.2 below the
        // clip's Connector0.
        run.Do("set " + ball + Run.Actions + "ActionSlider(Clone)/Slider 0.2", "wait 0.1");
        Assert.Equal("0.20 м", Text(ball + "/_helper/Root/_axisY/_txtAxisY"));
        Assert.Equal(Find(Clip + "/Connectors/Connector0").position.y - 0.2f, Find(ball).position.y, 3);

        // The start button adds a HingeJoint anchored 0.2 above the ball about x and connected to
        // the clip. It then pushes the ball along forward at 10 × fixedDeltaTime, which is 0.2 for
        // a step of 0.02.
        run.Do("click " + ball + Run.Actions + "ActionButton(Clone)", "wait 0.1");
        var hinge = Get<HingeJoint>(ball);
        Assert.Equal((new Vector3(0f, 0.2f, 0f), Vector3.right, Get<Rigidbody>(Clip)), (hinge.anchor, hinge.axis, hinge.connectedBody));
        Assert.Equal(10f * Time.fixedDeltaTime, Vector3.Dot(Get<Rigidbody>(ball).velocity, Find(ball).forward), 4);
    }

    [Fact]
    public void LeverGetsItsRingsAndJointsOnRun()
    {
        using var run = Run.Lab(3);
        Place(run, 3, new Vector3(-0.8f, 1f, 0f));
        Place(run, 11, Find(Stand).position + new Vector3(0f, 0.3f, -0.04f));
        // The lever has four rings under its Childs. The weights are put on rings 1 and 2,
        // slightly towards −z.
        var rings = Find(Stand + "/Childs/mdl_inv_032(Clone)/Childs/mdl_inv_031/Childs");
        Assert.Equal(4, rings.childCount);
        Place(run, 2, rings.GetChild(1).position + new Vector3(0f, 0f, -0.01f));
        Place(run, 15, rings.GetChild(2).position + new Vector3(0f, 0f, -0.01f));

        run.Do("key Space", "wait 0.1");
        // On run the lever hinges to its mount about z, with limits of −80 to 80.
        var lever = Get<HingeJoint>("DynamicRoot/mdl_inv_031");
        Assert.Equal((Get<Rigidbody>(Stand + "/Childs/mdl_inv_032(Clone)"), Vector3.forward, true, -80f, 80f),
            (lever.connectedBody, lever.axis, lever.useLimits, lever.limits.min, lever.limits.max));
        // Every LeverRing gets a FixedJoint to the lever, and every MechanicWeight a HingeJoint to
        // it.
        foreach (var ring in UnityEngine.Object.FindObjectsOfType<LeverRing>())
            Assert.Equal(lever.GetComponent<Rigidbody>(), ring.GetComponent<FixedJoint>().connectedBody);
        foreach (var weight in UnityEngine.Object.FindObjectsOfType<MechanicWeight>())
            Assert.Equal(lever.GetComponent<Rigidbody>(), weight.GetComponent<HingeJoint>().connectedBody);
    }

    [Fact]
    public void SpringBalanceReadsTheWeightInAirAndLessInEachLiquid()
    {
        using var run = Run.Lab(4);
        StandAndClip(run, -0.8f, 0.31f);                                       // the weight hangs 1.07..1.08 high
        Place(run, 7, Aside(Clip));
        const string meter = Clip + "/Childs/mdl_inv_018(Clone)", glass = "DynamicRoot/mdl_inv_037(Clone)";
        Place(run, 2, Find(meter).position + new Vector3(0f, -0.08f, -0.01f));
        run.Do("key Space", "wait 0.2");
        // In air the balance reads 1.500 Н, and the weight's SpringJoint anchor sits at y 0.1605.
        Assert.Equal("1.500 Н", Text(meter + "/helper/Value"));
        Assert.Equal(0.1605f, Get<SpringJoint>("DynamicRoot/mdl_inv_003(Clone)").anchor.y, 4);

        // The run is stopped before item 12 is placed under the weight; its path is glass.
        run.Do(Run.Stop);
        var under = new Vector3(-0.7f, 1f, 0.05f);                             // the weight hangs into the glass
        Place(run, 12, under);
        Assert.True(Vector3.Distance(under, Find(glass).position) < 0.01f);
        // Opening the glass's menu shows a V label with 220.
        run.Do("key Space", "wait 0.6", "click " + glass + Run.Menu);
        Assert.Equal("1.206 Н", Text(meter + "/helper/Value"));                // water: 1.5 - 0.294
        Assert.Contains("V\\n220", run.Show(glass));
        var readings = new List<string>();
        // Buttons 1 to 3 each change the liquid, and the menu is opened again after each choice to
        // read the next value.
        for (var i = 1; i < 4; i++)
        {
            run.Do("click " + glass + Run.Actions + $"ActionButton(Clone)[{i}]", "wait 0.1", "click " + glass + Run.Menu);
            readings.Add(Text(meter + "/helper/Value"));
        }
        Assert.Equal(new[] { "1.235 Н", "1.227 Н", "1.265 Н" }, readings);    // kerosene, oil, alcohol
    }

    [Fact]
    public void BalanceOnTheBoardMeasuresByTheBoardsHeightAndSlidesUpIt()
    {
        using var run = Run.Lab(3);
        StandAndClip(run, -0.8f, 0.5f);
        Place(run, 7, Aside(Clip));
        Place(run, 15, Find(Clip + "/Childs/mdl_inv_018(Clone)").position + new Vector3(0f, -0.08f, -0.01f));
        Place(run, 0, Find(Stand).position + new Vector3(0f, 0.25f, -0.04f));
        const string clip = Stand + "/Childs/mdl_inv_001(Clone)[1]", board = clip + "/Childs/mdl_inv_092(Clone)";
        Place(run, 16, Aside(clip));
        Assert.Equal(50f, Find(clip + "/_part2").localEulerAngles.y, 2);      // the jaws open for the board
        // The clip's local height sets the final reading: height / 0.52 × 1.5600001 + 0.18. For
        // example, 0.26 gives 0.78 + 0.18 = 0.96.
        var height = Find(clip).localPosition.y;
        const string meter = board + "/Childs/mdl_inv_018(Clone)";
        // First the hanging balance's button is pressed, then the board balance's own button. The
        // reading 0.2 s later is still counting below the final value.
        run.Do("key Space", "wait 0.1", "click " + Clip + "/Childs/mdl_inv_018(Clone)" + Run.Menu,
            "click " + Clip + "/Childs/mdl_inv_018(Clone)" + Run.Actions + "ActionButton(Clone)", "wait 0.1",
            "click " + meter + Run.Menu, "click " + meter + Run.Actions + "ActionButton(Clone)", "wait 0.2");
        var counting = float.Parse(Text(meter + "/helper/Value"), CultureInfo.InvariantCulture);
        run.Do("wait 8");
        var value = height / 0.52f * 1.5600001f + 0.18f;
        Assert.InRange(counting, 0.01f, value - 0.01f);
        Assert.Equal(F(value, "0.00"), Text(meter + "/helper/Value"));
        // After 8 s the balance has slid up the board to local x 0.4 or more.
        Assert.True(Find(meter).localPosition.x >= 0.4f);
        // The height text is the sine of the board's z angle, with no space before the "м".
        Assert.Equal(F(Mathf.Sin(Find(board).localEulerAngles.z * Mathf.Deg2Rad), "0.00") + "м", Text(board + "/_helper/_txtHeight"));
        var block = Find(meter + "/_movingPart/mdl_inv_066(Clone)/Pivots/Pivot0").position;
        Assert.Equal(F(Vector3.Distance(block, Find(board + "/_helper/_axisY").position), "0.00") + "м", Text(board + "/_helper/_txtAxisY"));
    }

    [Fact]
    public void AquariumWavesRunTheTimerUntilAClick()
    {
        using var run = Run.Lab(21);
        Place(run, 5, new Vector3(0f, 1f, 0f));
        const string aquarium = "DynamicRoot/mdl_inv_043(Clone)";
        const string pause = "click LabUI/LabView/FooterPanel/Root/Simulation/Play";
        // While paused, the aquarium's button is pressed; the run then resumes, stops, starts
        // again, pauses and resumes.
        run.Do("key Space", "wait 0.1", pause, "click " + aquarium + Run.Menu, "click " + aquarium + Run.Actions + "ActionButton(Clone)", "key Space",
            Run.Stop, "key Space", "wait 0.1", pause, "key Space");
        Assert.Equal(1f, Time.timeScale);                                      // the float set in while paused does not keep the game paused
        run.Do("click " + aquarium + Run.Menu, "set " + aquarium + Run.Actions + "ActionSlider(Clone)/Slider 50");
        Assert.Equal(-0.1f, Find(aquarium + "/mdl_inv_008(Clone)").localPosition.x, 3); // 0.4 - 50 cm
        // The button starts the waves, and after 2 s the timer reads between 1.5 and 1.8.
        run.Do("click " + aquarium + Run.Actions + "ActionButton(Clone)", "wait 2");
        var time = Text(aquarium + "/_timer");
        Assert.InRange(float.Parse(time, CultureInfo.InvariantCulture), 1.5f, 1.8f); // 0.1 s steps from 0.2 s after the ball
        // The rendered dictionary of the SubstanceGraph is read by reflection from the aquarium's
        // _wavesMaterial, and its waveWay must lie between 0.17 and 0.19.
        var rendered = (Dictionary<string, float>)typeof(Substance.Game.SubstanceGraph).GetField("rendered", Private)
            .GetValue(UnityEngine.Object.FindObjectOfType<Aquarium>()._wavesMaterial);
        Assert.InRange(rendered["waveWay"], 0.17f, 0.19f);                     // rising over 10 s

        // A click on empty space stops the timer, so its text is the same one second later.
        run.Do("mouse 300 300", "down", "up");
        time = Text(aquarium + "/_timer");
        run.Do("wait 1");
        Assert.Equal(time, Text(aquarium + "/_timer"));
    }

    [Fact]
    public void LaserBendsInThePrismTurnedByTheRotatingTable()
    {
        using var run = Run.Lab(34);
        Place(run, 4, new Vector3(0f, 1f, 0f));
        OnBench(run, 0, -0.3f);
        OnBench(run, 9, 0.25f);
        const string turntable = Bench + "/Childs/mdl_inv_102(Clone)/Childs/mdl_inv_101", prism = turntable + "/Childs/mdl_inv_013(Clone)";
        Place(run, 5, Find(turntable).TransformPoint(new Vector3(0f, 0.02f, -0.05f)));
        // Typing 30 turns the turntable, and the prism standing on it, to world y 360 − 30 = 330.
        run.Do("key Space", "type " + turntable + "/Helper/Control/Panel/Circle/Rotator/Angle 30", "wait 0.1");
        Assert.Equal(330f, Find(turntable).eulerAngles.y, 2);
        Assert.Equal(330f, Find(prism).eulerAngles.y, 2);

        // With the "0" format this gives the text "17".
        var refraction = Mathf.Asin(Mathf.Sin(30f * Mathf.Deg2Rad) / 1.7f) * 175f / Mathf.PI;  // 16.6
        var shown = run.Show(prism + "/helper");
        Assert.Contains("_txtIncidence  \"30\"", shown);
        Assert.Contains($"_txtRefraction  \"{F(refraction, "0")}\"", shown);
        var line = Get<LineRenderer>(Bench + "/Childs/mdl_inv_004(Clone)");
        Assert.Equal(4, line.positionCount);                                    // bent in the glass
        // A z component in the last segment means the ray leaving the prism is turned off the
        // bench's line.
        Assert.NotEqual(0f, (line.GetPosition(3) - line.GetPosition(2)).z, 2);
    }

    [Fact]
    public void LensBlurFollowsTheThinLensDistanceAndTheLightAndPictureGlow()
    {
        using var run = Run.Lab(17);
        Place(run, 4, new Vector3(0f, 1f, 0f));
        OnBench(run, 1, -0.4f);
        OnBench(run, 3, -0.2f);
        OnBench(run, 6, 0.1f);
        OnBench(run, 7, 0.35f);
        run.Do("key Space", "wait 0.1");
        var lens = UnityEngine.Object.FindObjectOfType<OpticLens>();
        var light = UnityEngine.Object.FindObjectOfType<OpticLight>();
        // The lens's Focal is read by reflection from its private _lensSettings.
        var focal = ((LensSettings)typeof(OpticLens).GetField("_lensSettings", Private).GetValue(lens)).Focal;
        var screen = Vector3.Distance(lens.transform.position, UnityEngine.Object.FindObjectOfType<OpticScreen>().transform.position);
        var target = Vector3.Distance(lens.transform.position, light.transform.position);
        var shown = run.Show(Bench);
        // Solving the thin-lens equation for the object distance that images onto the screen gives
        // f·screen/(screen − f). With f 0.1, screen 0.3 and the light 0.2 away, the blur is 0.2 −
        // 0.15 = 0.05.
        Assert.Contains($"[mat1 _BlurAmount={F(target - focal * screen / (screen - focal), "0.###")}]", shown);
        // The lens camera's field of view is 2·atan(0.1 / screen) in degrees.
        Assert.Equal(Mathf.Atan2(0.1f, screen) * Mathf.Rad2Deg * 2f, lens.GetComponentInChildren<Camera>().fieldOfView, 3);

        Assert.Contains("[light 0.1 (1,1,1,1) range 10]", shown);
        Assert.Contains("[mat1 _EmissionColor=(3,3,3,3)]", shown);
        Assert.Contains("[mat3 _EmissionColor=(1,1,1,1)]", shown);       // the picture lit

        var view = UnityEngine.Object.FindObjectOfType<OpticScreen>().transform;
        // CamView is pressed during the Main view flight, and the camera still ends 0.5 in front
        // of the screen.
        run.Do("click LabUI/LabView/FooterPanel/Root/BoardView", "wait 3", "click LabUI/LabView/FooterPanel/Root/MainView",
            "click InventoryActionsSimModePanel(Clone)/Root/CamView/Button", "wait 4");                   // the screen's view during the Main one
        Assert.True(Vector3.Distance(view.position + view.forward * 0.5f, Camera.main.transform.position) < 0.01f);
        Assert.True(UnityEngine.Object.FindObjectOfType<ExtendCamera>().IsEnable);       // the camera is the user's again
        run.Do(Run.Stop);
        // Stopping the run turns the picture's emission off.
        Assert.Contains("[mat3 _EmissionColor=(0,0,0,1)]", run.Show(Bench));
    }

    [Fact]
    public void DiffractionPatternScaleFollowsTheGratingScreenDistance()
    {
        using var run = Run.Lab(33);
        Place(run, 4, new Vector3(0f, 1f, 0f));
        OnBench(run, 0, -0.4f);
        OnBench(run, 2, -0.2f);
        OnBench(run, 6, 0.3f);
        Assert.Contains("Body  @ (0.00, 1.04, -0.00)", run.Show(Bench + "/Childs/mdl_inv_010(Clone)")); // on the bench's top, in the beam
        run.Do("key Space", "wait 0.1");
        var screen = UnityEngine.Object.FindObjectOfType<OpticScreen>();
        var h = Vector3.Distance(screen.transform.position, Find(Bench + "/Childs/mdl_inv_010(Clone)").position);
        // u = 0.95 / (10h) + 0.1h. For example, h 0.5 gives 0.19 + 0.05 = 0.24 and an offset of (1
        // − 0.24) / 2 = 0.38.
        var u = 0.95f / (h * 10f) + h * 0.1f;
        Assert.Contains($"[mat1 _BaseColor=(1,1,1,1) _DetailAlbedoMapScale=0.2 _DetailAlbedoMap=({F(u, "0.###")},1)+({F((1f - u) * 0.5f, "0.###")},0)]",
            run.Show(Bench));
    }
}
