/*
 * Checks the bundled tracks and the Settings track browser. The bundled tracks are copied into the
 * data path at startup and recopied when the folder is incomplete. The browser is stepped with
 * arrow keys and a slider, and its Custom tab is tried with a valid file and a malformed one. The
 * preview should show a check mark once its track has a saved time. Most tests run GameRun scripts
 * and split the GUI dumps at each 'Rider' button to inspect one pass at a time. The last test
 * starts the game in process and reads a private texture through reflection.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The bundled tracks, the track lists and the Settings track browser.</summary>
public class TracksTests
{
    private static string TrackFile(GameRun game, string folder, string name)
    {
        return Path.Combine(game.DataPath, folder, name + ".trk");
    }

    [Fact]
    public void StartupCopiesTheBundledTracksKeepsThemAndRebuildsAnIncompleteFolder()
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Run(GameRun.ToSettings, "gui");
            // All 12 bundled tracks should be in Tracks after the first start.
            Assert.Equal(12, Directory.GetFiles(Path.Combine(game.DataPath, "Tracks"), "*.trk").Length);
            Assert.Contains("Label '01 - Basics Bumps'", output);
            string bundled = File.ReadAllText(TrackFile(game, "Tracks", "03_-_Mountain_Pass"));
            // With the folder complete, an edited file survives the next start.
            File.WriteAllText(TrackFile(game, "Tracks", "03_-_Mountain_Pass"), "edited");
            game.Run(GameRun.ToSettings);
            Assert.Equal("edited", File.ReadAllText(TrackFile(game, "Tracks", "03_-_Mountain_Pass")));
            // Removing one file makes the folder incomplete, so the next start copies every
            // bundled track again and overwrites the edit.
            File.Delete(TrackFile(game, "Tracks", "05_-_The_Bridge"));
            game.Run(GameRun.ToSettings);
            Assert.Equal(bundled, File.ReadAllText(TrackFile(game, "Tracks", "03_-_Mountain_Pass")));
            Assert.True(File.Exists(TrackFile(game, "Tracks", "05_-_The_Bridge")));
        }
    }

    [Fact]
    public void ArrowsKeysAndSliderStepThroughTheOriginalTracksAndStopAtTheEnds()
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Run(GameRun.ToSettings, "click #14", "frames 2", "gui", "key left", "key left", "frames 2", "gui",
                "click #13", "slide #15 11", "frames 2", "key right", "frames 2", "gui");
            // Only the last three dumps are checked, counted from the end of the output.
            string[] passes = output.Split("#1 Button 'Rider'");
            Assert.Contains("Label '02 - Rolling Hills'", passes[passes.Length - 3]);
            Assert.Contains("Grid 'Summer' (selected)", passes[passes.Length - 3]);
            Assert.Contains("Label '01 - Basics Bumps'", passes[passes.Length - 2]);
            Assert.Contains("Grid 'Spring' (selected)", passes[passes.Length - 2]);
            Assert.Contains("Label '12 - Night Works'", passes[passes.Length - 1]);
            Assert.Contains("Label 'by: Kate Walsh'", passes[passes.Length - 1]);
        }
    }

    [Fact]
    public void CustomTabOpensForACustomTrackAndAMalformedOneIsNotLoaded()
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Run(GameRun.ToSettings, "gui");
            Assert.Contains("Grid 'Custom' [disabled]", output);
            Directory.CreateDirectory(Path.Combine(game.DataPath, "CustomTracks"));
            // A valid track copied under a new name should show its own author in the Custom tab.
            File.Copy(TrackFile(game, "Tracks", "04_-_Coaster_Rails"), TrackFile(game, "CustomTracks", "My_Coaster"));
            // The malformed file sorts after the valid one, so one right-arrow press selects it.
            File.WriteAllText(TrackFile(game, "CustomTracks", "Zz_Broken"), "not a track");
            output = game.Run(GameRun.ToSettings, "click Custom", "frames 2", "gui", "key right", "frames 2", "gui", "click #11", "wait 2");
            string[] passes = output.Split("#1 Button 'Rider'");
            Assert.Contains("Label 'My Coaster'", passes[1]);
            Assert.Contains("Label 'by: Pablo Ruiz'", passes[1]);
            Assert.Contains("Grid 'Winter' (selected)", passes[1]);
            Assert.Contains("Label 'Zz Broken'", passes[2]);
            // After clicking #11 on the broken track, no Game scene appears.
            Assert.DoesNotContain("[scene Game]", output);
            Assert.DoesNotContain("Exception", output);
        }
    }

    [Fact]
    public void APreviewGetsTheCheckMarkOnceItsTrackHasASavedTime()
    {
        using (GameRun game = new GameRun())
        {
            // The in-process game reads its saved times from this data path, so the variable and
            // PlayerPrefs are set before it starts.
            System.Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", game.DataPath);
            PlayerPrefs.SetString("TrackTimes", "02 - Rolling Hills|40.5?01 - Basics Bumps|30.25");
            game.StartInProcess();
            GUISettingss menu = (GUISettingss)GameObject.Find("Settings").GetComponent(typeof(GUISettingss));
            // The preview is the private trackImage field, read through reflection.
            Texture2D preview = (Texture2D)typeof(GUISettingss).GetField("trackImage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
            // A pixel inside the check mark area must be white, while pixel 0 must not be.
            Assert.Equal(Color.white, preview.GetPixels()[129 * 200 + 179]);
            Assert.NotEqual(Color.white, preview.GetPixels()[0]);
        }
    }
}
