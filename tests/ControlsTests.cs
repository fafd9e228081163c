using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The rider's controls in a run: keys, the controllers on screen, the analog lean, the tilt and
/// the zoom. Without a solver the wheels' spin and the lean show as angular velocities about z;
/// a frame with input read applies it in the next one. On a 1024x768 screen the controllers'
/// buttons are 128 wide: back and forward at the bottom left, brake and throttle at the bottom
/// right (Horizontal Controls is on by default).
/// </summary>
public class ControlsTests
{
    const string Moto = "Moto(Clone)", Rear = Moto + "/TRIAL/RearWheel", Torso = Moto + "/Rider/CADERA/TORSO";

    // The z of each angular velocity shown.
    static float[] Spins(string output)
    {
        return Regex.Matches(output, @"angular velocity \(\S+, \S+, (\S+)\)").Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
    }

    [Fact]
    public void KeysThrottleBrakeAndLeanUnlessATeslaCoilHasCutTheEngine()
    {
        using (GameRun game = new GameRun())
        {
            // Track 07 (Sparks): a coil cuts the engine 3 seconds into play, the next puts it on again.
            float[] z = Spins(game.Run(GameRun.ToSettings, "slide #15 6", "frames 2", "click Game", "wait 1",
                "hold UpArrow", "frames 2", "show " + Rear, "release UpArrow", "hold DownArrow", "frames 3", "show " + Rear, "release DownArrow",
                "hold LeftArrow", "frames 1", "show " + Moto, "show " + Torso, "release LeftArrow",
                "hold RightArrow", "frames 1", "show " + Moto, "show " + Torso, "release RightArrow",
                "hold DownArrow", "move " + Moto + " -772 91 0", "wait 3", "release DownArrow", "hold UpArrow", "frames 2", "show " + Rear,
                "move " + Moto + " 886 134 0", "wait 1", "show " + Rear));
            // The throttle spins the rear wheel up, the brake slows it.
            Assert.True(z[0] > 0 && z[1] < z[0], string.Join(" ", z));
            // Each frame balance -1 adds 1 to the bike's spin (nose up) and 2.2 to the shoulders',
            // the torque of opposite sign; two such frames, then one of balance 1, leave 1 and 2.2.
            Assert.Equal(new[] { 1f, 2.2f, 1f, 2.2f }, z.Skip(2).Take(4));
            Assert.Equal(new[] { 0f, 7f }, z.Skip(6));
        }
    }

    [Fact]
    public void ControllersOnScreenAreListedIfShownWorkByTouchEitherWayAndInvertOrLieSideBySide()
    {
        using (GameRun game = new GameRun())
        {
            string[] runs = game.Run(GameRun.ToSettings, "click Game", "wait 1", "gui",
                "click Settings", "wait 1", "click Show Controls", "click Game", "wait 1", "gui",
                "mouse 960 64", "hold touch", "frames 1", "show " + Rear, "mouse 64 64", "frames 1", "show " + Moto,
                "click Settings", "wait 1", "click Inverted Controls", "click Game", "wait 1",
                "mouse 960 64", "hold touch", "frames 1", "show " + Rear, "mouse 832 64", "frames 1", "show " + Rear,
                "click Settings", "wait 1", "click Inverted Controls", "click Horizontal Controls", "click Game", "wait 1",
                "mouse 832 64", "hold touch", "frames 1", "show " + Rear, "mouse 960 192", "frames 1", "show " + Rear).Split("[scene Game]");
            // By default they are shown, the throttle and the brake side by side.
            Assert.Matches(@"Box 'Throttle'\n#\d+ Box 'Brake'\n#\d+ Box 'Back'\n#\d+ Box 'Forward'\n", runs[1]);
            Assert.DoesNotContain("Box '", runs[2]);
            // Unseen, the throttle (bottom right) spins the wheel and the back button leans back.
            Assert.Equal(new[] { 2f, 1f }, Spins(runs[2]));
            // Inverted, the outer button brakes and the inner one throttles; not side by side, the
            // throttle lies above the brake and nothing beside it.
            Assert.Equal(new[] { 0f, 2f }, Spins(runs[3]));
            Assert.Equal(new[] { 0f, 2f }, Spins(runs[4]));
        }
    }

    [Fact]
    public void AnalogTouchLeansAsFarAsTheFingerAcrossTheLeanControllerAndTheAccelerometerByTheTilt()
    {
        using (GameRun game = new GameRun())
        {
            string[] runs = game.Run(GameRun.ToSettings, "click Analog Touch Rider Control", "click Game", "wait 1",
                "mouse 64 64", "hold touch", "frames 1", "show " + Moto,
                "click Settings", "wait 1", "click Accelerometer Rider Control", "frames 1", "gui", "click Game", "wait 1",
                "tilt 0.3 0 0", "frames 1", "show " + Moto, "tilt 2 0 0", "mouse 64 64", "hold touch", "show " + Moto, "frames 1", "show " + Moto).Split("[scene Game]");
            // A quarter across: balance -0.5.
            Assert.Equal(new[] { 0.5f }, Spins(runs[1]));
            Assert.Contains("Toggle 'Analog Touch Rider Control' [disabled] (on)", runs[1]);
            // Tilt 0.3: balance 0.3; tilt 2 holds at 1, and a finger on the lean controller does nothing.
            float[] z = Spins(runs[2]);
            Assert.Equal(-0.3f, z[0]);
            Assert.Equal(-1f, z[2] - z[1], 3);
        }
    }

    [Fact]
    public void AFingerHeldOutsideTheControllersZoomsOutAsKeyZDoes()
    {
        using (GameRun game = new GameRun())
        {
            string[] z = Regex.Matches(game.Run(GameRun.ToSettings, "click Game", "wait 20",
                "mouse 512 384", "hold touch", "wait 2", "show Main Camera", "release touch", "wait 3", "show Main Camera",
                "hold z", "wait 2", "show Main Camera"), @"Main Camera position \(\S+ \S+ (\S+)\)").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(new[] { "-301.7", "-200.0", "-301.7" }, z);
        }
    }

    [Fact]
    public void InputChangesNothingBeforePlayWhileCrashedParalysedOrOnReplay()
    {
        using (GameRun game = new GameRun())
        {
            // Track 08 (Gas Leak): the cloud kills 2 seconds after it is breathed, the bike comes
            // back 3 seconds later and play starts again a second after that; the emitter's gas
            // paralyses after 2 seconds.
            float[] z = Spins(game.Run(GameRun.ToSettings, "slide #15 7", "frames 2", "click Game", "wait 1",
                "trigger Gas-14/Obstacle/Cloud CABEZA", "wait 2.5", "hold UpArrow", "hold RightArrow", "wait 1", "show " + Rear, "show " + Moto,
                "wait 1.5", "show " + Rear, "show " + Moto, "wait 1.5", "show " + Rear, "show " + Moto, "release UpArrow", "release RightArrow",
                "trigger GasEmitter-15/Obstacle/Cloud CABEZA", "wait 2.5", "hold DownArrow", "hold LeftArrow", "frames 2", "show " + Rear, "show " + Moto));
            // Crashed, then the new bike before play: nothing; in play the keys work; paralysed,
            // the brake and the lean back change nothing.
            Assert.Equal(new[] { 0f, 0f, 0f, 0f, 7f, -7f, 7f, -7f }, z);

            // No script or command starts a replay yet: GameGUI.StopPlay is started here.
            game.StartInProcess();
            Engine.Click("Game");
            game.Frames(40);
            GameGUI gui = (GameGUI)GameObject.Find("Manager").GetComponent(typeof(GameGUI));
            gui.StartCoroutine(gui.StopPlay());
            game.Frames(35);
            Engine.Hold("RightArrow");
            game.Frames(2);
            Engine.Release("RightArrow");
            Assert.Equal(0, Moto2.balance);
        }
    }
}
