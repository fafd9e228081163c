/*
 * Checks the Game scene through the host. Several tests write custom tracks into the run's data
 * folder with Custom, send one script to GameRun.Run and split the output at each "[scene Game]"
 * marker, so piece n holds what the n-th visit printed. All pulls capture groups from that text,
 * and Seconds turns a shown time into seconds. One test starts the engine in this process instead,
 * to read a field the host does not print.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The Game scene: a track built in its landscape with its obstacles, goals and bike, the run's
/// end and the best times, restarts, the new-version check and the Lite lock. The bundled tracks
/// run from x -2000 to 2000 (goals at -2100 and 2100); in Settings the Original tab's slider is #15.
/// </summary>
public class GameTests
{
    // A custom track of 51 points, one every 40 units from (-1000, 0) to (1000, 50).
    private static void Custom(GameRun game, string name, int landscape, params string[] obstacles)
    {
        // DataPath reaches the game as GAME_PERSISTENT_PATH, so each test sees only its own custom
        // tracks.
        string folder = Path.Combine(game.DataPath, "CustomTracks");
        Directory.CreateDirectory(folder);
        // Point i is "x y 0" with x = -1000 + 40i and y = i: i = 25 gives "0 25 0", and i = 50
        // gives "1000 50 0".
        string line = string.Join(";", Enumerable.Range(0, 51).Select(i => (-1000 + 40 * i) + " " + i + " 0"));
        // The lines are the author, the landscape number, 6000, an empty line, the points, then
        // one obstacle string per line.
        File.WriteAllText(Path.Combine(folder, name + ".trk"),
            "Tester\n" + landscape + "\n6000\n\n" + line + "\n" + string.Join("\n", obstacles) + "\n");
    }

    private static string[] All(string pattern, string output)
    {
        return Regex.Matches(output, pattern).Select(m => m.Groups[1].Value).ToArray();
    }

    // "mm:ss:hh" in seconds.
    private static float Seconds(string time)
    {
        // "01:02:50" gives 60 + 2 + 50/100 = 62.5; a time with fewer than three parts indexes out
        // of range.
        int[] parts = time.Split(':').Select(int.Parse).ToArray();
        return parts[0] * 60 + parts[1] + parts[2] / 100f;
    }

    [Fact]
    public void ATrackIsBuiltInItsLandscapeFromItsLineWithItsObstaclesGoalsAndBike()
    {
        using (GameRun game = new GameRun())
        {
            // The rock's last field is 1 and the car's is 0. The asserts below find the rock kept
            // apart and the car merged, at the position and rotation given in its second and third
            // fields.
            Custom(game, "A_Chain", 0, "Rock-0|-600 10 0|0 0 0|50|1", "Car-2|400 20 0|0 0 10|50|0");
            Custom(game, "B_Dunes", 1);
            // Four visits: slider #15 at 3 (track 04), then at 10 (track 11), then Custom for
            // A_Chain, then "key right" for B_Dunes.
            string[] runs = game.Run(GameRun.ToSettings,
                "slide #15 3", "frames 2", "click Game", "wait 1",
                "show Terrains", "show Lift-10", "show Moto(Clone)", "show Main Camera", "gui",
                "wait 20", "gui", "show Main Camera", "wait 1", "gui",
                "click Settings", "wait 1", "slide #15 10", "frames 2", "click Game", "wait 1", "show Terrains", "show Rock-0", "show StaticObjects",
                "click Settings", "wait 1", "click Custom", "frames 2", "click Game", "wait 1", "show Terrains",
                "show StartGoal", "show EndGoal", "show Moto(Clone)", "show StaticObjects", "show DynamicObjects", "show Car-2",
                "click Settings", "wait 1", "key right", "frames 2", "click Game", "wait 1", "show Terrains").Split("[scene Game]");
            // Piece 0 is the start-up output from before the first visit.
            Assert.Equal(5, runs.Length);

            // 04 (bundled, Coaster): 101 points and 10 level rows at each end; 4 frame and 3 deck columns.
            Assert.Contains("mesh WoodTrack: 484 vertices", runs[1]);
            // Vertices are columns times rows, where rows are the points plus the level rows at
            // both ends: (10 + 101 + 10) × 4 = 484 and × 3 = 363. Below, the same rule gives 161 ×
            // 26 = 4186, 91 × 26 = 2366 and 267 × 32 = 8544.
            Assert.Contains("mesh Collider: 363 vertices", runs[1]);
            Assert.Matches(@"Lift-10 position \(-1200\.0, 35\.4, -?0\.\d\) rotation \(0\.0, 0\.0, 9\.8\) scale \(50\.0, 50\.0, 50\.0\)", runs[1]);
            Assert.Contains("Moto(Clone) position (-2100.0, 82.0, 0.0)", runs[1]);
            // The camera flies in from z -3000 to 200 in front of the bike; the timer starts then.
            string[] camera = All(@"Main Camera position \((\S+, \S+, \S+)\)", runs[1]);
            // camera[0] comes from the show one second after loading; camera[1] comes from after
            // "wait 20", with x between -2090 and -2099.
            Assert.True(float.Parse(camera[0].Split(", ")[2], System.Globalization.CultureInfo.InvariantCulture) < -2900, camera[0]);
            Assert.Matches(@"^-209\d\.\d, \S+, -200\.0$", camera[1]);
            // At one second the timer reads 0. After "wait 20" it reads between 1 and 5. One
            // second later it reads exactly 1.00 more.
            float[] times = All(@"'Time: (\S+)'", runs[1]).Select(Seconds).ToArray();
            Assert.Equal(0f, times[0]);
            Assert.InRange(times[1], 1f, 5f);
            Assert.Equal(1f, times[2] - times[1], 2);
            Assert.Contains("GUIText FPS '30.00'", runs[1]);

            // 11 (from storage, MountainPath): 101 points and 30 rows at each end; 26 columns.
            Assert.Contains("mesh MountainPath: 4186 vertices", runs[2]);
            Assert.Matches(@"Rock-0 position \(-1320\.0, 115\.1, -?0\.\d\) rotation \(0\.0, 0\.0, 352\.2\)", runs[2]);
            // Its one fixed rock, at -280, is merged; the falling ones stay apart.
            Assert.Contains("children: Rock-0, Part_0, Part_1, Part_2, Part_3, StaticPosts\n", runs[2]);

            // Custom (MountainChain): 51 points and 20 rows at each end; 26 columns.
            Assert.Contains("mesh MountainChain: 2366 vertices", runs[3]);
            // Goals sit 100 units past the end points, at x -1100 and 1100, at the heights 0 and
            // 50; the bike starts 2 above the start goal.
            Assert.Contains("StartGoal position (-1100.0, 0.0, 0.0)", runs[3]);
            Assert.Contains("EndGoal position (1100.0, 50.0, 0.0)", runs[3]);
            Assert.Contains("Moto(Clone) position (-1100.0, 2.0, 0.0)", runs[3]);
            // The fixed car is merged: its post goes into one of the four merged parts.
            Assert.Contains("children: Car-2, Part_0, Part_1, Part_2, Part_3, StaticPosts\n", runs[3]);
            Assert.Matches(@"mesh Part_\d: 24 vertices", runs[3]);
            // This is the DynamicObjects list, which holds the rock alone.
            Assert.Contains("children: Rock-0\n", runs[3]);
            Assert.Matches(@"Car-2 position \(400\.0, 20\.0, -?0\.\d\) rotation \(0\.0, 0\.0, 10\.0\)", runs[3]);

            // Custom (DesertDunes): 51 points smoothed to 151, 58 rows at each end; 32 columns.
            Assert.Contains("mesh DesertDunes: 8544 vertices", runs[4]);
        }
    }

    [Fact]
    public void FallingObstaclesAreHandedToTheBike()
    {
        // Moto2.dinamicObjs is read by the recorder only, so the host cannot show it.
        using (GameRun game = new GameRun())
        {
            // The same start-up as StartInProcess, but without http_proxy; the 30 frames after the
            // click build track 01.
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", game.DataPath);
            Engine.Out = TextWriter.Null;
            SceneList.Register();
            Engine.Start("Splash");
            for (int i = 0; i < 300; i++) Engine.Frame();
            Engine.Click("Game");
            for (int i = 0; i < 30; i++) Engine.Frame();
            // Track 01: Rock-0, Tire-1, Checkpoint-17 (never falls), Rock-0 (fixed), Tire-1.
            Assert.Equal(new[] { "Rock-0", "Tire-1", "Tire-1" }, Moto2.dinamicObjs.Select(b => b.transform.parent.name));
        }
    }

    [Fact]
    public void TheEndShowsTheTimeSavesABetterOneInTrackTimesAndRestartOrNextTrackGoOn()
    {
        using (GameRun game = new GameRun())
        {
            // Seeds a 40.5 second best for track 02 before the first run; each line is key, tab, a
            // type letter and the value.
            Directory.CreateDirectory(game.DataPath);
            string prefs = Path.Combine(game.DataPath, "PlayerPrefs.txt");
            File.WriteAllText(prefs, "TrackTimes\ts02 - Rolling Hills|40.5\n");
            // x 2100 is the bundled end goal. The two dumps a second apart show the same time, so
            // the timer has stopped.
            string first = game.Run(GameRun.ToSettings, "click Game", "wait 20", "move Moto(Clone) 2100 0 0", "frames 1", "gui", "wait 1", "gui");
            string[] shown = All(@"'Time: (\S+)'", first);
            string end = shown[shown.Length - 1];
            Assert.Equal(shown[shown.Length - 2], end);
            Assert.Contains("'Track Completed\n\nNew best time: " + end + "'", first);
            // The new best is appended as name|seconds after a '?', and track 02's entry is kept.
            Assert.Matches("TrackTimes\ts02 - Rolling Hills\\|40\\.5\\?01 - Basics Bumps\\|[0-9.]+\n", File.ReadAllText(prefs));

            string second = game.Run(GameRun.ToSettings, "click Game", "wait 1", "gui",
                "wait 25", "move Moto(Clone) 2100 0 0", "frames 1", "gui", "click Restart", "show Moto(Clone)",
                "wait 3", "move Moto(Clone) 2100 0 0", "frames 1", "gui", "click Next Track", "wait 1", "gui");
            // Each gui dump starts with this label. Piece 1 is from before riding, 2 holds the
            // slower finish and the bike after Restart, 3 holds the faster finish and the reload,
            // and 4 is track 02.
            string[] passes = second.Split("#1 Label 'Time: ");
            Assert.Contains("'Best: " + end + "'", passes[1]);
            Assert.Contains("'Track Completed'", passes[2]);
            Assert.Contains("Moto(Clone) position (-2100.0, 2.0, 0.0)", passes[2]);
            string better = All(@"New best time: (\S+)'", passes[3]).Single();
            Assert.True(Seconds(better) < Seconds(end), better);
            // The entry for 01 is replaced in place and now reads below one second.
            Assert.Matches("TrackTimes\ts02 - Rolling Hills\\|40\\.5\\?01 - Basics Bumps\\|0\\.[0-9]+\n", File.ReadAllText(prefs));
            Assert.Contains("[scene Game]", passes[3]);
            Assert.Contains("Label '02 - Rolling Hills'", passes[4]);
            // 40.5 seconds is shown as mm:ss:hh.
            Assert.Contains("'Best: 00:40:50'", passes[4]);
        }
    }

    [Fact]
    public void RKeyRestartsAtTheStartAndACrashAtTheLastCheckpointAfterTheDelay()
    {
        using (GameRun game = new GameRun())
        {
            // Track 08 (Gas Leak): the killing gas and a checkpoint at (160, 7), tilted 7.9.
            string[] bike = All(@"Moto\(Clone\) position (\(.*)", game.Run(GameRun.ToSettings, "slide #15 7", "frames 2", "click Game", "wait 20",
                "trigger Checkpoint-17 Moto(Clone)", "move Moto(Clone) 500 40 0",
                "trigger Gas-14/Obstacle/Cloud CABEZA", "wait 4.5", "show Moto(Clone)", "wait 1", "show Moto(Clone)",
                "move Moto(Clone) 900 40 0", "key r", "show Moto(Clone)",
                "move Moto(Clone) -1500 60 0", "trigger Gas-14/Obstacle/Cloud CABEZA", "wait 5.5", "show Moto(Clone)"));
            // The head coughs for 2 seconds, dies, and 3 seconds later the bike comes back.
            Assert.StartsWith("(500.0, 40.0, 0.0)", bike[0]);
            // At 4.5 seconds the bike had not moved; by 5.5, past 2 + 3 seconds, it is at the
            // checkpoint with the checkpoint's tilt.
            Assert.Matches(@"^\(160\.0, 7\.0, -?0\.\d\) rotation \(0\.0, 0\.0, 7\.9\)", bike[1]);
            Assert.StartsWith("(-2100.0, 2.0, 0.0) rotation (0.0, 0.0, 0.0)", bike[2]);
            // r forgets the checkpoint.
            Assert.StartsWith("(-2100.0, 2.0, 0.0) rotation (0.0, 0.0, 0.0)", bike[3]);
        }
    }

    [Fact]
    public void AHitOnTheHeadCrashesTheRiderAndTheBikeComesBackButTheBikesOwnFrameDoesNot()
    {
        using (GameRun game = new GameRun())
        {
            // TRIAL is the bike's own frame, so after that hit the bike stays put at 3.5 seconds.
            // After the CubeCollider(Clone) hit it is still there at 2.5 seconds and back at the
            // start by 3.5.
            string[] bike = All(@"Moto\(Clone\) position (\(\S+ \S+ \S+\))", game.Run(GameRun.ToSettings, "click Game", "wait 20",
                "move Moto(Clone) 500 40 0", "collide CABEZA TRIAL 10", "wait 3.5", "show Moto(Clone)",
                "collide CABEZA CubeCollider(Clone) 10", "wait 2.5", "show Moto(Clone)", "wait 1", "show Moto(Clone)"));
            Assert.Equal(new[] { "(500.0, 40.0, 0.0)", "(500.0, 40.0, 0.0)", "(-2100.0, 2.0, 0.0)" }, bike);
        }
    }

    [Fact]
    public void ATrackWithAnUnknownObstacleAsksForANewVersionAndOkReturnsToSettings()
    {
        using (GameRun game = new GameRun())
        {
            // 18 is the last obstacle prefab.
            Custom(game, "A_Last", 0, "StrobeLight-18|0 20 0|0 0 0|50|0");
            // Rock-19 is one past the last prefab, so B_Newer fails after its Rock-0 has been
            // placed.
            Custom(game, "B_Newer", 1, "Rock-0|-600 10 0|0 0 0|50|0", "Rock-19|0 20 0|0 0 0|50|0");
            string[] runs = game.Run(GameRun.ToSettings, "click Custom", "frames 2", "click Game", "wait 1", "gui", "show StrobeLight-18",
                "click Settings", "wait 1", "key right", "frames 2", "click Game", "wait 1", "gui", "show Rock-0", "show Moto(Clone)",
                "click Ok", "wait 1").Split("[scene Game]");
            Assert.DoesNotContain("New Version Required", runs[1]);
            Assert.Contains("StrobeLight-18 position (0.0, 20.0", runs[1]);
            Assert.Contains("#1 Window 'New Version Required'", runs[2]);
            Assert.Contains("'The track B Newer requires a new version", runs[2]);
            // The pieces already placed and the bike are cleared.
            Assert.Contains("no object Rock-0\nno object Moto(Clone)\n", runs[2]);
            // After Ok, Settings is the last scene printed.
            Assert.EndsWith("[scene Settings]\n", runs[2]);
        }
    }

    [Fact]
    public void LiteLockSendsTracksFromTheEleventhAndCustomOnesToAboutPastXZero()
    {
        using (GameRun game = new GameRun())
        {
            Custom(game, "Mine", 0);
            // Track 11 with the bike at x -1 and then 0, track 10 with the bike at 1500, and the
            // custom track with the bike at 0.
            string[] runs = game.Run(GameRun.ToSettings,
                "slide #15 10", "frames 2", "click Game", "wait 1", "move Moto(Clone) -1 0 0", "wait 1", "show Lock", "move Moto(Clone) 0 0 0", "wait 1",
                "click Settings", "wait 1", "slide #15 9", "frames 2", "click Game", "wait 1", "move Moto(Clone) 1500 0 0", "wait 1", "show Lock",
                "click Settings", "wait 1", "click Custom", "frames 2", "click Game", "wait 1", "move Moto(Clone) 0 0 0", "wait 1").Split("[scene Game]");
            // At x -1 only the Lock is printed; at x 0 About loads, with no other marker in
            // between.
            Assert.Matches(@"^\nLock position [^\[]*\n\[scene About\]\n", runs[1]);
            Assert.DoesNotContain("[scene About]", runs[2]);
            Assert.Contains("Lock position", runs[2]);
            Assert.EndsWith("[scene About]\n", runs[3]);
        }
    }
}
