// Stand-in for the phone's native MP3 player plug-in (Android and iOS), written from its caller
// MobileSoundController. Nothing is heard: it keeps the file it read, whether it plays, is paused
// or stopped, and the volume, and prints each call to the engine's output.
// A native player calls SongEnded on the named GameObject when a song ends; this stand-in has no
// playback clock, so it never ends a song by itself (a host or test may send "SongEnded").
using System.IO;
using UnityEngine;

public class Mp3Player
{
	private enum PlayerState { Stopped, Playing, Paused }

	private string filePath;
	private PlayerState state = PlayerState.Stopped;
	private bool released;

	public Mp3Player(string gameObjectName, bool flag)
	{
		Log("created for " + (gameObjectName ?? "(null)") + ", " + flag);
	}

	public void SetVolume(float volume)
	{
		if (Released()) return;
		Log("volume " + volume.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	// Loading a file stops what was playing. A missing file leaves the player without a file.
	public void ReadMp3File(string path)
	{
		if (Released()) return;
		state = PlayerState.Stopped;
		filePath = path != null && File.Exists(path) ? path : null;
		Log(filePath != null ? "read " + path + " (" + new FileInfo(path).Length + " bytes)" : "cannot read " + path);
	}

	public void Play()
	{
		if (Released()) return;
		if (filePath == null)
		{
			Log("play: no file");
			return;
		}
		state = PlayerState.Playing;
		Log("play " + filePath);
	}

	public void Pause()
	{
		if (Released()) return;
		if (state == PlayerState.Playing)
			state = PlayerState.Paused;
		Log("pause");
	}

	public void Stop()
	{
		if (Released()) return;
		state = PlayerState.Stopped;
		Log("stop");
	}

	// Releases the player; later calls do nothing.
	public void Destroy()
	{
		if (Released()) return;
		state = PlayerState.Stopped;
		filePath = null;
		released = true;
		Log("released");
	}

	private bool Released()
	{
		if (released)
			Log("call after release ignored");
		return released;
	}

	private static void Log(string text)
	{
		Engine.Out.WriteLine("Mp3Player: " + text);
	}
}
