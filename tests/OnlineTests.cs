/*
 * Exercises the game's online tracks, ratings and best times against a StandIn, which runs a
 * StandInServer on a free loopback port and serves as the game's HTTP proxy. Each test first seeds
 * server state through StandIn.Get, or writes local track copies and PlayerPrefs.txt under the
 * game's data path. It then drives GameRun with scripted commands. Finally it checks the dumped
 * GUI text, the files on disk and the request log. Two tests start the game in process and read
 * scene objects and statics directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The servers' stand-in on a free loopback port, with its request log.</summary>
internal sealed class StandIn : IDisposable
{
    /// <summary>
    /// Request log filled by the server and read back through Requests.
    /// </summary>
    private readonly StringWriter log = new StringWriter();
    private readonly StandInServer server;

    public StandIn(string root = null)
    {
        // The server writes through a synchronized wrapper so that request threads can share the
        // one StringWriter; a null root falls back to DefaultRoot.
        server = new StandInServer(FreePort(), root ?? StandInServer.DefaultRoot, TextWriter.Synchronized(log));
        server.Start();
    }

    /// <summary>
    /// Address used both as the game's proxy and by Get, so every test request goes to this server.
    /// </summary>
    public string Proxy { get { return "http://127.0.0.1:" + server.Port; } }

    public string Requests { get { lock (log) return log.ToString(); } }

    public static string Root(string host) { return Path.Combine(StandInServer.DefaultRoot, host); }

    /// <summary>A proxy address where nothing listens: the stand-in stopped.</summary>
    public static string Stopped() { return "http://127.0.0.1:" + FreePort(); }

    /// <summary>
    /// Seeds server state before the game runs, for example two SetRating calls. It blocks on
    /// Result until the reply arrives.
    /// </summary>
    public string Get(string url)
    {
        using (HttpClient client = new HttpClient(new HttpClientHandler { Proxy = new WebProxy(Proxy), UseProxy = true }))
            return client.GetStringAsync(url).Result;
    }

    /// <summary>
    /// Binding to port 0 lets the OS pick an unused loopback port. The listener is stopped at once
    /// so that StandInServer, or nothing at all in Stopped, can take the port.
    /// </summary>
    private static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose() { server.Dispose(); }
}

/// <summary>Online tracks, ratings and best times through the servers' stand-in.</summary>
public class OnlineTests
{
    /// <summary>
    /// Script for a finished run: reach Settings, dump the GUI, start the game, move Moto(Clone) to
    /// 2500 100 0, and dump the GUI again.
    /// </summary>
    private static readonly string[] ToTheEnd = { GameRun.ToSettings, "gui", "click Game", "wait 20", "move Moto(Clone) 2500 100 0", "wait 1", "gui" };

    private static string Online(GameRun game, string name) { return Path.Combine(game.DataPath, "OnlineTracks", name + ".trk"); }

    /// <summary>
    /// Reads the server's own copy of a track, used to build local copies that match it or differ
    /// from it.
    /// </summary>
    private static string Served(string name) { return File.ReadAllText(Path.Combine(StandIn.Root("www.tracks.example"), "Motorbike", "Tracks", name + ".trk")); }

    private static void Prefs(GameRun game, string times)
    {
        Directory.CreateDirectory(game.DataPath);
        // The saved entries are joined as name|time and separated by '?'.
        File.WriteAllText(Path.Combine(game.DataPath, "PlayerPrefs.txt"), "TrackTimes\ts" + times + "\n");
    }

    [Fact]
    public void OnlineTabBrowsesTheListDownloadsMissingOrStaleTracksShowsRatingsAndRedownloads()
    {
        using (StandIn server = new StandIn())
        using (GameRun game = new GameRun { Proxy = server.Proxy })
        {
            // Two ratings, 4 and 3, that the server averages.
            server.Get("http://www.tracks.example/Motorbike/SetRating.php?Track=M_-_Canyon_Drop&Rating=4");
            server.Get("http://www.tracks.example/Motorbike/SetRating.php?Track=M_-_Canyon_Drop&Rating=3");
            Directory.CreateDirectory(Path.Combine(game.DataPath, "OnlineTracks"));
            // N's copy is identical to the served one.
            File.WriteAllText(Online(game, "N_-_Iron_Steps"), Served("N_-_Iron_Steps"));
            // O's copy differs only in its author, so it is stale.
            File.WriteAllText(Online(game, "O_-_Dune_Rider"), Served("O_-_Dune_Rider").Replace("Ana Costa", "Someone Else"));
            // Two best times; only M's should go away after r.
            Prefs(game, "01 - Basics Bumps|30.25?M - Canyon Drop|40.5");
            // Every GUI dump starts with the 'Rider' button, so passes[1] to passes[4] are the
            // four dumps in script order and passes[0] is the text before them.
            string[] passes = game.Run(GameRun.ToSettings, "gui", "click Online", "key left", "wait 2", "gui", "key r", "wait 1",
                "key right", "wait 2", "gui", "key right", "gui", "wait 1", "quit").Split("#1 Button 'Rider'");
            Assert.DoesNotContain("'Online' [disabled]", passes[1]);
            // M: downloaded, saved and rated 3.5 on the server.
            Assert.Contains("Label '13 - Canyon Drop'\n#10 Label 'by: Marta Diaz'", passes[2]);
            // An average of 3.5 over five stars gives three full stars, one half star and one
            // empty star.
            Assert.Equal("FullStar FullStar FullStar HalfStar EmptyStar", string.Join(" ", Regex.Matches(passes[2], @"Label '(\w+Star)'").Select(m => m.Groups[1].Value)));
            Assert.StartsWith("Marta Diaz\n", File.ReadAllText(Online(game, "M_-_Canyon_Drop")));
            // N: the local copy by the list's author, shown without a download; no rating on the server.
            Assert.Contains("Label '14 - Iron Steps'\n#10 Label 'by: Jon Baker'", passes[3]);
            Assert.DoesNotContain("Star'", passes[3]);
            // O: the local copy is by someone else; the list's author shows while it is downloaded again.
            Assert.Contains("Label '15 - Dune Rider'\n#10 Label 'by: Ana Costa'", passes[4]);
            Assert.StartsWith("Ana Costa\n", File.ReadAllText(Online(game, "O_-_Dune_Rider")));
            string requests = server.Requests;
            // M's file is expected twice and O's once, while N is never fetched because its local
            // copy matches.
            Assert.Equal(2, Regex.Matches(requests, "Tracks/M_-_Canyon_Drop.trk").Count);
            Assert.DoesNotContain("Tracks/N_-_Iron_Steps.trk", requests);
            Assert.Contains("Tracks/O_-_Dune_Rider.trk", requests);
            // r dropped M's best time, nothing else.
            Assert.Contains("TrackTimes\ts01 - Basics Bumps|30.25\n", File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.txt")));
        }
    }

    [Fact]
    public void ARatingReadsTheSameWhereTheLocaleWritesADecimalComma()
    {
        using (StandIn server = new StandIn())
        using (GameRun game = new GameRun { Proxy = server.Proxy, Locale = "de_DE.UTF-8" })
        {
            server.Get("http://www.tracks.example/Motorbike/SetRating.php?Track=M_-_Canyon_Drop&Rating=4");
            server.Get("http://www.tracks.example/Motorbike/SetRating.php?Track=M_-_Canyon_Drop&Rating=3");
            // Under de_DE the same 3.5 average must still give three and a half stars.
            string output = game.Run(GameRun.ToSettings, "click Online", "key left", "wait 2", "gui");
            Assert.Equal("FullStar FullStar FullStar HalfStar EmptyStar", string.Join(" ", Regex.Matches(output, @"Label '(\w+Star)'").Select(m => m.Groups[1].Value)));
        }
    }

    [Fact]
    public void AnOnlineTrackInTheGameIsDownloadedAndSavedOrLoadedFromItsLocalCopy()
    {
        using (StandIn server = new StandIn())
        using (GameRun game = new GameRun { Proxy = server.Proxy })
        {
            game.StartInProcess();
            Assert.Equal("-1240 560", PlayOnline(game, "N - Iron Steps"));
            Assert.Equal("Car-2 Tire-1 True", Pieces());
            string copy = Online(game, "N_-_Iron_Steps");
            Assert.StartsWith("Jon Baker\n", File.ReadAllText(copy));
            // Changing Car-2's x in the local copy shows the second play reads the file, since the
            // server still holds -1240.
            File.WriteAllText(copy, File.ReadAllText(copy).Replace("Car-2|-1240", "Car-2|-1111"));
            Assert.Equal("-1111 560", PlayOnline(game, "N - Iron Steps"));
            Assert.Equal("Car-2 Tire-1 True", Pieces());
            // A single request overall means the second play never downloaded N again.
            Assert.Single(Regex.Matches(server.Requests, "Tracks/N_-_Iron_Steps.trk"));
        }
    }

    // Starts the track from About, where no menu loads it first, and answers where its cars stand.
    private static string PlayOnline(GameRun game, string track)
    {
        Engine.Click("About");
        game.Frames(2);
        // The static fields are set directly so that clicking Game loads this online track.
        GUISettingss.trackType = Track.ONLINE_TYPE;
        GUISettingss.trackName = track;
        Engine.Click("Game");
        game.Frames(30);
        // Rounded x positions of every Car-2 object, sorted ascending and joined, for example
        // "-1240 560".
        return string.Join(" ", Engine.SceneObjects().Where(o => o.name == "Car-2").Select(o => Math.Round(o.transform.position.x)).OrderBy(x => x));
    }

    // The falling pieces handed to the bike, and whether the bus has its new colliders on.
    private static string Pieces()
    {
        // Parent names of the objects in Moto2.dinamicObjs, followed by the active flag of
        // Bus-3/Obstacle/CollidersNew/Col1.
        return string.Join(" ", Moto2.dinamicObjs.Select(b => b.transform.parent.name)) + " " + GameObject.Find("Bus-3/Obstacle").transform.Find("CollidersNew/Col1").gameObject.active;
    }

    [Fact]
    public void TheEndOfAnOriginalRunSendsTheTimeAndShowsTheBestOfAllPlayers()
    {
        using (StandIn server = new StandIn())
        using (GameRun game = new GameRun { Proxy = server.Proxy })
        {
            // Seeds a best time of 1.25 on the server.
            server.Get("http://www.tracks.example/Motorbike/GetTime.php?Track=01_-_Basics_Bumps&Time=1.25");
            Prefs(game, "01 - Basics Bumps|1.5");
            string output = game.Run(ToTheEnd);
            // Reads the time from the last request for this track, using the invariant culture so
            // the '.' parses.
            float sent = float.Parse(Regex.Matches(server.Requests, @"Track=01_-_Basics_Bumps&Time=([\d.]+)&").Last().Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            // Rebuilds the label as minutes:seconds:hundredths. For example, 1.25 gives 00:01:25,
            // which is the expected All Players Best.
            string time = string.Format("{0:00}:{1:00}:{2:00}", (int)(sent * 0.016666668f), (int)(sent % 60f), (int)((sent - Mathf.Floor(sent)) * 100f));
            Assert.Contains("Label 'Time: " + time + "'", output);
            Assert.Contains("Label 'Track Completed\n\nAll Players Best: 00:01:25'", output);
        }
    }

    [Fact]
    public void WithTheServersStoppedTheGameStartsAndEndsARunWithoutOnlineData()
    {
        // Points the proxy at a port where nothing listens, so every online request fails.
        using (GameRun game = new GameRun { Proxy = StandIn.Stopped() })
        {
            Prefs(game, "01 - Basics Bumps|1.5");
            string output = game.Run(ToTheEnd);
            // The Online tab turns disabled, yet the run still completes without any exception
            // text.
            Assert.Contains("Grid 'Online' [disabled]", output);
            Assert.Contains("Label 'Track Completed'", output);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
