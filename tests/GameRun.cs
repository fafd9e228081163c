using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

/// <summary>
/// Runs the host program as a user would: the commands on standard input, the output returned.
/// Each run has its own folder for saved data, kept between the runs of one instance.
/// </summary>
public sealed class GameRun : IDisposable
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "trials-test-" + Guid.NewGuid().ToString("N"));
    public string Proxy;
    public string Locale;

    /// <summary>The start-up until the Settings scene is shown.</summary>
    public const string ToSettings = "wait 10";

    public string Run(params string[] commands)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        start.Environment["GAME_PERSISTENT_PATH"] = DataPath;
        start.Environment.Remove("HTTP_PROXY");
        start.Environment.Remove("http_proxy");
        if (Proxy != null) start.Environment["http_proxy"] = Proxy;
        if (Locale != null) start.Environment["LC_ALL"] = Locale;
        using (Process p = Process.Start(start))
        {
            Task<string> output = p.StandardOutput.ReadToEndAsync();
            Task<string> errors = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(string.Join("\n", commands) + "\n");
            p.StandardInput.Close();
            if (!p.WaitForExit(120000)) { p.Kill(true); throw new TimeoutException(output.Result); }
            return output.Result + errors.Result;
        }
    }

    /// <summary>Starts the game in this process, for what the host's output cannot show.</summary>
    public void StartInProcess()
    {
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", DataPath);
        Environment.SetEnvironmentVariable("http_proxy", Proxy);
        UnityEngine.Engine.Out = TextWriter.Null;
        SceneList.Register();
        UnityEngine.Engine.Start("Splash");
        Frames(300);
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++) UnityEngine.Engine.Frame();
    }

    public void Dispose()
    {
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }
}
