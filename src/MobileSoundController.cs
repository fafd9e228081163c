/*
 * Plays background music picked at random from a downloaded song list, and caches each song on
 * disk. Start picks a cache folder for the platform and starts one playback coroutine, which waits
 * until the "Splash" level is gone, fetches the list through GetSongsInfo and then calls
 * GetNewSong over and over. These coroutines talk through the shared status string, which is empty
 * while work is pending. Desktop builds play through the AudioSource, and Android drives the
 * myPlayer field directly. On iOS a background thread plays the songs and reads filePath, volume,
 * songEnded, isPause and isExit. Cached song files hold every byte bitwise inverted and are
 * inverted back into Temp.mp3 before playing.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;

[Serializable]
public class MobileSoundController : MonoBehaviour
{
	/// <summary>
	/// Field 0 of the chosen list line. GetSongsInfo clears it, and the desktop and iOS loops wait
	/// while it is empty.
	/// </summary>
	private string song;

	private string myName;

	/// <summary>
	/// Hands a ready file to the iOS thread. The thread clears it after loading, so each assignment
	/// is played once.
	/// </summary>
	private string filePath = String.Empty;

	private float duration;

	/// <summary>
	/// Set by GetSongsInfo and GetNewSong to "", "failed", "loaded", "downloading" or "downloaded",
	/// and by PlaySongsDesktop to "playing".
	/// </summary>
	private string status = String.Empty;

	/// <summary>
	/// List lines already chosen in the current round. It is cleared once its count equals the
	/// number of lines.
	/// </summary>
	private UnityScript.Lang.Array playedSongs = new UnityScript.Lang.Array();

	private WWW www;

	private string songfilename;

	private string songspath;

	/// <summary>
	/// Path separator: "/" everywhere except the Windows player, where Start sets "\\".
	/// </summary>
	private string separator;

	/// <summary>
	/// Set when the list could not be fetched within 60 seconds. GetNewSong then uses only the
	/// cached songs.txt and song files.
	/// </summary>
	private bool offline;

	private string songs = String.Empty;

	private string songsBaseUrl;

	private float volume = 1f;

	/// <summary>
	/// Set by SongEnded and by the iOS timer. The iOS thread turns it into Stop, and the Android
	/// loop into the next song.
	/// </summary>
	private bool songEnded;

	private bool isPause;

	private bool isExit;

	private bool hasStarted;

	private Mp3Player myPlayer;

	private Thread myThread;

	public MobileSoundController()
	{
	}

	public virtual void Awake()
	{
		// Keeps this object, with its coroutines and sound, alive across scene loads.
		DontDestroyOnLoad(transform.gameObject);
	}

	public virtual void Start()
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			songspath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/Motorbike" + "/Songs";
			if (!Directory.Exists(songspath))
			{
				Directory.CreateDirectory(songspath);
			}
		}
		offline = false;
		separator = "/";
		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			songspath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/Motorbike" + "/Songs";
			if (!Directory.Exists(songspath))
			{
				Directory.CreateDirectory(songspath);
			}
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			songspath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library") + "/Caches" + "/Motorbike/Songs";
			if (!Directory.Exists(songspath))
			{
				Directory.CreateDirectory(songspath);
			}
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			// Only Android creates the field player here. PlaySongsAn, Update, GetNewSong,
			// SaveSong and the pause and quit handlers use it on Android.
			myPlayer = new Mp3Player(gameObject.name, true);
			songspath = Application.persistentDataPath + "/Songs";
			if (!Directory.Exists(songspath))
			{
				Directory.CreateDirectory(songspath);
			}
		}
		if (Application.platform == RuntimePlatform.WindowsPlayer)
		{
			string dataPath = Application.dataPath;
			dataPath = dataPath.Replace("/", "\\");
			songspath = dataPath + "\\Songs";
			separator = "\\";
			// CreateDirectory does nothing when the folder exists, so no check is needed. The
			// folder is then marked hidden.
			Directory.CreateDirectory(songspath);
			File.SetAttributes(songspath, File.GetAttributes(songspath) | FileAttributes.Hidden);
		}
		PlaySongs();
		// The thread starts after PlaySongs, so the iOS coroutine and the thread run side by side
		// from here on.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			myThread = new Thread(ThreadedPlayer);
			myThread.Start();
		}
	}

	public virtual void ThreadedPlayer()
	{
		// This local player shadows the field and belongs to the thread alone. The loop polls
		// shared fields without waiting until isExit is set.
		Mp3Player myPlayer = new Mp3Player(myName, false);
		float appliedVolume = volume;
		bool lastIsPause = false;
		bool songStopped = false;
		hasStarted = true;
		while (isExit != true)
		{
			// Volume changes written by Update are applied here, only when the value differs from
			// the last one applied.
			if (appliedVolume != volume)
			{
				appliedVolume = volume;
				myPlayer.SetVolume(appliedVolume);
			}
			// songStopped makes Stop run only once per ended song. Loading a new file resets it.
			if (hasStarted && songEnded && songStopped != true)
			{
				myPlayer.Stop();
				songStopped = true;
			}
			if (filePath != String.Empty)
			{
				songEnded = false;
				myPlayer.ReadMp3File(filePath);
				filePath = String.Empty;
				myPlayer.SetVolume(appliedVolume);
				// A newly loaded song is played only when the volume is above zero.
				if (!(appliedVolume <= 0f))
				{
					myPlayer.Play();
				}
				songStopped = false;
			}
			// On iOS, OnApplicationPause stores the inverse of the pause flag, so true here means
			// the app resumed, and the thread plays.
			if (lastIsPause != isPause)
			{
				lastIsPause = isPause;
				if (lastIsPause)
				{
					myPlayer.Play();
				}
				else
				{
					myPlayer.Pause();
				}
			}
		}
		myPlayer.Stop();
		myPlayer.Destroy();
	}

	public virtual void PlaySongs()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			StartCoroutine(PlaySongsIOS());
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			StartCoroutine(PlaySongsAn());
		}
		else
		{
			StartCoroutine(PlaySongsDesktop());
		}
	}

	public virtual IEnumerator PlaySongsDesktop()
	{
		while (Application.loadedLevelName == "Splash")
		{
			yield return new WaitForSeconds(1f);
		}
		StartCoroutine(GetSongsInfo());
		// Waits at most 60 seconds for GetSongsInfo. A failure or a timeout switches GetNewSong to
		// the cache.
		float starttime = Time.time;
		while (status == String.Empty && Time.time - starttime < 60f)
		{
			yield return null;
		}
		if (status == "failed" || Time.time - starttime >= 60f)
		{
			offline = true;
		}
		StartCoroutine(GetNewSong());
		// GetNewSong empties status before its first yield, so this waits for that call's own
		// result.
		while (status == String.Empty)
		{
			yield return null;
		}
		if (status != "failed")
		{
			while (true)
			{
				// Plays once the clip is ready, then waits for the song's duration before fetching
				// the next one. Setting "playing" stops this branch from firing again until
				// GetNewSong sets "downloading". At zero volume the branch retries every 3 seconds
				// without playing.
				if (song != String.Empty && audio.clip.isReadyToPlay && status == "downloading")
				{
					yield return new WaitForSeconds(3f);
					if (!(GUISettingss.volumeBG <= 0))
					{
						audio.Play();
						status = "playing";
						yield return new WaitForSeconds(duration);
						StartCoroutine(GetNewSong());
					}
				}
				yield return null;
			}
		}
	}

	public virtual IEnumerator PlaySongsIOS()
	{
		while (Application.loadedLevelName == "Splash")
		{
			yield return new WaitForSeconds(1f);
		}
		StartCoroutine(GetSongsInfo());
		float starttime = Time.time;
		while (status == String.Empty && Time.time - starttime < 60f)
		{
			yield return null;
		}
		if (status == "failed" || Time.time - starttime >= 60f)
		{
			offline = true;
		}
		StartCoroutine(GetNewSong());
		while (status == String.Empty)
		{
			yield return null;
		}
		if (status != "failed")
		{
			// This loop only times the song: 3 seconds plus duration after "downloaded", it sets
			// songEnded for the thread and fetches the next song.
			volume = GUISettingss.volumeBG;
			while (true)
			{
				if (song != String.Empty && status == "downloaded")
				{
					yield return new WaitForSeconds(3f);
					yield return new WaitForSeconds(duration);
					songEnded = true;
					StartCoroutine(GetNewSong());
				}
				yield return null;
			}
		}
	}

	public virtual IEnumerator PlaySongsAn()
	{
		while (Application.loadedLevelName == "Splash")
		{
			yield return new WaitForSeconds(1f);
		}
		StartCoroutine(GetSongsInfo());
		float starttime = Time.time;
		while (status == String.Empty && Time.time - starttime < 60f)
		{
			yield return null;
		}
		if (status == "failed" || Time.time - starttime >= 60f)
		{
			offline = true;
		}
		StartCoroutine(GetNewSong());
		while (status == String.Empty)
		{
			yield return null;
		}
		if (status != "failed")
		{
			// The song ends when SongEnded sets the flag. The loop then stops the player, waits 2
			// seconds and fetches the next song.
			volume = GUISettingss.volumeBG;
			myPlayer.SetVolume(volume);
			while (true)
			{
				if (songEnded)
				{
					songEnded = false;
					myPlayer.Stop();
					yield return new WaitForSeconds(2f);
					StartCoroutine(GetNewSong());
				}
				yield return null;
			}
		}
	}

	public virtual void Update()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// iOS only stores the value here, and the thread applies it. Android calls SetVolume
			// only when the value changes. Desktop sets the AudioSource volume every frame.
			volume = GUISettingss.volumeBG;
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			if (volume != GUISettingss.volumeBG)
			{
				volume = GUISettingss.volumeBG;
				myPlayer.SetVolume(volume);
			}
		}
		else
		{
			audio.volume = GUISettingss.volumeBG;
		}
	}

	public virtual IEnumerator GetSongsInfo()
	{
		// Clears the current song so the playback loops don't act on stale data during the fetch.
		song = String.Empty;
		songfilename = String.Empty;
		duration = 0f;
		WWW urlRequest = new WWW("http://www.game-audio.example/audio/mmotorbikeurl.txt");
		yield return urlRequest;
		if (!String.IsNullOrEmpty(urlRequest.error))
		{
			status = "failed";
			yield break;
		}
		// The first response is the base URL that song file names are appended to.
		songsBaseUrl = urlRequest.text;
		WWW listRequest = new WWW("http://www.game-audio.example/audio/motorbikesongs.txt");
		yield return listRequest;
		if (!String.IsNullOrEmpty(listRequest.error))
		{
			status = "failed";
			yield break;
		}
		songs = listRequest.text;
		if (Application.platform != RuntimePlatform.OSXDashboardPlayer)
		{
			// Saves the list as songs.txt so offline mode in GetNewSong can reuse it.
			File.WriteAllBytes(songspath + separator + "songs.txt", listRequest.bytes);
		}
		if (songs != String.Empty)
		{
			status = "loaded";
		}
		else
		{
			status = "failed";
		}
	}

	public virtual IEnumerator GetNewSong()
	{
		status = String.Empty;
		if (offline)
		{
			// Offline mode needs a cached songs.txt. A folder with fewer than three files also
			// counts as failure.
			if (File.Exists(songspath + separator + "songs.txt"))
			{
				www = new WWW("file://" + songspath + separator + "songs.txt");
				yield return www;
				songs = www.text;
				if (Directory.GetFiles(songspath).Length < 3)
				{
					status = "failed";
					yield break;
				}
			}
			else
			{
				status = "failed";
				yield break;
			}
		}
		// Each line of the list is one song, with comma-separated fields. Field 0 is the path or
		// name and field 2 is the duration. For example, "dir/My Song,x,200" gives "MySong.mp3"
		// with a duration of 200. Empty lines (a blank line, or the end of a last line) are no songs.
		string[] songsarray = songs.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		string choosesong = songsarray[UnityEngine.Random.Range(0, songsarray.Length)];
		string[] songparam = choosesong.Split(","[0]);
		// Spaces are removed before the directory part is stripped. For example, "a/My Song"
		// becomes "MySong".
		string songBaseName = SongFileName(songparam[0].Replace(" ", String.Empty));
		songfilename = songBaseName + ".mp3";
		// Picks again while the line was already played, or, when offline, while it has no cached
		// file. A line without a cached file counts as played, so the history also clears once
		// every cached song has played. The yield lets a frame pass between attempts.
		while (played(choosesong) || offline && (Application.platform != RuntimePlatform.OSXDashboardPlayer && !File.Exists(songspath + separator + songfilename)))
		{
			if (!played(choosesong))
				playedSongs.Add(choosesong);
			if (songsarray.Length == playedSongs.length)
				playedSongs.Clear();
			choosesong = songsarray[UnityEngine.Random.Range(0, songsarray.Length)];
			songparam = choosesong.Split(","[0]);
			songBaseName = SongFileName(songparam[0].Replace(" ", String.Empty));
			songfilename = songBaseName + ".mp3";
			yield return null;
		}
		// Once every line has been played (or skipped), the history is cleared so songs can repeat.
		playedSongs.Add(choosesong);
		if (songsarray.Length == playedSongs.length)
		{
			playedSongs.Clear();
		}
		song = songparam[0];
		int i = 0;
		if (songparam.Length < 3)
		{
			yield break;
		}
		// Field 2 is read as whole seconds. For example, "200" waits 200 seconds in the playback
		// loops.
		duration = UnityScript.Lang.UnityBuiltins.parseInt(songparam[2]);
		byte[] data = null;
		// This platform streams from the base URL and never reads or writes the cache.
		if (Application.platform == RuntimePlatform.OSXDashboardPlayer)
		{
			www = new WWW(songsBaseUrl + songfilename);
			yield return www;
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (File.Exists(songspath + separator + songfilename))
			{
				if (File.Exists(songspath + separator + "Temp.mp3"))
				{
					File.Delete(songspath + separator + "Temp.mp3");
				}
				www = new WWW("file://" + songspath + separator + songfilename);
				yield return www;
				data = www.bytes;
				// Inverting each byte undoes the cache encoding. For example, a stored 0xF0
				// becomes 0x0F. The result goes to Temp.mp3 for the thread.
				i = 0;
				while (i < data.Length)
				{
					data[i] = (byte)(~data[i]);
					i++;
				}
				File.WriteAllBytes(songspath + separator + "Temp.mp3", data);
				filePath = songspath + separator + "Temp.mp3";
			}
			else
			{
				www = new WWW(songsBaseUrl + songfilename);
				yield return www;
				// The download has already finished here, so SaveSong's isDone wait ends at once.
				StartCoroutine(SaveSong());
			}
			songEnded = false;
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			if (File.Exists(songspath + separator + songfilename))
			{
				if (File.Exists(songspath + separator + "Temp.mp3"))
				{
					File.Delete(songspath + separator + "Temp.mp3");
				}
				www = new WWW("file://" + songspath + separator + songfilename);
				yield return www;
				data = www.bytes;
				i = 0;
				while (i < data.Length)
				{
					data[i] = (byte)(~data[i]);
					i++;
				}
				File.WriteAllBytes(songspath + separator + "Temp.mp3", data);
				filePath = songspath + separator + "Temp.mp3";
				// Android plays directly: load the file, wait 1 second, then play.
				myPlayer.ReadMp3File(filePath);
				yield return new WaitForSeconds(1f);
				myPlayer.Play();
			}
			else
			{
				www = new WWW(songsBaseUrl + songfilename);
				yield return www;
				StartCoroutine(SaveSong());
			}
		}
		else if (File.Exists(songspath + separator + songfilename))
		{
			www = new WWW("file://" + songspath + separator + songfilename);
			yield return www;
			data = www.bytes;
			i = 0;
			while (i < data.Length)
			{
				data[i] = (byte)(~data[i]);
				i++;
			}
			File.WriteAllBytes(songspath + separator + "Temp.mp3", data);
			www = new WWW("file://" + songspath + separator + "Temp.mp3");
			yield return www;
			// The song is already in www, so the decoded temp file can be deleted right away.
			File.Delete(songspath + separator + "Temp.mp3");
		}
		else
		{
			www = new WWW(songsBaseUrl + songfilename);
			yield return www;
			StartCoroutine(SaveSong());
		}
		if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
		{
			// Desktop builds a streamed MPEG clip. "downloading" is the cue for PlaySongsDesktop
			// to play it, and mobile uses "downloaded".
			audio.clip = www.GetAudioClip(false, true, AudioType.MPEG);
			audio.volume = GUISettingss.volumeBG;
			status = "downloading";
		}
		else
		{
			status = "downloaded";
		}
	}

	private static string SongFileName(string name)
	{
		// Keeps the text after the last '/' or '\\'. For example, "x/y\\Song" gives "Song", and a
		// name with no separator is returned unchanged.
		int index = name.LastIndexOfAny(new char[] { '/', '\\' });
		return index >= 0 ? name.Substring(index + 1) : name;
	}

	public virtual bool played(object songLine)
	{
		// Linear scan with Boo runtime equality. The scan does not stop early, so the cost grows
		// with the history length.
		bool result = false;
		int i = 0;
		while (i < playedSongs.length)
		{
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(playedSongs[i], songLine))
			{
				result = true;
			}
			i++;
		}
		return result;
	}

	public virtual IEnumerator SaveSong()
	{
		if (Application.platform != RuntimePlatform.OSXDashboardPlayer)
		{
			while (!www.isDone)
			{
				yield return new WaitForSeconds(0.5f);
			}
			byte[] data = www.bytes;
			// On mobile, the plain downloaded bytes go to Temp.mp3 for playback before the array
			// is inverted in place.
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
			{
				if (File.Exists(songspath + separator + "Temp.mp3"))
				{
					File.Delete(songspath + separator + "Temp.mp3");
				}
				File.WriteAllBytes(songspath + separator + "Temp.mp3", data);
				filePath = songspath + separator + "Temp.mp3";
				if (Application.platform == RuntimePlatform.Android)
				{
					myPlayer.ReadMp3File(filePath);
					yield return new WaitForSeconds(1f);
					myPlayer.Play();
				}
			}
			// Inverting after the temp write means only the cache copy is stored encoded. It is
			// written only when the download had no error.
			int i = 0;
			while (i < data.Length)
			{
				data[i] = (byte)(~data[i]);
				i++;
			}
			if (string.IsNullOrEmpty(www.error))
			{
				File.WriteAllBytes(songspath + separator + songfilename, data);
			}
			else
			{
				print("Error");
			}
		}
	}

	public virtual void SongEnded()
	{
		// Marks the current song as ended. The Android and iOS playback paths read this flag.
		songEnded = true;
	}

	public virtual IEnumerator OnApplicationPause(bool pause)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// On iOS the thread plays when this flag is true, so a resume, where pause is false,
			// sets true.
			isPause = !pause;
			yield return new WaitForSeconds(1f);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			isPause = pause;
			if (!isPause)
			{
				myPlayer.Play();
			}
			else
			{
				myPlayer.Pause();
			}
		}
	}

	public virtual IEnumerator OnApplicationQuit()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// Ends the thread's loop so it stops and destroys its own player. The thread is
			// aborted after 1 second.
			isExit = true;
			yield return new WaitForSeconds(1f);
			myThread.Abort();
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			// Android frees the field player directly, because no thread owns it.
			myPlayer.Stop();
			myPlayer.Destroy();
		}
	}
}
