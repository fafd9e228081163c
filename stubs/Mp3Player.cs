// Stand-in for the phone's native MP3 player plug-in (Android and iOS), written from its caller
// MobileSoundController. Nothing is heard: it keeps the file it read, whether it plays, is paused
// or stopped, and the volume, and prints each call to the engine's output.
// Like the native player it sends SongEnded to the named GameObject when a song has played to its
// end: the song's playing time (its first MP3 frame header's bitrate and the file's length) passes
// in game time while it plays, not while paused or stopped. A file without a valid header never ends.
using System.Collections;
using System.IO;
using UnityEngine;

public class Mp3Player
{
	private enum PlayerState { Stopped, Playing, Paused }

	private string filePath;
	private PlayerState state = PlayerState.Stopped;
	private bool released;
	private float length, remaining;

	public Mp3Player(string gameObjectName, bool flag)
	{
		Log("created for " + (gameObjectName ?? "(null)") + ", " + flag);
		GameObject target = GameObject.Find(gameObjectName);
		if (target) ((MonoBehaviour)target.GetComponent(typeof(MonoBehaviour))).StartCoroutine(Clock(target));
	}

	// The playing clock, run each frame on the named object until the player is released.
	private IEnumerator Clock(GameObject target)
	{
		while (!released)
		{
			if (state == PlayerState.Playing && (remaining -= Time.deltaTime) <= 0)
			{
				state = PlayerState.Stopped;
				Log("song ended");
				target.SendMessage("SongEnded");
			}
			yield return null;
		}
	}

	// Seconds of an MPEG-1 Layer III file at the bitrate of its first frame header, else forever.
	private static float PlayingTime(string path)
	{
		byte[] b = File.ReadAllBytes(path);
		int kbps = b.Length > 2 && b[0] == 0xFF && (b[1] & 0xFE) == 0xFA && (b[2] & 0x0C) != 0x0C
			? new[] { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 }[b[2] >> 4] : 0;
		return kbps > 0 ? b.Length * 8f / (kbps * 1000) : float.PositiveInfinity;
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
		if (filePath != null) length = PlayingTime(filePath);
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
		if (state == PlayerState.Stopped)
			remaining = length;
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
