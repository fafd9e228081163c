/*
 * Checks the music, the ad board and the frame counter. The music and ad tests point the host's
 * http_proxy at a StandIn built on a folder of files. They compare what the game caches under its
 * data folder, byte for byte, with those files, and follow playback through the Mp3Player lines in
 * the output. Some steps run the engine in this process to count frames or set the time step
 * exactly.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The music, the ad board and the frame counter.</summary>
public class MusicAdsTests
{
    private static readonly string Songs = Path.Combine(StandIn.Root("www.game-audio.example"), "audio");

    /// <summary>
    /// Each byte is complemented, so 0x00 becomes 0xFF. The cache holds songs in this form, while
    /// Temp.mp3 holds the plain bytes.
    /// </summary>
    private static byte[] Inverted(string file) { return File.ReadAllBytes(file).Select(b => (byte)~b).ToArray(); }

    [Fact]
    public void MusicPlaysNewSongsCachesThemFollowsTheSliderAndPlaysFromTheCacheOffline()
    {
        using (StandIn server = new StandIn())
        using (GameRun game = new GameRun { Proxy = server.Proxy })
        {
            // Slider #24 at 0.25 shows up as the player's volume.
            string output = game.Run(GameRun.ToSettings, "slide #24 0.25", "frames 1", "pause", "quit");
            string cache = Path.Combine(game.DataPath, "Songs"), played = Path.Combine(cache, "Temp.mp3");
            Assert.Equal(File.ReadAllBytes(Path.Combine(Songs, "motorbikesongs.txt")), File.ReadAllBytes(Path.Combine(cache, "songs.txt")));
            string[] files = Directory.GetFiles(Path.Combine(Songs, "songs"));
            // Single requires exactly one served song to match the played file.
            string song = files.Single(f => File.ReadAllBytes(f).SequenceEqual(File.ReadAllBytes(played)));
            Assert.Equal(Inverted(song), File.ReadAllBytes(Path.Combine(cache, Path.GetFileName(song))));
            int read = output.IndexOf("Mp3Player: read " + played);
            // The song is read only after Settings appears, and played after that.
            Assert.True(output.IndexOf("[scene Settings]") < read && read < output.IndexOf("Mp3Player: play " + played), output);
            Assert.Contains("Mp3Player: volume 0.25\nMp3Player: pause\nMp3Player: play " + played, output);
            Assert.EndsWith("Mp3Player: stop\nMp3Player: released\n[quit]\n", output);

            // Offline: songs.txt and one song are too few; a third file lets a cached song play.
            game.Proxy = StandIn.Stopped();
            // Removing Temp.mp3 means a later play shows it was written again from the cache.
            File.Delete(played);
            output = game.Run(GameRun.ToSettings, "wait 2");
            Assert.DoesNotContain("Mp3Player: read", output);
            Assert.DoesNotContain("Exception", output);
            string other = files.First(f => f != song);
            File.WriteAllBytes(Path.Combine(cache, Path.GetFileName(other)), Inverted(other));
            output = game.Run(GameRun.ToSettings, "wait 8");
            Assert.Contains("Mp3Player: play " + played, output);
            // Temp.mp3 now holds one of the two cached songs, decoded.
            Assert.Contains(File.ReadAllBytes(played), new[] { song, other }.Select(File.ReadAllBytes));
            // Both cached songs played, the history clears and the music goes on.
            Assert.True(Regex.Matches(output, "Mp3Player: play ").Count >= 3, output);

            // Each song ends after its playing time and is followed by one not yet played until all
            // four have played, and again after that; the seed keeps a broken choice from passing by luck.
            game.Proxy = server.Proxy;
            UnityEngine.Random.seed = 2;
            game.StartInProcess();
            StringWriter heard = new StringWriter();
            Engine.Out = heard;
            // Output is captured only from here, so the first song's read line is not in it; its
            // size is taken from Temp.mp3 and prepended.
            long first = new FileInfo(played).Length;
            game.Frames(650);
            long[] sizes = Regex.Matches(heard.ToString(), @"read .* \((\d+) bytes\)").Select(m => long.Parse(m.Groups[1].Value)).Prepend(first).ToArray();
            long[] all = files.Select(f => new FileInfo(f).Length).OrderBy(n => n).ToArray();
            // Sizes are compared sorted, so the order is free but each song must appear once.
            // Equal on the rest makes it eight songs in all, the prepended one included.
            Assert.Equal(all, sizes.Take(4).OrderBy(n => n));
            Assert.Equal(all, sizes.Skip(4).OrderBy(n => n));

            // A paused song does not end; once resumed it does.
            heard.GetStringBuilder().Clear();
            while (!heard.ToString().Contains("play ")) game.Frames(1);
            Engine.SendToAll("OnApplicationPause", true);
            game.Frames(60);
            Engine.SendToAll("OnApplicationPause", false);
            game.Frames(10);
            Assert.EndsWith("pause\nMp3Player: play " + played + "\nMp3Player: song ended\nMp3Player: stop\n", heard.ToString());
        }
    }

    [Fact]
    public void ASongListEndingInANewlineKeepsPlaying()
    {
        using (GameRun game = new GameRun())
        {
            // A server root of its own, with one song and a list holding it.
            string root = Path.Combine(game.DataPath, "www"), audio = Path.Combine(root, "www.game-audio.example", "audio");
            Directory.CreateDirectory(Path.Combine(audio, "songs"));
            File.Copy(Path.Combine(Songs, "mmotorbikeurl.txt"), Path.Combine(audio, "mmotorbikeurl.txt"));
            File.Copy(Path.Combine(Songs, "songs", "DesertRide.mp3"), Path.Combine(audio, "songs", "DesertRide.mp3"));
            // One entry followed by a newline; the empty last line must not stop the music, which
            // plays at least three times in 8 seconds.
            File.WriteAllText(Path.Combine(audio, "motorbikesongs.txt"), "songs/Desert Ride,x,180\n");
            using (StandIn server = new StandIn(root))
            {
                game.Proxy = server.Proxy;
                string output = game.Run(GameRun.ToSettings, "wait 8");
                Assert.True(Regex.Matches(output, "Mp3Player: play ").Count >= 3, output);
            }
        }
    }

    // A JPEG header of that size, all the engine reads of an image.
    private static byte[] Jpeg(int width, int height)
    {
        // Width and height each follow a zero byte as (byte) casts, so only sizes up to 255 come
        // out as given.
        return new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, 0, (byte)height, 0, (byte)width, 1, 1, 0x11, 0, 0xFF, 0xD9 };
    }

    // The image on the ad board's second material, as the host shows it.
    private static string Ad(GameRun game)
    {
        // Each call is a new host run; with no match it returns the empty group.
        return Regex.Match(game.Run(GameRun.ToSettings, "show AdBoard"), @"materials: Board, Ad \((.*)\)").Groups[1].Value;
    }

    [Fact]
    public void TheAdBoardShowsAListedImageFromTheCacheOrDownloadedElseACachedJpg()
    {
        using (GameRun game = new GameRun())
        {
            string root = Path.Combine(game.DataPath, "www"), ads = Path.Combine(root, "www.studiogames.example", "Motorbike", "Ads");
            string cache = Path.Combine(game.DataPath, "Ads");
            Directory.CreateDirectory(ads);
            // adsurl.txt points at this folder, and each list line is name|link.
            File.WriteAllText(Path.Combine(ads, "adsurl.txt"), "http://www.studiogames.example/Motorbike/Ads/");
            File.WriteAllText(Path.Combine(ads, "ads.txt"), "a.jpg|http://www.studiogames.example/");
            File.WriteAllBytes(Path.Combine(ads, "a.jpg"), Jpeg(60, 30));
            // c.jpg sits one folder above the list; d.jpg holds an HTML page.
            File.WriteAllBytes(Path.Combine(ads, "..", "c.jpg"), Jpeg(40, 20));
            File.WriteAllText(Path.Combine(ads, "d.jpg"), "<html><head><title>Error</title></head></html>");
            using (StandIn server = new StandIn(root))
            {
                game.Proxy = server.Proxy;
                // The first run downloads both the list and a.jpg and caches them.
                Assert.Equal("a.jpg 60x30", Ad(game));
                Assert.Equal(File.ReadAllBytes(Path.Combine(ads, "ads.txt")), File.ReadAllBytes(Path.Combine(cache, "ads.txt")));
                Assert.Equal(Jpeg(60, 30), File.ReadAllBytes(Path.Combine(cache, "a.jpg")));
                File.WriteAllBytes(Path.Combine(cache, "a.jpg"), Jpeg(50, 25));
                // With a different a.jpg in the cache, the cached copy is shown over the served
                // one.
                Assert.Equal("a.jpg 50x25", Ad(game));
                // An image the server lacks, an error page served as the image, a name that is not a
                // plain file name, no list.
                foreach (string list in new[] { "b.jpg|u", "d.jpg|u", "../c.jpg|u", null })
                {
                    // null removes adsurl.txt instead of writing a list.
                    if (list != null) File.WriteAllText(Path.Combine(ads, "ads.txt"), list);
                    else File.Delete(Path.Combine(ads, "adsurl.txt"));
                    Assert.Equal("a.jpg 50x25", Ad(game));
                }
                // Apart from the served files under root, the cached a.jpg is the only JPG
                // written.
                Assert.Equal(new[] { Path.Combine(cache, "a.jpg") }, Directory.GetFiles(game.DataPath, "*.jpg", SearchOption.AllDirectories).Where(f => !f.StartsWith(root)));
            }
        }
    }

    [Fact]
    public void TheFrameCounterShowsTheMeanFramesPerSecondOfEachHalfSecond()
    {
        using (GameRun game = new GameRun())
        {
            game.StartInProcess();
            Engine.Click("Game");
            game.Frames(10);
            GUIText counter = (GUIText)GameObject.Find("FPS").GetComponent(typeof(GUIText));
            float step = Engine.Step;
            try
            {
                Engine.Step = 0.5f;                 // ends the current interval
                game.Frames(1);
                string before = counter.text;
                Engine.Step = 0.125f;               // 8 frames a second, twice
                game.Frames(2);
                Engine.Step = 0.0625f;              // 16 a second, four times: half a second in all
                game.Frames(3);
                Assert.Equal(before, counter.text);
                game.Frames(1);
                // The half second ends on the sixth frame. The label is the mean of the per-frame
                // rates, (8 + 8 + 16 + 16 + 16 + 16) / 6 = 13.33, not 6 frames / 0.5 s = 12.
                Assert.Equal((80f / 6).ToString("f2"), counter.text);
            }
            finally
            {
                // Engine.Step is static, so it is restored for whatever runs next in this process.
                Engine.Step = step;
            }
        }
    }
}
