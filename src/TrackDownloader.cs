using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Downloads the online track list at start-up and one online track on request. One instance lives
/// across scene loads; GetInstance creates it the first time it is asked.
/// </summary>
[Serializable]
public class TrackDownloader : MonoBehaviour
{
	// The online tracks live beside the time and rating scripts on the track server.
	public string serverUrl = "http://www.tracks.example/Motorbike/";
	public string listFile = "TrackList.txt";
	public string tracksDir = "Tracks/";

	[NonSerialized]
	public bool isListLoaded = false;		//Set when the list download has finished, also when it failed
	[NonSerialized]
	public bool isTrackLoaded = false;		//Set when DownloadTrack has the track data
	[NonSerialized]
	public bool errorLoading = false;		//Set on a failed download; callers set it to cancel
	[NonSerialized]
	public byte[] trackData = null;			//The downloaded .trk file

	[NonSerialized]
	private static TrackDownloader instance;
	[NonSerialized]
	private int downloadCount = 0;			//Only the latest download may write its result

	public static TrackDownloader GetInstance()
	{
		if (instance == null)
		{
			GameObject go = new GameObject("TrackDownloader");
			instance = go.AddComponent(typeof(TrackDownloader)) as TrackDownloader;
			DontDestroyOnLoad(go);
		}
		return instance;
	}

	public virtual void Start()
	{
		StartCoroutine(DownloadTrackList());
	}

	/// <summary>
	/// Each line of the list is "name|author|...", the name with spaces. The long list keeps the
	/// whole lines and the short list only the names, index-aligned. A failed download leaves both
	/// lists empty, so start-up goes on offline.
	/// </summary>
	public virtual IEnumerator DownloadTrackList()
	{
		isListLoaded = false;
		WWW request = new WWW(serverUrl + listFile);
		yield return request;

		string[] names = new string[0];
		string[] longNames = new string[0];
		if (string.IsNullOrEmpty(request.error))
		{
			UnityScript.Lang.Array shortList = new UnityScript.Lang.Array();
			UnityScript.Lang.Array longList = new UnityScript.Lang.Array();
			string[] lines = request.text.Split("\n"[0]);
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].Trim();
				if (line.IndexOf("|") <= 0)			//Blank or broken lines are left out; the menu splits every entry
					continue;
				shortList.Add(line.Split("|"[0])[0].Trim());
				longList.Add(line);
			}
			names = (string[])shortList.ToBuiltin(typeof(string));
			longNames = (string[])longList.ToBuiltin(typeof(string));
		}
		else
			print("Track list not loaded: " + request.error);

		TrackRepository.Instance.TrackList = names;
		TrackRepository.Instance.LongTrackList = longNames;
		isListLoaded = true;
	}

	/// <summary>
	/// Downloads one online track; trackFileName has underscores in place of spaces. A caller
	/// cancels by setting errorLoading, and a newer download replaces an older one.
	/// </summary>
	public virtual IEnumerator DownloadTrack(string trackFileName)
	{
		isTrackLoaded = false;
		errorLoading = false;
		int myDownload = ++downloadCount;

		WWW request = new WWW(serverUrl + tracksDir + trackFileName + ".trk");
		while (!request.isDone)
		{
			if (errorLoading || myDownload != downloadCount)		//Cancelled or replaced
				yield break;
			yield return null;
		}
		if (errorLoading || myDownload != downloadCount)
			yield break;

		if (!string.IsNullOrEmpty(request.error) || request.bytes == null || request.bytes.Length == 0)
		{
			print("Track " + trackFileName + " not loaded: " + request.error);
			errorLoading = true;
			yield break;
		}
		trackData = request.bytes;
		isTrackLoaded = true;
	}
}
