/*
 * Drives the Editor scene through scripted GameRun commands and checks what it prints: the traced
 * line's vertex counts and the positions of the pins, pencil, glove and camera. Most tests go
 * through Run, which opens Settings, then the Editor, runs the commands and keeps the first
 * capture group of each match in output order. Each assertion's index therefore follows the order
 * of the show commands. The last two tests start the game in process instead and step frames by
 * hand. They read the tracer's private points by reflection and the smoothed track from
 * GUISettingss, and they place TerrainControl's obstacle prefabs directly to test grid snapping
 * and bridge columns.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The Editor scene: tracing the line, the pins, the pencil and the camera. The camera starts at
/// z -3000, where x -2000..2000 (the pins) spans pixels 68..955 and y -1200..1200 (the band)
/// pixels 118..650; one pixel is about 4.5 units.
/// </summary>
public class EditorTests
{
    /// <summary>
    /// The game is disposed before the matches are returned, so each call is a fresh run from
    /// start.
    /// </summary>
    private static string[] Run(string pattern, params string[] commands)
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Run(new[] { GameRun.ToSettings, "click Editor" }.Concat(commands).ToArray());
            return Regex.Matches(output, pattern).Select(m => m.Groups[1].Value).ToArray();
        }
    }

    [Fact]
    public void TracingAddsAPointEvery40UnitsRefusesBadPointsAndEndsAtTheEndPin()
    {
        // Two vertices a point, one more point under the pointer while tracing.
        string[] vertices = Run(@"mesh LineTracer: (\d+) vertices",
            "mouse 200 384", "hold mouse0", "show LineTracer",  // x -1407: 15 points after the start pin
            "mouse 400 384", "show LineTracer",                 // x -505: 23 more, up to -480
            "mouse 500 700", "show LineTracer",                 // y 1425: above the band
            "mouse 420 500", "show LineTracer",                 // 64 right, 523 up: too steep
            "mouse 300 384", "show LineTracer",                 // behind the last point
            "release mouse0", "show LineTracer");               // 62 points on to the end pin at 2000
        // Each count is two vertices a point. 34 is the start pin, 15 points and the one under the
        // pointer, and 80 adds 23 more. The three refused pointers leave it at 80. On release the
        // pointer's point goes and 62 points 40 apart carry the line from -480 to 2000, so 202 is
        // 2 × (1 + 15 + 23 + 62).
        Assert.Equal(new[] { "34", "80", "80", "80", "80", "202" }, vertices);
    }

    [Fact]
    public void PinsMoveUpOrDownOnlyWithinMaxCubeHeight()
    {
        string[] positions = Run(@"Point position (\S+ \S+ \S+)",
            "mouse 68 384", "hold mouse0", "mouse 68 600", "show StartPoint",
            "mouse 300 760", "show StartPoint", "release mouse0",
            "mouse 955 384", "hold mouse0", "mouse 900 10", "show EndPoint", "release mouse0");
        // The start pin keeps x -2000 whatever the pointer's x. Pixel 600 gives y 974.3, and pixel
        // 760 lies above the band, so the pin holds at 1200. The end pin dragged to pixel 10,
        // below the band, holds at -1200.
        Assert.Equal(new[] { "(-2000.0, 974.3, 0.0)", "(-2000.0, 1200.0, 0.0)", "(2000.0, -1200.0, 0.0)" }, positions);
    }

    [Fact]
    public void HoldingAPinByTouchStopsTheTracingWhileTheMouseAloneTraces()
    {
        string[] vertices = Run(@"mesh LineTracer: (\d+) vertices",
            "mouse 68 384", "hold touch", "mouse 68 450", "mouse 300 450", "mouse 600 450", "show LineTracer", "release touch",
            "frames 2", "mouse 68 450", "hold mouse0", "mouse 300 450", "mouse 600 450", "show LineTracer");
        // Dragging while a touch holds the start pin traces nothing; after two frames to let the
        // touch go, the same drag with the mouse adds vertices.
        Assert.Equal("0", vertices[0]);
        Assert.NotEqual("0", vertices[1]);
    }

    [Fact]
    public void PencilFollowsThePointerShowsTheGloveAtThePinsAndLeavesWhenTheLineEnds()
    {
        string[] shown = Run(@"(?:Cursor position|Glove_Open position \S+ \S+ \S+ rotation) (\S+ \S+ \S+)",
            "mouse 640 480", "wait 1", "show Cursor",
            "mouse 40 384", "wait 1", "show Glove_Open",
            "mouse 1000 384", "wait 1", "show Glove_Open",
            "mouse 300 384", "hold mouse0", "release mouse0", "show Cursor");
        // Pixel (640, 480) is 128 right of and 96 above the centre (512, 384); at about 4.51 units
        // a pixel that is 577.3 and 433.0.
        Assert.Equal("(577.3, 433.0, 0.0)", shown[0]);
        // The glove turns to 180 with the pointer left of the start pin (40 < 68) and to 220 with
        // it right of the end pin (1000 > 955).
        Assert.Equal("(90.0, 180.0, 0.0)", shown[1]);
        Assert.Equal("(90.0, 220.0, 0.0)", shown[2]);
        // Once a release ends the line at the end pin, the pencil is pushed to z -50000.
        Assert.EndsWith(", -50000.0)", shown[3]);
    }

    [Fact]
    public void ArrowKeysPanAndAZZoomWithinTheLimits()
    {
        // Zoomed in to z -2587 the pan limit is 2250 * (3000 - 2587) / 2400 = 387.5; fully out it is 0.
        string[] positions = Run(@"Main Camera position (\S+ \S+ \S+)",
            "hold a", "wait 1", "release a", "hold left", "wait 2", "show Main Camera", "release left", "wait 4", "show Main Camera",
            "hold a", "wait 10", "release a", "show Main Camera",
            "hold z", "wait 10", "release z", "wait 4", "show Main Camera");
        // One second of a zooms from -3000 to -2586.7; two seconds of left carry x to -553.5, past
        // the limit, and four seconds after the release it is back at the limit.
        Assert.Equal("(-553.5, 0.0, -2586.7)", positions[0]);
        Assert.Equal("(-387.5, 0.0, -2586.7)", positions[1]);
        // Ten more seconds of a stop at z -600.
        Assert.EndsWith(", -600.0)", positions[2]);
        // Zoomed fully out the pan limit is 0, so x returns to 0 as well.
        Assert.EndsWith("0.0, 0.0, -3000.0)", positions[3]);
    }

    [Fact]
    public void TheEditorOpensReadyToTraceAfterAGameOrAFinishedLine()
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Run(GameRun.ToSettings, "click Game", "wait 20", "click Editor",
                "hold a", "wait 1", "release a", "hold left", "wait 1", "release left", "show Main Camera",
                "mouse 200 384", "hold mouse0", "mouse 400 384", "release mouse0", "show LineTracer",
                "click Settings", "wait 1", "click Editor", "mouse 200 384", "hold mouse0", "mouse 400 384", "show LineTracer");
            // The z -2586.7 is what one second of a reaches from -3000 in a fresh editor, so the
            // game played before leaves the editor camera at its start. The x is read straight
            // after the release and lies past the 387.5 limit.
            Assert.Contains("Main Camera position (-409.3, 0.0, -2586.7)", output);
            // The first line traced to the end pin, then a new one after Settings.
            Assert.Equal(new[] { "202", "80" }, Regex.Matches(output, @"mesh LineTracer: (\d+)").Select(m => m.Groups[1].Value));
        }
    }

    [Fact]
    public void SmoothingFillsTheTrackPointsWithTheMovingAverageOfTheTracedHeights()
    {
        using (GameRun game = new GameRun())
        {
            // Run in process so the test can reach the tracer component and the static track
            // between frames.
            game.StartInProcess();
            Engine.Click("Editor");
            game.Frames(2);
            // Flat to x -1000, then climbing, so the corner's average differs from its height.
            foreach (var (x, y) in new[] { (300f, 384f), (320f, 384f), (420f, 420f), (520f, 456f) })
            {
                Engine.Mouse(x, y);
                // The button goes down at the first position only, so the later moves trace on
                // from x 300.
                if (x == 300f) Engine.Hold("mouse0");
                game.Frames(1);
            }
            Engine.Release("mouse0");
            game.Frames(3);
            LineTracer tracer = (LineTracer)GameObject.Find("LineTracer").GetComponent(typeof(LineTracer));
            // tempPoints is the tracer's private UnityScript Array of traced points; ToBuiltin
            // turns it into a Vector3[] to set beside the smoothed copy.
            Vector3[] raw = (Vector3[])((UnityScript.Lang.Array)typeof(LineTracer).GetField("tempPoints", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tracer)).ToBuiltin(typeof(Vector3));
            Vector3[] smooth = GUISettingss.currentTrackPoints;
            Assert.Equal(raw.Length, smooth.Length);
            // Point 1 has only one neighbour on its left, is not averaged and keeps its traced
            // height.
            Assert.Equal(raw[1].y, smooth[1].y);
            // The first point more than one unit above the start is where the climb begins; its
            // five-point average takes in flat neighbours, so it differs from its own height.
            int corner = System.Array.FindIndex(raw, p => p.y > raw[0].y + 1);
            Assert.NotEqual(raw[corner].y, smooth[corner].y, 2);
            for (int j = 2; j < raw.Length - 2; j++)
                Assert.Equal((raw[j - 2].y + raw[j - 1].y + raw[j].y + raw[j + 1].y + raw[j + 2].y) / 5, smooth[j].y, 2);
            // A stored track loaded over it, then smoothed with a 3-point window, averages its own heights.
            Vector3[] stored = Enumerable.Range(0, 9).Select(i => new Vector3(-2000 + 500 * i, i % 3 * 100, 0)).ToArray();
            GUISettingss.currentTrackPoints = stored;
            // SetPoints takes the stored track as the points to smooth; after movAvgLength is set
            // to 1, two frames pass before currentTrackPoints is checked again.
            tracer.SetPoints();
            tracer.movAvgLength = 1;
            game.Frames(2);
            Assert.Equal(stored.Length, GUISettingss.currentTrackPoints.Length);
            for (int j = 1; j < stored.Length - 1; j++)
                Assert.Equal((stored[j - 1].y + stored[j].y + stored[j + 1].y) / 3, GUISettingss.currentTrackPoints[j].y, 2);
        }
    }

    [Fact]
    public void CtrlSnapsAPieceToTheNearestGridCellAndABridgeEndTakesAllItsColumns()
    {
        using (GameRun game = new GameRun())
        {
            game.StartInProcess();
            Engine.Click("Editor");
            game.Frames(2);
            GameObject[] prefabs = ((TerrainControl)GameObject.Find("Terrains").GetComponent(typeof(TerrainControl))).obstaclesTerrain;
            GameObject rock = (GameObject)Object.Instantiate(prefabs[0], new Vector3(-12, -13, 0), Quaternion.identity);
            ((TrackElementControl)rock.GetComponent(typeof(TrackElementControl))).FixObjectIntoGrid(25);
            // Snapping to 25 rounds each coordinate to the nearest multiple: -12 is -0.48 cells
            // and goes to 0, while -13 is -0.52 cells and goes to -25.
            Assert.Equal("(0.0, -25.0, 0.0)", rock.transform.localPosition.ToString());
            // A bridge end whose anchor holds two columns.
            Transform anchor = prefabs[7].transform.Find("Anchor");
            // A copy of Column1 is hung under the prefab's Anchor as Column2 and registered with
            // Engine.Prefab, so the prefab now holds two columns.
            GameObject column2 = (GameObject)Object.Instantiate(anchor.Find("Column1").gameObject);
            column2.name = "Column2";
            column2.transform.parent = anchor;
            Engine.Prefab(column2);
            GameObject bridge = (GameObject)Object.Instantiate(prefabs[7]);
            // The new bridge's Anchor is left empty and Column2 is found straight under the
            // bridge's root, so both columns, not only the first, move out of the anchor.
            Assert.Equal(0, bridge.transform.Find("Anchor").childCount);
            Assert.NotNull(bridge.transform.Find("Column2"));
        }
    }
}
