using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Keeps each firework shot of a run (which firework, where, when) and fires a copy of it at the
/// same time during playback. Lives on the Game scene's "Fireworks" object.
/// </summary>
[Serializable]
public class RecordedFirework : MonoBehaviour
{
	/// <summary>The firework effects by index; a copy fires at once when made during a replay.</summary>
	public GameObject[] fireworks;
	private List<float> times = new List<float>();
	private List<sbyte> indexes = new List<sbyte>();
	private List<Vector3> positions = new List<Vector3>();
	private List<GameObject> fired = new List<GameObject>();
	private int latestShot;
	private float playbackStart = -1;

	public virtual void RecordData(sbyte index, Vector3 position)
	{
		// Outside the Game scene there is no recorder; the shot is kept from time 0.
		times.Add(Time.time - (Recorder.Instance != null ? Recorder.Instance.StartTime : 0));
		indexes.Add(index);
		positions.Add(position);
	}

	public virtual void Update()
	{
		Recorder recorder = Recorder.Instance;
		if (recorder == null)
			return;
		// A new recording forgets the shots of the one before.
		if (recorder.IsRestart)
		{
			times.Clear();
			indexes.Clear();
			positions.Clear();
		}
		if (!GUISettingss.isOnReplay || !recorder.IsPlayback || recorder.IsPause)
			return;
		// Each playback start replays the shots from the first one, clearing the copies fired before.
		if (playbackStart != recorder.StartTime)
		{
			playbackStart = recorder.StartTime;
			latestShot = 0;
			foreach (GameObject copy in fired)
				if (copy != null)
					Destroy(copy);
			fired.Clear();
		}
		while (latestShot < times.Count && Time.time - recorder.StartTime >= times[latestShot])
		{
			int index = indexes[latestShot];
			if (fireworks != null && index >= 0 && index < fireworks.Length && fireworks[index] != null)
				fired.Add((GameObject)Instantiate(fireworks[index], positions[latestShot], Quaternion.identity));
			latestShot++;
		}
	}
}
