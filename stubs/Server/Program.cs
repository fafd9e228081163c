// Stand-in for the game's web servers: the track server (www.tracks.example: online track list,
// track files, GetTime.php, GetRating.php, SetRating.php), the rating server (www.ratings.example:
// GetRating.php), the music server (www.game-audio.example) and the ad server
// (www.studiogames.example). The game reaches it through http_proxy, so requests arrive in proxy
// form and the Host tells which server was meant. Files come from www/<host>/<path>; the scripts'
// answers are computed here from what was sent (ratings and times kept in memory, one store for
// both rating hosts). No hash is checked: the game's salts are placeholders.
//
// Start: dotnet run --project stubs/Server [PORT]   (or SERVER_PORT; default 8642)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public sealed class StandInServer : IDisposable
{
	public const int DefaultPort = 8642;

	readonly HttpListener listener = new HttpListener();
	readonly string root;
	readonly TextWriter log;
	readonly Dictionary<string, List<int>> ratings = new Dictionary<string, List<int>>();
	readonly Dictionary<string, float> bestTimes = new Dictionary<string, float>();
	Thread thread;

	public StandInServer(int port, string root, TextWriter log = null)
	{
		this.root = Path.GetFullPath(root);
		this.log = log ?? TextWriter.Null;
		Port = port;
		listener.Prefixes.Add("http://*:" + port + "/");
	}

	public int Port { get; }

	// The folder that holds www/ beside the program.
	public static string DefaultRoot => Path.Combine(AppContext.BaseDirectory, "www");

	public void Start()
	{
		listener.Start();
		thread = new Thread(Serve) { IsBackground = true, Name = "StandInServer" };
		thread.Start();
	}

	public void Dispose()
	{
		if (listener.IsListening)
			listener.Stop();
		listener.Close();
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (HttpListenerException) { return; }
			catch (ObjectDisposedException) { return; }
			catch (InvalidOperationException) { return; }
			try { Handle(context); }
			catch (Exception e) { log.WriteLine("error: " + e.Message); }
		}
	}

	void Handle(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		Uri url = request.Url;
		int status;
		byte[] body;
		string type = "text/plain";
		if (!IPAddress.IsLoopback(request.RemoteEndPoint.Address))
		{
			status = 403;
			body = Encoding.UTF8.GetBytes("loopback only");
		}
		else
		{
			string script = url.AbsolutePath.Substring(url.AbsolutePath.LastIndexOf('/') + 1);
			var query = ParseQuery(url.Query);
			switch (script)
			{
				case "GetTime.php": status = GetTime(query, out body); break;
				case "GetRating.php": status = GetRating(query, out body); break;
				case "SetRating.php": status = SetRating(query, out body); break;
				default: status = ServeFile(url, out body, out type); break;
			}
		}
		log.WriteLine(request.HttpMethod + " " + url.Host + url.PathAndQuery + " -> " + status);
		HttpListenerResponse response = context.Response;
		response.StatusCode = status;
		response.ContentType = type;
		response.ContentLength64 = body.Length;
		response.OutputStream.Write(body, 0, body.Length);
		response.Close();
	}

	// Records the time and answers the best (lowest) time so far for the track.
	int GetTime(Dictionary<string, string> query, out byte[] body)
	{
		string track = Get(query, "Track");
		if (track == "" || !TryParseFloat(Get(query, "Time"), out float time))
			return Text(400, "Track and Time wanted", out body);
		if (!bestTimes.TryGetValue(track, out float best) || time < best)
			bestTimes[track] = best = time;
		return Text(200, best.ToString(CultureInfo.InvariantCulture), out body);
	}

	// Answers the mean of the ratings given to the track; a track without ratings has none (404).
	int GetRating(Dictionary<string, string> query, out byte[] body)
	{
		string track = Get(query, "Track");
		if (!ratings.TryGetValue(track, out List<int> list))
			return Text(404, "no rating", out body);
		return Text(200, Mean(list), out body);
	}

	// Adds a rating (1 to 5) and answers the new mean.
	int SetRating(Dictionary<string, string> query, out byte[] body)
	{
		string track = Get(query, "Track");
		if (track == "" || !int.TryParse(Get(query, "Rating"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int rating) || rating < 1 || rating > 5)
			return Text(400, "Track and Rating 1-5 wanted", out body);
		if (!ratings.TryGetValue(track, out List<int> list))
			ratings[track] = list = new List<int>();
		list.Add(rating);
		return Text(200, Mean(list), out body);
	}

	int ServeFile(Uri url, out byte[] body, out string type)
	{
		type = "text/plain";
		string hostDir = Path.GetFullPath(Path.Combine(root, url.Host.ToLowerInvariant()));
		string path = Path.GetFullPath(Path.Combine(hostDir, Uri.UnescapeDataString(url.AbsolutePath).TrimStart('/')));
		if (!hostDir.StartsWith(root + Path.DirectorySeparatorChar) || !path.StartsWith(hostDir + Path.DirectorySeparatorChar) || !File.Exists(path))
			return Text(404, "not found", out body);
		body = File.ReadAllBytes(path);
		switch (Path.GetExtension(path).ToLowerInvariant())
		{
			case ".jpg": type = "image/jpeg"; break;
			case ".mp3": type = "audio/mpeg"; break;
			case ".txt": type = "text/plain"; break;
			default: type = "application/octet-stream"; break;
		}
		return 200;
	}

	static string Mean(List<int> list) => ((float)list.Average()).ToString(CultureInfo.InvariantCulture);

	static int Text(int status, string text, out byte[] body)
	{
		body = Encoding.UTF8.GetBytes(text);
		return status;
	}

	static string Get(Dictionary<string, string> query, string key) => query.TryGetValue(key, out string value) ? value : "";

	// The game writes the time with the current culture: a decimal comma is taken too.
	static bool TryParseFloat(string text, out float value) =>
		float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
		|| float.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);

	static Dictionary<string, string> ParseQuery(string query)
	{
		var result = new Dictionary<string, string>();
		foreach (string pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
			result[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
		}
		return result;
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		int port = StandInServer.DefaultPort;
		string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SERVER_PORT");
		if (!string.IsNullOrEmpty(setting) && !int.TryParse(setting, out port))
		{
			Console.Error.WriteLine("usage: Server [PORT]   (or SERVER_PORT)");
			return 2;
		}
		using var server = new StandInServer(port, StandInServer.DefaultRoot, Console.Out);
		server.Start();
		Console.WriteLine("Stand-in servers on http://127.0.0.1:" + port + "/ serving " + StandInServer.DefaultRoot + " (Ctrl+C stops)");
		var stop = new ManualResetEventSlim();
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
		AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
		stop.Wait();
		return 0;
	}
}
