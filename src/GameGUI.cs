/*
 * Draws the in-race HUD and the end-of-track panel, and keeps the run timer and the title line in
 * step with the shared GUISettingss state. Start reads the stored best time and begins the title
 * sequence, and Update advances the timer and title as the camera becomes ready. OnGUI draws every
 * frame. Once the end is reached, it starts UpdateTrackTime, which saves a new best to PlayerPrefs
 * and asks the server for the all-players best. For online tracks, GetRating and SetRating fetch
 * or post a rating and redraw the five stars through RatingToStars.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GameGUI : MonoBehaviour
{
	public GUIStyle timerStyle;

	public GUIStyle timerStyle2;

	public GUIStyle trackStyle;

	public GUISkin leftSkin;

	public GUISkin centralSkin;

	public GUISkin rightSkin;

	public GUISkin aloneSkin;

	public GUISkin normalSkin;

	public GUISkin windowSkin;

	public GUISkin emptySkin;

	public GUIStyle messageSTyle;

	public Texture2D instructionsImage;

	public Texture2D[] playbackImgs;

	private float trackTime;

	private float timer;

	private float bestTime;

	/// <summary>
	/// Time.time at which counting began; the timer is measured from here.
	/// </summary>
	private float offsetTime;

	private int minutes;

	private int seconds;

	private int fracSec;

	private bool startCounting;

	/// <summary>
	/// Set in Start as 1 / Time.timeScale, so a later timeScale change is not picked up.
	/// </summary>
	private float conversionFactor;

	private LevelControl gameManager;

	private Camera mainCamera;

	private bool isInstructionsGone;

	private GameObject rider;

	/// <summary>
	/// Index of this track's "name|time" entry in trackTimeList, or the list length when there is
	/// none; set by GetTrackTime.
	/// </summary>
	private int timeIndex;

	private bool isTimeBeaten;

	private Rect loadErrorRect;

	private bool isWindows;

	private int supLimit;

	/// <summary>
	/// Guards UpdateTrackTime so its body runs once per finish even though OnGUI starts it every
	/// frame.
	/// </summary>
	private bool timecheck;

	/// <summary>
	/// Suffix for the finish message; empty until the server replies and after a failed request.
	/// </summary>
	private string bestonline;

	private bool facebook;

	private bool twitter;

	private bool gamecenter;

	private string fbresponse;

	/// <summary>
	/// A value of -1 or less marks the rating as unavailable and hides the rating row. It stays 0
	/// until a request finishes.
	/// </summary>
	private float rating;

	public Texture2D[] stars;

	public Texture2D emptystar;

	public Texture2D halfstar;

	public Texture2D fullstar;

	private bool rated;

	public Texture2D logoMini;

	private bool videoSaved;

	/// <summary>
	/// Added to every end-panel y coordinate, so the panel sits 50 units above centre.
	/// </summary>
	private int yOffset;

	private string titlestate;

	/// <summary>
	/// Camera-ready value from the previous Update, so the title changes only on a transition.
	/// </summary>
	private bool prevcamReady;

	/// <summary>
	/// Stays true until the camera first becomes ready, so the initial wait does not reset the
	/// title to Ready.
	/// </summary>
	private bool firstpass;

	public GameGUI()
	{
		yOffset = -50;
	}

	public virtual void Start()
	{
		firstpass = true;
		// Seeding this with the current value means a camera that is already ready does not
		// trigger GO on the first frame.
		prevcamReady = GUISettingss.isCameraReady;
		titlestate = GUISettingss.trackName.Replace("_", " ");
		// The title shows the track name with underscores as spaces, and switches to Ready after
		// 12 s unless something else changed it first.
		StartCoroutine(TimedTitleChange("Ready", 12f));
		videoSaved = false;
		if (GUISettingss.trackType == Track.ONLINE_TYPE)
		{
			StartCoroutine(GetRating());
		}
		rated = false;
		// Marks the track as rated if its name is anywhere in the rated list, which hides the
		// rating buttons.
		for (int i = 0; i < GUISettingss.ratedTracks.length; i++)
		{
			if (RuntimeServices.EqualityOperator(GUISettingss.ratedTracks[i], GUISettingss.trackName))
			{
				rated = true;
			}
		}
		bestonline = string.Empty;
		timecheck = false;
		gameManager = (LevelControl)GameObject.Find("Manager").GetComponent(typeof(LevelControl));
		mainCamera = Camera.main;
		conversionFactor = 1f / Time.timeScale;
		// Must run after trackTimeList is loaded. It also sets timeIndex, which UpdateTrackTime
		// writes to later.
		bestTime = GetTrackTime();
		isInstructionsGone = !GUISettingss.showInstructions;
		isTimeBeaten = false;
		loadErrorRect = new Rect(Camera.main.pixelWidth * 0.5f - 125f, Camera.main.pixelHeight * 0.5f - 85f, 250f, 170f);
		isWindows = Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor;
		facebook = false;
		twitter = false;
		gamecenter = false;
	}

	public virtual IEnumerator TimedTitleChange(string newTitle, float waitTime)
	{
		// The title is captured before waiting; the change is applied only if the title still
		// holds this value.
		string oldTitle = titlestate;
		yield return new WaitForSeconds(waitTime);
		// A title set meanwhile, such as GO, is not replaced.
		if (titlestate == oldTitle)
		{
			titlestate = newTitle;
		}
	}

	public virtual void Update()
	{
		// Searches by name each frame until the bike clone exists, then keeps the rider reference.
		if (rider == null && GameObject.Find("Moto(Clone)") != null)
		{
			rider = GameObject.Find("Moto(Clone)/Rider/CADERA");
		}
		// Counting starts on the first frame the camera is ready outside a replay. With no
		// checkpoints, losing camera readiness stops counting and zeroes the timer, so a restart
		// begins from 0.
		if (!startCounting && GUISettingss.isCameraReady && !GUISettingss.isOnReplay)
		{
			startCounting = true;
			offsetTime = Time.time;
		}
		else if (GUISettingss.checkpoints.length == 0 && startCounting && !GUISettingss.isCameraReady)
		{
			startCounting = false;
			timer = 0f;
		}
		if (startCounting && !GUISettingss.isEndReached)
		{
			// Example: with timeScale 0.5, 20 real seconds advance Time.time by 10, and 10 × 2
			// gives 20. The timer freezes once the end is reached.
			timer = (Time.time - offsetTime) * conversionFactor;
		}
		// Instructions close on any key press. A new-version track also closes them, because OnGUI
		// then shows only the error window.
		if ((!isInstructionsGone && Input.anyKeyDown) || GUISettingss.isTrackOfNewVersion)
		{
			isInstructionsGone = true;
		}
		if ((bool)rider)
		{
			if (!(rider.transform.position.x < 0f))
			{
				LockControl.check = true;
			}
		}
		// On the camera becoming ready, GO is shown and is cleared 12 s later unless replaced.
		if (GUISettingss.isCameraReady && !prevcamReady)
		{
			titlestate = "GO";
			firstpass = false;
			StartCoroutine(TimedTitleChange(string.Empty, 12f));
		}
		// After the first ready, losing readiness (for example on restart) brings back Ready.
		if (!GUISettingss.isCameraReady && prevcamReady && !firstpass)
		{
			titlestate = "Ready";
		}
		prevcamReady = GUISettingss.isCameraReady;
	}

	public virtual void OnGUI()
	{
		// Scales the GUI so layout uses a virtual width of widthLimit. The virtual height is
		// Screen.height × widthLimit / Screen.width in integer division, e.g. 1536 × 1024 / 2048 =
		// 768 on a 2048×1536 screen with widthLimit 1024.
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0f, new Vector3(0f, 1f, 0f)), new Vector3(1f * Screen.width / GUISettingss.widthLimit, 1f * Screen.width / GUISettingss.widthLimit, 1f));
		int widthLimit = GUISettingss.widthLimit;
		// A track needing a newer version shows only the error window and skips the rest of the
		// HUD.
		if (GUISettingss.isTrackOfNewVersion)
		{
			GUI.skin = windowSkin;
			loadErrorRect = GUI.Window(50, loadErrorRect, DisplayLoadingErrorWindow, "New Version Required");
			return;
		}
		GUI.skin = normalSkin;
		GUI.Label(new Rect(10f, (Screen.height * GUISettingss.widthLimit / Screen.width) - 25f, 200f, 20f), "Time: " + FormatTime(timer), timerStyle);
		// The best time is shown only when a stored time exists, that is, below Track.NO_TIME.
		if (!(bestTime >= Track.NO_TIME))
		{
			GUI.Label(new Rect(widthLimit - 210, (Screen.height * GUISettingss.widthLimit / Screen.width) - 25f, 200f, 20f), "Best: " + FormatTime(bestTime), timerStyle2);
		}
		GUI.Label(new Rect(widthLimit * 0.5f - 300f, (Screen.height * GUISettingss.widthLimit / Screen.width) - 25f, 600f, 20f), titlestate, trackStyle);
		if (!isInstructionsGone && !GUISettingss.isCameraReady)
		{
			GUI.Label(new Rect(widthLimit * 0.5f - 400f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width - 200f, 800f, 400f), instructionsImage);
		}
		// Everything below is the end panel, shown only after the finish and never during a
		// replay.
		if (!GUISettingss.isEndReached)
		{
			return;
		}
		if (GUISettingss.isOnReplay)
		{
			return;
		}
		// The online box is 60 units taller to make room for the rating row.
		if (GUISettingss.trackType == Track.ONLINE_TYPE)
		{
			GUI.Box(new Rect(widthLimit * 0.5f - 250f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width - 100f + yOffset, 500f, 300f), string.Empty);
		}
		if (GUISettingss.trackType == Track.ORIGINAL_TYPE)
		{
			GUI.Box(new Rect(widthLimit * 0.5f - 250f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width - 100f + yOffset, 500f, 240f), string.Empty);
		}
		if (GUISettingss.trackType == Track.CUSTOM_TYPE)
		{
			GUI.Box(new Rect(widthLimit * 0.5f - 250f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width - 100f + yOffset, 500f, 240f), string.Empty);
		}
		GUI.Label(new Rect(widthLimit * 0.5f - 120f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width - 60f + yOffset, 240f, 80f), DisplayMessage(), messageSTyle);
		// Started every frame while the panel is visible; timecheck lets only the first call do
		// any work.
		StartCoroutine(UpdateTrackTime());
		GUI.skin = leftSkin;
		if (GUI.Button(new Rect(widthLimit * 0.5f - 140f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width + 20f + yOffset, 140f, 60f), "Restart"))
		{
			// Resetting timecheck and isTimeBeaten lets the next finish save and report again.
			timecheck = false;
			videoSaved = false;
			startCounting = false;
			GUISettingss.isEndReached = false;
			gameManager.StartCoroutine(gameManager.RestartLevel(true));
			isTimeBeaten = false;
		}
		GUI.skin = centralSkin;
		if (Screen.fullScreen)
		{
			GUI.enabled = true;
		}
		GUI.skin = rightSkin;
		if (GUI.Button(new Rect(widthLimit * 0.5f + 0f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width + 20f + yOffset, 140f, 60f), "Next Track"))
		{
			// Advances through the list matching the track type and wraps to 0 past the end; e.g.
			// with 5 tracks, index 4 becomes 5, then 0. The scene is then reloaded.
			timecheck = false;
			GUISettingss.listIndex++;
			supLimit = 0;
			if (GUISettingss.trackType == Track.ORIGINAL_TYPE)
			{
				supLimit = GUISettingss.trackList.Length;
			}
			else if (GUISettingss.trackType == Track.ONLINE_TYPE)
			{
				supLimit = GUISettingss.onlineTrackList.Length;
			}
			else
			{
				supLimit = GUISettingss.customTrackList.Length;
			}
			if (GUISettingss.listIndex >= supLimit)
			{
				GUISettingss.listIndex = 0;
			}
			if (GUISettingss.trackType == Track.ORIGINAL_TYPE)
			{
				GUISettingss.trackName = GUISettingss.trackList[GUISettingss.listIndex];
			}
			else if (GUISettingss.trackType == Track.ONLINE_TYPE)
			{
				GUISettingss.trackName = GUISettingss.onlineTrackList[GUISettingss.listIndex];
			}
			else
			{
				GUISettingss.trackName = GUISettingss.customTrackList[GUISettingss.listIndex];
			}
			GUISettingss.isEndReached = false;
			Application.LoadLevel("Game");
		}
		// The rating row is only for online tracks with a rating that has not failed.
		if (rating <= -1f || GUISettingss.trackType != Track.ONLINE_TYPE)
		{
			return;
		}
		if (!rated)
		{
			GUI.Label(new Rect(widthLimit * 0.5f - 100f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width + 100f + yOffset, 200f, 30f), "Rate this Track", messageSTyle);
		}
		// The stars are drawn as boxes. When unrated, transparent buttons over the same rectangles
		// take the clicks.
		GUI.skin = emptySkin;
		GUI.Box(new Rect(widthLimit * 0.5f - 75f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width + 120f + yOffset, 30f, 30f), stars[0]);
		GUI.Box(new Rect(widthLimit * 0.5f - 45f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width + 120f + yOffset, 30f, 30f), stars[1]);
		GUI.Box(new Rect(widthLimit * 0.5f - 15f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width + 120f + yOffset, 30f, 30f), stars[2]);
		GUI.Box(new Rect(widthLimit * 0.5f + 15f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width + 120f + yOffset, 30f, 30f), stars[3]);
		GUI.Box(new Rect(widthLimit * 0.5f + 45f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width + 120f + yOffset, 30f, 30f), stars[4]);
		if (!rated)
		{
			if (GUI.Button(new Rect(widthLimit * 0.5f - 75f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width + 120f + yOffset, 30f, 30f), string.Empty))
			{
				StartCoroutine(SetRating(1));
			}
			if (GUI.Button(new Rect(widthLimit * 0.5f - 45f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width + 120f + yOffset, 30f, 30f), string.Empty))
			{
				StartCoroutine(SetRating(2));
			}
			if (GUI.Button(new Rect(widthLimit * 0.5f - 15f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width + 120f + yOffset, 30f, 30f), string.Empty))
			{
				StartCoroutine(SetRating(3));
			}
			if (GUI.Button(new Rect(widthLimit * 0.5f + 15f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width + 120f + yOffset, 30f, 30f), string.Empty))
			{
				StartCoroutine(SetRating(4));
			}
			if (GUI.Button(new Rect(widthLimit * 0.5f + 45f, (Screen.height * GUISettingss.widthLimit) * 0.5f / Screen.width + 120f + yOffset, 30f, 30f), string.Empty))
			{
				StartCoroutine(SetRating(5));
			}
		}
	}

	/// <summary>
	/// Matches the current track name against the name part of each "name|time" entry.
	/// </summary>
	public virtual bool IsTrackCompleted()
	{
		string entryName = string.Empty;
		for (int i = 0; i < GUISettingss.trackTimeList.length; i++)
		{
			entryName = (GUISettingss.trackTimeList[i] as string).Split("|"[0])[0];
			if (entryName.Equals(GUISettingss.trackName))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the 1-based position of the current track in the online list, or 0 if it is not
	/// there.
	/// </summary>
	public virtual int GetIndexFromName()
	{
		for (int i = 0; i < GUISettingss.onlineTrackList.Length; i++)
		{
			if (GUISettingss.onlineTrackList[i].Equals(GUISettingss.trackName))
			{
				return i + 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// Counts saved entries naming an original track; a name saved twice counts twice.
	/// </summary>
	public virtual int OriginalCompleted()
	{
		string entryName = string.Empty;
		int completed = 0;
		for (int i = 0; i < GUISettingss.trackList.Length; i++)
		{
			for (int j = 0; j < GUISettingss.trackTimeList.length; j++)
			{
				entryName = (GUISettingss.trackTimeList[j] as string).Split("|"[0])[0];
				if (entryName.Equals(GUISettingss.trackList[i]))
				{
					completed++;
				}
			}
		}
		return completed;
	}

	/// <summary>
	/// Scans online indices from `from` up to `to - 2` inclusive, counting saved entries for each.
	/// </summary>
	public virtual int OnlineCompleted(int from, int to)
	{
		string entryName = string.Empty;
		int completed = 0;
		for (int i = from; i < to - 1; i++)
		{
			for (int j = 0; j < GUISettingss.trackTimeList.length; j++)
			{
				entryName = (GUISettingss.trackTimeList[j] as string).Split("|"[0])[0];
				if (entryName.Equals(GUISettingss.onlineTrackList[i]))
				{
					completed++;
				}
			}
		}
		return completed;
	}

	/// <summary>
	/// Both the Ok button and the small close button go to the Settings scene.
	/// </summary>
	public virtual void DisplayLoadingErrorWindow(int windowID)
	{
		GUI.Label(new Rect(20f, 50f, 210f, 100f), "The track " + GUISettingss.trackName + " requires a new version of Motorbike, please Update to the newest version");
		if (GUI.Button(new Rect(95f, 120f, 60f, 30f), "Ok"))
		{
			Application.LoadLevel("Settings");
		}
		// Resets to the default skin for the close button, whose x is 230 on Windows and 5
		// elsewhere.
		GUI.skin = null;
		int closeButtonX;
		if (isWindows)
		{
			closeButtonX = 230;
		}
		else
		{
			closeButtonX = 5;
		}
		if (GUI.Button(new Rect(closeButtonX, 5f, 13f, 13f), string.Empty))
		{
			Application.LoadLevel("Settings");
		}
		// Called last so the buttons above get input before the window takes drags.
		GUI.DragWindow();
	}

	/// <summary>
	/// 0.016666668 is 1/60. Example: 75.5 gives 01:15:50, the last field being hundredths,
	/// truncated.
	/// </summary>
	public virtual string FormatTime(float dataTime)
	{
		minutes = (int)(dataTime * 0.016666668f);
		seconds = (int)(dataTime % 60f);
		fracSec = (int)((dataTime - Mathf.Floor(dataTime)) * 100f);
		return string.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, fracSec);
	}

	public virtual string DisplayMessage()
	{
		string message;
		if (isTimeBeaten)
		{
			message = "Track Completed\n\nNew best time: " + FormatTime(timer);
		}
		else
		{
			message = "Track Completed" + bestonline;
		}
		return message;
	}

	/// <summary>
	/// Stops at the first entry with this track's name and parses the text after "|" as its time.
	/// </summary>
	public virtual float GetTrackTime()
	{
		string entryName = string.Empty;
		timeIndex = GUISettingss.trackTimeList.length;
		for (int i = 0; i < GUISettingss.trackTimeList.length; i++)
		{
			entryName = (GUISettingss.trackTimeList[i] as string).Split("|"[0])[0];
			if (entryName.Equals(GUISettingss.trackName))
			{
				timeIndex = i;
				break;
			}
		}
		// No entry found: timeIndex stays at the list length and NO_TIME is returned.
		if (timeIndex >= GUISettingss.trackTimeList.length)
		{
			return Track.NO_TIME;
		}
		return UnityBuiltins.parseFloat((GUISettingss.trackTimeList[timeIndex] as string).Split("|"[0])[1]);
	}

	public virtual IEnumerator UpdateTrackTime()
	{
		if (!timecheck)
		{
			timecheck = true;
			// A time below the stored best overwrites this track's entry and marks the message as
			// a new best.
			if (!(timer >= bestTime))
			{
				bestTime = timer;
				GUISettingss.trackTimeList[timeIndex] = GUISettingss.trackName + "|" + timer.ToString();
				isTimeBeaten = true;
			}
			// Custom tracks skip the server. Other tracks send the time with an MD5 of the time
			// plus a fixed suffix, and show the returned best on success.
			if (GUISettingss.trackType != Track.CUSTOM_TYPE)
			{
				string hash = Md5.Md5Sum(timer.ToString() + "HASH_SALT_PLACEHOLDER");
				WWW gettime = new WWW("http://www.tracks.example/Motorbike/GetTime.php?Track=" + Uri.EscapeDataString(GUISettingss.trackName.Replace(" ", "_")) + "&Time=" + timer + "&Hash=" + hash);
				yield return gettime;
				if (gettime.error != null)
				{
					bestonline = string.Empty;
				}
				else
				{
					bestonline = "\n\nAll Players Best: " + FormatTime(UnityBuiltins.parseFloat(gettime.text));
				}
			}
			// Entries are joined with "?" between them, the reverse of the format read back from
			// "TrackTimes".
			string strTimes = string.Empty;
			for (int i = 0; i < GUISettingss.trackTimeList.length; i++)
			{
				strTimes = strTimes + GUISettingss.trackTimeList[i];
				if (i < GUISettingss.trackTimeList.length - 1)
				{
					strTimes = strTimes + "?";
				}
			}
			PlayerPrefs.SetString("TrackTimes", strTimes);
		}
	}

	/// <summary>
	/// Stops playback, waits a second, then starts it again with false.
	/// </summary>
	public virtual IEnumerator StopPlay()
	{
		Recorder.Instance.StopPlayBack();
		yield return new WaitForSeconds(1f);
		Recorder.Instance.StartPlayback(false);
	}

	/// <summary>
	/// Star i is full above i − 0.25 and half above i − 0.75. Example: 3.6 gives three full stars,
	/// then half (3.6 &gt; 3.25), then empty.
	/// </summary>
	public virtual void RatingToStars()
	{
		for (int i = 1; i < 6; i++)
		{
			if (rating > i - 0.25f)
			{
				stars[i - 1] = fullstar;
			}
			else if (rating > i - 0.75f)
			{
				stars[i - 1] = halfstar;
			}
			else
			{
				stars[i - 1] = emptystar;
			}
		}
	}

	/// <summary>
	/// Sends the track name with spaces as underscores and an MD5 of it. On error, rating becomes
	/// -1, which hides the row.
	/// </summary>
	public virtual IEnumerator GetRating()
	{
		string track = GUISettingss.trackName.Replace(" ", "_");
		string hash = Md5.Md5Sum(track + "HASH_SALT_PLACEHOLDER");
		WWW getrating = new WWW("http://www.tracks.example/Motorbike/GetRating.php?Track=" + Uri.EscapeDataString(track) + "&Hash=" + hash);
		yield return getrating;
		if (getrating.error != null)
		{
			rating = -1f;
		}
		else
		{
			rating = UnityBuiltins.parseFloat(getrating.text);
		}
		RatingToStars();
	}

	/// <summary>
	/// On success, uses the server's reply as the new rating and adds the track to ratedTracks so
	/// it stays rated. On error, rating becomes -1.
	/// </summary>
	public virtual IEnumerator SetRating(int myRating)
	{
		string track = GUISettingss.trackName.Replace(" ", "_");
		string hash = Md5.Md5Sum(track + "HASH_SALT_PLACEHOLDER");
		WWW setrating = new WWW("http://www.tracks.example/Motorbike/SetRating.php?Track=" + Uri.EscapeDataString(track) + "&Rating=" + myRating + "&Hash=" + hash);
		yield return setrating;
		if (setrating.error != null)
		{
			rating = -1f;
		}
		else
		{
			rating = UnityBuiltins.parseFloat(setrating.text);
			rated = true;
			GUISettingss.ratedTracks.Push(GUISettingss.trackName);
		}
		RatingToStars();
	}

	public virtual void Main()
	{
	}
}
