/*
 * Drives the menus through the host with GameRun and checks the scene markers, GUI dumps and the
 * saved PlayerPrefs.txt. Where order matters, it compares the first position of each text with
 * IndexOf.
 */
using System.IO;
using Xunit;

/// <summary>The intro, the navigation bar, the Settings choices that need no track, and About.</summary>
public class MenuTests
{
    [Fact]
    public void IntroChecksTheLicenceRunsLiteAndOpensSettings()
    {
        using (GameRun game = new GameRun())
        {
            // The gui dumps at the first frame, at 2.5 seconds and at 4.5 seconds catch each intro
            // message; the last 5 second wait lets Settings load.
            string output = game.Run("frames 1", "gui", "wait 2.5", "gui", "wait 2", "gui", "wait 5");
            int checking = output.IndexOf("'Checking license... '");
            int refused = output.IndexOf("'User not licensed... '");
            int lite = output.IndexOf("'Game set to 'Lite'... '");
            // IndexOf gives -1 for a missing text, so checking >= 0 together with the strict order
            // makes all three messages required.
            Assert.True(checking >= 0 && refused > checking && lite > refused, output);
            Assert.Contains("[scene Settings]", output.Substring(lite));
        }
    }

    [Fact]
    public void SettingsAreSavedOnExitAndReadBackAtTheNextStart()
    {
        using (GameRun game = new GameRun())
        {
            // Exit saves the slider and the toggle; the second run reads them back from the same
            // data folder.
            game.Run(GameRun.ToSettings, "slide #22 0.25", "click Show Instructions", "click X", "click Exit");
            string output = game.Run(GameRun.ToSettings, "gui");
            Assert.Contains("#22 Slider '' (0.25)", output);
            Assert.Contains("Toggle 'Show Instructions' (off)", output);
        }
    }

    [Fact]
    public void NavigationBarLoadsEachSceneAndTheExitBoxCancels()
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Run(GameRun.ToSettings, "click About", "frames 1", "click Editor", "frames 1",
                "click Settings", "frames 1", "click X", "gui", "click Cancel", "frames 1", "gui", "click Game", "wait 1");
            Assert.Contains("[scene About]\n[scene Editor]\n[scene Settings]\n", output);
            int box = output.IndexOf("Are you sure you want to exit");
            // The box shows in the dump after X and not in the dump after Cancel.
            Assert.True(box > 0 && output.IndexOf("Are you sure you want to exit", box + 1) < 0, output);
            Assert.EndsWith("[scene Game]", output.Substring(0, output.IndexOf("[scene Game]") + 12));
        }
    }

    [Fact]
    public void RiderOutfitBikeAndColorCycleThroughTheirRanges()
    {
        using (GameRun game = new GameRun())
        {
            game.Run(GameRun.ToSettings, "click Rider", "click Rider", "click Rider",
                "click Outfit", "click Outfit", "click Outfit", "click Outfit", "click Outfit",
                "click Bike", "click Bike", "click Bike",
                "click Color", "click Color", "click Color", "click Color", "click Color", "click Color", "quit");
            // The values wrap. Three Rider clicks from 1 give 4, which wraps to 0. Five Outfit
            // clicks give RiderStyle 5 mod 4 = 1. Three Bike clicks give 3 mod 2 = 1. Six Color
            // clicks give BikeStyle 6 mod 5 = 1. Quit writes the prefs.
            string prefs = File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.txt"));
            // Rider starts at 1 of 4, outfits 0 to 3, bikes 0 to 1, colours 0 to 4.
            Assert.Contains("Rider\ti0\n", prefs);
            Assert.Contains("RiderStyle\ti1\n", prefs);
            Assert.Contains("Bike\ti1\n", prefs);
            Assert.Contains("BikeStyle\ti1\n", prefs);
        }
    }

    [Fact]
    public void AboutShowsTheLogoSequenceLiteCreditsAndStoreLinks()
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Run(GameRun.ToSettings, "click About", "frames 1", "gui", "wait 12.5", "gui", "wait 12", "gui",
                "click Buy Now", "click More Games");
            int logo = output.IndexOf("Box 'GameLogo'"), created = output.IndexOf("Label 'Created by'"), studio = output.IndexOf("Box 'StudioLogo'");
            // Game logo, then the credit label, then the studio logo, by order of first
            // appearance.
            Assert.True(logo > 0 && created > logo && studio > created, output);
            Assert.Contains("'Motorbike Lite'", output);
            Assert.DoesNotContain("'Email'", output);
            // Buy Now and More Games each print an OpenURL line.
            Assert.Contains("OpenURL market://details?id=", output);
            Assert.Contains("OpenURL market://search?q=", output);
        }
    }
}
