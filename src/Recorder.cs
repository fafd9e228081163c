using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Records the poses of the registered objects each frame of a run and plays them back as a
/// replay. Lives on the Game scene's Manager; Instance is set in Awake.
/// </summary>
[Serializable]
public class Recorder : MonoBehaviour
{
	[NonSerialized]
	public static Recorder Instance;

	private float startTime;
	private bool isPlayback;
	private bool isPause;
	private bool isStopping;
	private bool isRestart;
	private bool willPlaySound = true;
	private bool isRecording;
	private bool wasRunning;
	private bool inReplay;
	private float pauseTime;
	private float lastFrame;
	private List<RecordedTrack> tracks = new List<RecordedTrack>();

	/// <summary>
	/// One registered object: its recorded times and poses, and the script that moves it outside
	/// replays (switched off while the poses are played back).
	/// </summary>
	private class RecordedTrack
	{
		public Transform target;
		public string key;
		public string typeName;
		public bool isLocal;
		public int cursor;
		public List<float> times = new List<float>();
		public List<Vector3> positions = new List<Vector3>();
		public List<Quaternion> rotations = new List<Quaternion>();
		public List<Behaviour> stopped = new List<Behaviour>();
	}

	/// <summary>Time.time when the current recording or playback started.</summary>
	public float StartTime { get { return startTime; } }
	/// <summary>True while the recorded poses are being played back.</summary>
	public bool IsPlayback { get { return isPlayback; } }
	/// <summary>True while a playback is held because the application lost focus.</summary>
	public bool IsPause { get { return isPause; } }
	/// <summary>True from StopPlayBack until the next playback or recording starts.</summary>
	public bool IsStopping { get { return isStopping; } }
	/// <summary>True for one frame when a new recording starts; what was recorded before is gone.</summary>
	public bool IsRestart { get { return isRestart; } }
	/// <summary>Whether recorded sounds are played during playback.</summary>
	public bool WillPlaySound { get { return willPlaySound; } }
	/// <summary>True while a run is being recorded.</summary>
	public bool IsRecording { get { return isRecording; } }

	public virtual void Awake()
	{
		Instance = this;
	}

	public virtual void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// Registers an object whose pose is recorded each frame of a run. typeName names the script
	/// that moves it in play, which is switched off during playback; isLocal records the local pose.
	/// An object registered again under the same path takes over the recording of the one it
	/// replaces, so a respawned bike carries on the same recording.
	/// </summary>
	public virtual void RegisterRecordedObject(Transform t, string typeName, bool isLocal)
	{
		string key = typeName + "|" + PathOf(t);
		foreach (RecordedTrack track in tracks)
		{
			if ((object)track.target == t)
				return;
			if (track.key == key && Gone(track.target))
			{
				track.target = t;
				return;
			}
		}
		RecordedTrack newTrack = new RecordedTrack();
		newTrack.target = t;
		newTrack.key = key;
		newTrack.typeName = typeName;
		newTrack.isLocal = isLocal;
		tracks.Add(newTrack);
	}

	/// <summary>
	/// Starts playing the recording back from its start and puts the game in replay; silent
	/// replays leave the recorded sounds out.
	/// </summary>
	public virtual void StartPlayback(bool silent)
	{
		isRecording = false;
		isStopping = false;
		isPause = false;
		isPlayback = true;
		inReplay = true;
		willPlaySound = !silent;
		startTime = Time.time;
		GUISettingss.isOnReplay = true;
		foreach (RecordedTrack track in tracks)
		{
			track.cursor = 0;
			StopDriver(track);
		}
		ApplyPoses(0);
	}

	/// <summary>
	/// Ends the recording of the run or the playback going on. A replay stays on, rewound to the
	/// first recorded poses, until the next playback or the level's restart.
	/// </summary>
	public virtual void StopPlayBack()
	{
		isRecording = false;
		isPlayback = false;
		isPause = false;
		isStopping = true;
		if (inReplay)
		{
			foreach (RecordedTrack track in tracks)
				track.cursor = 0;
			ApplyPoses(0);
		}
	}

	public virtual void Update()
	{
		// The restart flag lasts from here to the next frame's Update, so every script sees it once.
		isRestart = false;
		// The level's restart clears isOnReplay; the replay ends and the scripts move things again.
		if (inReplay && !GUISettingss.isOnReplay)
		{
			inReplay = false;
			isPlayback = false;
			isPause = false;
			isStopping = false;
			foreach (RecordedTrack track in tracks)
				RestartDriver(track);
		}
		bool isRunning = GUISettingss.isPlayStarted && !GUISettingss.isOnReplay;
		if (isRunning && !wasRunning)
		{
			// A run from the start line begins a new recording; a respawn at a checkpoint carries
			// on the one of the same attempt, so checkpoint times stay right.
			if (GUISettingss.checkpoints == null || GUISettingss.checkpoints.length == 0)
			{
				foreach (RecordedTrack track in tracks)
				{
					track.times.Clear();
					track.positions.Clear();
					track.rotations.Clear();
				}
				startTime = Time.time;
				lastFrame = 0;
				isRestart = true;
			}
			isStopping = false;
			isRecording = true;
			RegisterRun();
		}
		wasRunning = isRunning;
		if (GUISettingss.isEndReached)
			isRecording = false;
	}

	public virtual void LateUpdate()
	{
		if (isRecording)
		{
			float timefr = Time.time - startTime;
			foreach (RecordedTrack track in tracks)
			{
				if (Gone(track.target))
					continue;
				track.times.Add(timefr);
				track.positions.Add(track.isLocal ? track.target.localPosition : track.target.position);
				track.rotations.Add(track.isLocal ? track.target.localRotation : track.target.rotation);
			}
			lastFrame = timefr;
		}
		else if (isPlayback && !isPause)
		{
			float timefr = Time.time - startTime;
			ApplyPoses(timefr);
			// Past the last recorded frame the replay holds the last poses.
			if (timefr > lastFrame)
				isPlayback = false;
		}
	}

	public virtual void OnApplicationPause(bool paused)
	{
		if (paused && isPlayback && !isPause)
		{
			isPause = true;
			pauseTime = Time.time;
		}
		else if (!paused && isPause)
		{
			// The start moves on by the time spent paused, so the replay resumes where it was.
			isPause = false;
			startTime += Time.time - pauseTime;
		}
	}

	/// <summary>
	/// Registers the parts of the bike that the run moves: the bike, its bodies, and the dynamic
	/// obstacles of the track.
	/// </summary>
	public virtual void RegisterRun()
	{
		GameObject moto = GameObject.Find("Moto(Clone)");
		if (moto != null)
		{
			RegisterRecordedObject(moto.transform, "Rigidbody", false);
			foreach (Component body in moto.GetComponentsInChildren(typeof(Rigidbody)))
				RegisterRecordedObject(body.transform, "Rigidbody", false);
		}
		if (Moto2.dinamicObjs != null)
			foreach (Rigidbody body in Moto2.dinamicObjs)
				if (body != null)
					RegisterRecordedObject(body.transform, "Rigidbody", false);
	}

	/// <summary>Puts every registered object at its last recorded pose not later than timefr.</summary>
	public virtual void ApplyPoses(float timefr)
	{
		foreach (RecordedTrack track in tracks)
		{
			if (Gone(track.target) || track.times.Count == 0)
				continue;
			while (track.cursor + 1 < track.times.Count && track.times[track.cursor + 1] <= timefr)
				track.cursor++;
			if (track.isLocal)
			{
				track.target.localPosition = track.positions[track.cursor];
				track.target.localRotation = track.rotations[track.cursor];
			}
			else
			{
				track.target.position = track.positions[track.cursor];
				track.target.rotation = track.rotations[track.cursor];
			}
		}
	}

	private void StopDriver(RecordedTrack track)
	{
		if (Gone(track.target))
			return;
		// Only a script of the game's own named type is switched off; "Rigidbody" names none.
		Type type = Type.GetType(track.typeName);
		if (type == null || !typeof(Behaviour).IsAssignableFrom(type))
			return;
		Behaviour b = track.target.GetComponent(type) as Behaviour;
		if (b != null && b.enabled)
		{
			b.enabled = false;
			track.stopped.Add(b);
		}
	}

	private void RestartDriver(RecordedTrack track)
	{
		foreach (Behaviour b in track.stopped)
			if (b != null)
				b.enabled = true;
		track.stopped.Clear();
	}

	// A destroyed object's transform: the object is gone with it.
	private static bool Gone(Transform t)
	{
		return t == null || t.gameObject == null;
	}

	private static string PathOf(Transform t)
	{
		string path = t.name;
		for (Transform p = t.parent; p != null; p = p.parent)
			path = p.name + "/" + path;
		return path;
	}
}
