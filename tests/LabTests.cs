/*
 * Drives the lab through a scripted Run and checks the results. Each test opens experiment 19 with
 * Run.Lab, or the Main scene, and sends input commands in order through Run.Do. It then reads the
 * scene either as the text dump from Run.Show or as live transforms and components found with
 * Player.Resolve. Each test owns its Run through a using declaration, so the Run is disposed when
 * the test ends. The "wait" steps give fades, camera flights and the simulation time to finish
 * before the assertions read the state.
 */
using System;
using Default;
using UnityEngine;
using Xunit;

// The lab (host scene LabTest, the `Lab N` start; and from Main through the demo): the inventory
// of the experiment's category, placing and attaching items, the gizmo, the simulation with its
// stopwatch and the item action menus, the camera, the cursor, and the control panel.
public class LabTests
{
    /// <summary>
    /// The inventory panel's path, used both as the parent of its ShowHide button and as the
    /// subtree whose dump shows whether its Root is off screen.
    /// </summary>
    private const string Panel = "LabUI/LabView/InventoryPanel";
    /// <summary>
    /// In a drag command, Item[n] picks the nth entry of the inventory, in the order listed for
    /// experiment 19 below.
    /// </summary>
    private const string Item = Run.Inventory;
    /// <summary>
    /// The "(Clone)" suffix is Unity's name for an instantiated copy, so this path resolves only
    /// after the coil has been placed.
    /// </summary>
    private const string Coil = "DynamicRoot/mdl_inv_050(Clone)";

    // Experiment 19 (electromagnetism): [0] coil, [1] iron core, [2] magnet, [3] compass.
    private static Run Lab(int experiment = 19) => Run.Lab(experiment);

    /// <summary>
    /// Returns the live Transform, so positions and angles can be compared numerically instead of
    /// through the rounded text of Show.
    /// </summary>
    private static Transform Find(string path) => Player.Resolve(path).transform;

    [Fact]
    public void LabShowsTheExperimentAndTheItemsOfItsCategory()
    {
        using var run = Lab();
        // The header must show the experiment's name in the lab's language, matched together with
        // its field name and spacing.
        Assert.Contains("ExperimentName  \"Електромагнітна індукція\"", run.Show("LabUI/LabView/HeaderPanel"));
        var items = run.Show(Panel);
        Assert.Contains("\"Котушка\"", items);
        Assert.Contains("\"Магніт\"", items);
        // The lens is missing because the panel lists only the items of the experiment's category.
        Assert.DoesNotContain("\"Лінза\"", items);
    }

    [Fact]
    public void InventoryPanelHidesAndShowsByItsButtonAndTabHidesIt()
    {
        using var run = Lab();
        // Each click toggles the panel, and the one-second wait lets its slide end before Show
        // reports where its Root is.
        run.Do("click " + Panel + "/ShowHide", "wait 1");
        Assert.Contains("Root  (off screen)", run.Show(Panel));
        run.Do("click " + Panel + "/ShowHide", "wait 1");
        Assert.DoesNotContain("(off screen)", run.Show(Panel));
        // Pressing Tab twice enters and leaves the overview, yet the panel stays hidden
        // afterwards, unlike after the ShowHide button.
        run.Do("key Tab", "wait 1", "key Tab", "wait 1");
        Assert.Contains("Root  (off screen)", run.Show(Panel));

        // The panel is shown again, then Space starts the run, which hides it, and a stop after
        // the fade leaves it hidden.
        run.Do("click " + Panel + "/ShowHide", "key Space", "wait 1", Run.Stop, "wait 1");
        Assert.Contains("Root  (off screen)", run.Show(Panel));                // the run hid it
        // Here the stop comes straight after Space with no wait, so it lands while the panel is
        // fading.
        run.Do("key Space", Run.Stop, "wait 1");
        Assert.Contains("ShowHide  <button>", run.Show(Panel));                // shown again by a stop during its fade
    }

    [Fact]
    public void ItemStandsOnTheTableOrIsRemovedWhereItCannotStand()
    {
        using var run = Lab();
        // When Place gets only an index, Run picks the drop point, and the coil's Box then stands
        // at y 1.00 on the table.
        run.Place(0);
        Assert.Contains("Box  @ (0.00, 1.00, ", run.Show(Coil));

        run.Place(1, "700 540");                                    // the core cannot stand on the table
        run.Place(3);                                               // the compass over the coil
        // Escape is pressed during the drag, before the drop; afterwards neither the core nor the
        // compass is in the scene, while the coil remains.
        run.Do("mouse 900 500", $"drag {Item}[3]", "mouse 700 540", "key Escape", "drop", "wait 0.2");
        var screen = run.Show();
        Assert.DoesNotContain("mdl_inv_051", screen);
        Assert.DoesNotContain("mdl_inv_054", screen);
        Assert.Contains("mdl_inv_050", screen);

        run.Do("mouse 900 500", $"drag {Item}[3]", "mouse 1010 540", "wait 0.1", "drop", "wait 0.2");   // beside the coil, the boxes overlapping
        Assert.DoesNotContain("mdl_inv_054", run.Show());
        // Dropped at 1300 540, clear of the coil, the compass stays.
        run.Place(3, "1300 540");
        Assert.Contains("mdl_inv_054", run.Show());
    }

    [Fact]
    public void ItemDroppedOnAnItemThatTakesItIsAttachedToIt()
    {
        using var run = Lab();
        run.Place(0);
        run.Place(1);
        // The core dropped on the coil becomes a child under the coil's Childs node.
        Assert.Contains("mdl_inv_051(Clone)", run.Show(Coil + "/Childs"));
        Assert.Empty(Find(Coil).GetComponent<ItemBase>().itemData.parentId);    // the core's parents are its own
    }

    [Fact]
    public void SelectedItemShowsTheGizmoWhoseHandlesMoveAndTurnIt()
    {
        using var run = Lab();
        run.Place(0);
        run.Do("click " + Coil);
        var gizmo = run.Show("Gizmo");
        Assert.Contains("x  @", gizmo);
        Assert.Contains("Delete  <button>", gizmo);

        // These are the screen points of the x handle and of a spot 0.5 further along world x. The
        // coil starts at x 0, so the drag should leave it at 0.5, checked to one decimal place.
        var handle = Run.ScreenAt(Find("Gizmo/Handles/x").position);
        var right = Run.ScreenAt(Find("Gizmo/Handles/x").position + Vector3.right * 0.5f);
        run.Do("mouse " + handle, "down", "mouse " + right, "up", "wait 0.1");
        Assert.Equal(0.5f, Find(Coil).position.x, 1);

        // The drag from the ry handle to an arbitrary screen point only has to turn the yaw away
        // from zero.
        run.Do("mouse " + Run.ScreenAt(Find("Gizmo/Handles/ry").position), "down", "mouse 700 700", "up", "wait 0.1");
        Assert.NotEqual(0f, Find(Coil).eulerAngles.y, 1);

        // A click on empty space deselects the coil and removes the gizmo.
        run.Do("mouse 300 300", "down", "up");
        Assert.DoesNotContain("Gizmo", run.Show());
    }

    [Fact]
    public void FocusMovesTheCameraPivotToTheItemAndDeleteRemovesIt()
    {
        using var run = Lab();
        // The coil is placed off centre so that Focus has to move CameraTarget to the coil's x.
        run.Place(0, "1300 600");
        var coil = Find(Coil).position;
        run.Do("click " + Coil, "click Gizmo/PopUp/Focus", "wait 1.5");
        Assert.Equal(coil.x, Find("CameraTarget").position.x, 2);

        run.Do("click LabUI/LabView/FooterPanel/Root/MainView", "wait 3", "click " + Coil, "click Gizmo/PopUp/Focus", "wait 1.5");
        Assert.Equal(coil.x, Find("CameraTarget").position.x, 2);       // the Main view flight has ended
        var camera = Find("LabCamera").position;
        // Holding and releasing Tab enters and leaves the overview. The drag with mouse button 1
        // must then still move the camera by more than half a unit.
        run.Do("hold Tab", "wait 2", "release Tab", "wait 2", "mouse 900 500", "down 1", "mouse 1000 500", "up 1", "wait 1");
        Assert.True(Vector3.Distance(camera, Find("LabCamera").position) > 0.5f);   // orbits after the overview

        run.Do("click " + Coil, "click Gizmo/PopUp/Delete", "wait 0.1");
        Assert.DoesNotContain("mdl_inv_050", run.Show());
    }

    [Fact]
    public void SimulationRunsPausesResumesAndStopsWithTheStopwatch()
    {
        using var run = Lab();
        run.Place(0);
        // After 1.5 s of running, the stopwatch's text is 0'1.
        run.Do("key Space", "wait 1.5");
        Assert.Contains("Time(Clone)  \"0'1\"", run.Show("LabCanvas"));
        Assert.True(SimulationManager.IsEnableSimulation);

        // The Play button pauses a running simulation, so the stopwatch stays at 0'1 through 2 s.
        // Space resumes it, and one more second gives 0'2.
        run.Do("click LabUI/LabView/FooterPanel/Root/Simulation/Play", "wait 2");
        var paused = run.Show("LabCanvas");
        Assert.Contains("Time(Clone)  \"0'1\"", paused);
        run.Do("key Space", "wait 1");
        Assert.Contains("Time(Clone)  \"0'2\"", run.Show("LabCanvas"));

        run.Do(Run.Stop, "wait 0.1");
        Assert.DoesNotContain("Stopwatch", run.Show("LabCanvas"));
        Assert.False(SimulationManager.IsEnableSimulation);
    }

    [Fact]
    public void ActionMenuButtonsSlidersAndTogglesReachTheItem()
    {
        using var run = Lab();
        run.Place(0);
        run.Place(1);
        run.Place(2);
        const string core = Coil + "/Childs/mdl_inv_051(Clone)", magnet = Coil + "/Childs/mdl_inv_052(Clone)";
        // An item's action menu is reached by appending Run.Menu to the item's path once the
        // simulation is running.
        run.Do("key Space", "wait 0.2", "click " + magnet + Run.Menu);
        Assert.Contains("ActionToggle(Clone)  [ ] <toggle>", run.Show(magnet));

        // The magnet's first button moves it into the coil, which is local x 0 in the coil's
        // Childs space.
        run.Do("click " + magnet + Run.Menu + "/Actions(Clone)/ActionButton(Clone)[0]", "wait 1");
        Assert.Equal(0f, Find(magnet).localPosition.x, 2);              // moved into the coil
        // The menu is opened again before the toggle is set.
        run.Do("click " + magnet + Run.Menu, "set " + magnet + Run.Menu + "/Actions(Clone)/ActionToggle(Clone) on");
        Assert.Equal(180f, Find(magnet).localEulerAngles.y, 1);          // turned round

        // The core's slider sets the core's local x directly, to 0.05 here.
        run.Do("click " + core + Run.Menu, "set " + core + Run.Menu + "/Actions(Clone)/ActionSlider(Clone)/Slider 0.05");
        Assert.Equal(0.05f, Find(core).localPosition.x, 3);
        Assert.Contains("\"0.1 \"", run.Show(core + Run.Menu));
    }

    [Fact]
    public void CameraOrbitsPansZoomsFliesToViewsAndToTheOverview()
    {
        using var run = Lab();
        var camera = Find("LabCamera");
        var start = camera.position;
        // After a pan with D, the Main view flight brings the camera back within 0.01 of where it
        // started.
        run.Do("hold D", "wait 0.5", "release D", "wait 1", "click LabUI/LabView/FooterPanel/Root/MainView", "wait 3");
        Assert.True(Vector3.Distance(start, camera.position) < 0.01f);   // the Main view after a pan
        // A drag with mouse button 1 orbits the camera about the target, which moves it more than
        // half a unit towards negative x.
        run.Do("mouse 900 500", "down 1", "mouse 1000 500", "up 1", "wait 1");
        Assert.True(camera.position.x < start.x - 0.5f);                // orbited about the target

        run.Do("hold D", "wait 0.5", "release D", "wait 0.5");
        Assert.True(Find("CameraTarget").position.x < -0.1f);           // panned

        // A scroll of 0.2 shortens the distance between the camera and the target by 1, checked to
        // one decimal place.
        var distance = Vector3.Distance(camera.position, Find("CameraTarget").position);
        run.Do("scroll 0.2", "wait 1");
        Assert.Equal(distance - 1f, Vector3.Distance(camera.position, Find("CameraTarget").position), 1);

        // The Board view places the camera at (0, 2, 1).
        run.Do("click LabUI/LabView/FooterPanel/Root/BoardView", "wait 3");
        Assert.True(Vector3.Distance(new Vector3(0f, 2f, 1f), camera.position) < 0.01f);

        // Holding Tab flies the camera to the Overview transform, and releasing it flies the
        // camera back to the view it left, here Board.
        run.Do("hold Tab", "wait 2");
        Assert.True(Vector3.Distance(Find("Overview").position, camera.position) < 0.01f);
        run.Do("release Tab", "wait 2");
        Assert.True(Vector3.Distance(new Vector3(0f, 2f, 1f), camera.position) < 0.01f);
        // Tab is held again only 0.2 s into the flight back, yet the camera still ends at the
        // Board view.
        run.Do("hold Tab", "wait 2", "release Tab", "wait 0.2", "hold Tab", "wait 2", "release Tab", "wait 2");
        Assert.True(Vector3.Distance(new Vector3(0f, 2f, 1f), camera.position) < 0.01f);   // Tab again on the way back
    }

    [Fact]
    public void CursorCrosshairFollowsTheItemStage()
    {
        using var run = Lab();
        string Header() => run.Show().Split('\n')[0];                      // the header: the cursor and what OnGUI drew
        run.Place(0);
        // While the core is dragged over the table, the system cursor is hidden and the
        // _moveOnTable crosshair is drawn at the mouse.
        run.Do("mouse 900 500", $"drag {Item}[1]", "mouse 700 540");
        Assert.EndsWith("[cursor hidden] [drawn _moveOnTable at 700,540]", Header());
        // Over the coil, which can take the core, the crosshair changes to _connect.
        run.Do("mouse 960 540");
        Assert.EndsWith("[cursor hidden] [drawn _connect at 960,540]", Header());
        run.Do("mouse 960 10");
        // The drawn y is 1070, which is 1080 − 10: OnGUI counts y from the top, while mouse
        // positions count from the bottom.
        Assert.EndsWith("[cursor hidden] [drawn _moveOnAbstractArea at 960,1070]", Header());
        run.Do("key Escape", "drop", "mouse 300 300");
        Assert.DoesNotMatch(@"\[cursor|\[drawn", Header());                 // the system cursor, nothing drawn
    }

    [Fact]
    public void MainStartsTheLabAndItsControlPanelRepeatsExitsAndQuits()
    {
        const string picker = "Canvas/Views/MainMenuView/CategoryAndExperimentView";
        const string control = "LabUI/LabView/ControlAppPanel/Buttons/ControlAppElmnt(Clone)";
        // Run starts from the Main scene here rather than through Run.Lab, so the lab is reached
        // through the menus.
        using var run = new Run("Main");
        // Picks language entry 1 and continues, logs in through demo, then chooses the first
        // category and its second experiment and starts it.
        run.Do("wait 1", "set Canvas/Views/WelcomeView/LanguageSetupView/Language/dropdown 1",
            "click Canvas/Views/WelcomeView/LanguageSetupView/Continue", "wait 2",
            "click Canvas/Views/WelcomeView/LogInView/demoButton", "wait 1",
            "click " + picker + "/Categories/CategoryElement(Clone)[0]",
            "click " + picker + "/ExperimentList/CategoryExperiments(Clone)[0]/ExperimentElement(Clone)[1]",
            "click " + picker + "/Start");
        // Straight after Start, the modal dialog box shows a black colour. The wait that follows
        // lets the lab load.
        Assert.Contains("[color (0,0,0,1)]", run.Show("Canvas/ModalDialogBox"));
        run.Do("wait 2");
        Assert.Contains("\"Uniformly accelerated motion of a ball\"", run.Show("LabUI"));
        Assert.Contains("\"Straight trench\"", run.Show("LabUI"));
        // The number of TaskText pieces is kept so the count can be compared after a repeat; a
        // repeat must not add task lines.
        var taskLines = run.Show("LabUI").Split("TaskText(Clone)").Length;

        // Places and runs the trench, pauses the run, opens the control panel with the exit
        // button, and picks its first element, the repeat.
        run.Do("mouse 900 500", $"drag {Item}[13]", "mouse 960 540", "drop", "wait 0.2", "key Space", "wait 0.5",
            "click LabUI/LabView/FooterPanel/Root/Simulation/Play",
            "click Canvas/SystemButtons/exitButton", "wait 0.5", $"click {control}[0]", "wait 2");
        var lab = run.Show();
        // After the repeat, the placed trench is gone, the task count is unchanged, and timeScale
        // is 1 again even though the run was paused.
        Assert.DoesNotContain("mdl_inv_053", lab);
        Assert.Equal(taskLines, run.Show("LabUI").Split("TaskText(Clone)").Length);
        Assert.Equal(1f, Time.timeScale);

        // The second control element leaves for the main menu, which removes LabUI.
        run.Do("click Canvas/SystemButtons/exitButton", "wait 0.5", $"click {control}[1]", "wait 2");
        Assert.Contains("MainMenuView", run.Show("Canvas/Views"));
        Assert.DoesNotContain("LabUI", run.Show());

        // The third element quits, which is seen through Application.QuitRequested.
        run.Do("click " + picker + "/Start", "wait 2", "click Canvas/SystemButtons/exitButton", "wait 0.5", $"click {control}[2]");
        Assert.True(Application.QuitRequested);
    }
}
