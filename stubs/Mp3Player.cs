// Stand-in for the phone's native MP3 player plug-in (Android and iOS), written from its caller
// MobileSoundController. Nothing is heard: it keeps the file it read, whether it plays, is paused
// or stopped, and the volume, and prints each call to the engine's output.
// A native player calls SongEnded on the named GameObject when a song ends; this stand-in has no
// playback clock, so it never ends a song by itself (a host or test may send "SongEnded").
using System.IO;
using UnityEngine;

public class Mp3Player
{
	public enum PlayerState { Stopped, Playing, Paused }

	// The GameObject the native player would call back by name, and the caller's flag (true on
	// Android, false on the iOS thread).
	public string GameObjectName { get; private set; }
	public bool Flag { get; private set; }

	public string FilePath { get; private set; }
	public int FileLength { get; private set; }
	public PlayerState State { get; private set; }
	public float Volume { get; private set; }
	public bool IsDestroyed { get; private set; }

	public Mp3Player(string gameObjectName, bool flag)
	{
		GameObjectName = gameObjectName;
		Flag = flag;
		Volume = 1f;
		State = PlayerState.Stopped;
		Log("created for " + (gameObjectName ?? "(null)") + ", " + flag);
	}

	public void SetVolume(float volume)
	{
		if (Released()) return;
		Volume = volume;
		Log("volume " + volume.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	// Loading a file stops what was playing. A missing file leaves the player without a file.
	public void ReadMp3File(string path)
	{
		if (Released()) return;
		State = PlayerState.Stopped;
		if (path != null && File.Exists(path))
		{
			FilePath = path;
			FileLength = File.ReadAllBytes(path).Length;
			Log("read " + path + " (" + FileLength + " bytes)");
		}
		else
		{
			FilePath = null;
			FileLength = 0;
			Log("cannot read " + path);
		}
	}

	public void Play()
	{
		if (Released()) return;
		if (FilePath == null)
		{
			Log("play: no file");
			return;
		}
		State = PlayerState.Playing;
		Log("play " + FilePath);
	}

	public void Pause()
	{
		if (Released()) return;
		if (State == PlayerState.Playing)
			State = PlayerState.Paused;
		Log("pause");
	}

	public void Stop()
	{
		if (Released()) return;
		State = PlayerState.Stopped;
		Log("stop");
	}

	// Releases the player; later calls do nothing.
	public void Destroy()
	{
		if (Released()) return;
		State = PlayerState.Stopped;
		FilePath = null;
		FileLength = 0;
		IsDestroyed = true;
		Log("released");
	}

	private bool Released()
	{
		if (IsDestroyed)
			Log("call after release ignored");
		return IsDestroyed;
	}

	private static void Log(string text)
	{
		Engine.Out.WriteLine("Mp3Player: " + text);
	}
}
