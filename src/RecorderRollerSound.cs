using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records a roller's sound (playing or not, and its pitch) each time it changes during a run,
/// and replays it during playback in place of the roller's own sound script.
/// </summary>
[Serializable]
public class RecorderRollerSound : MonoBehaviour
{
	private AudioSource myAudio;
	private HingeSound hingeSound;
	private float volume;
	private List<float> times = new List<float>();
	// A pitch of 0 means the sound stopped at that time.
	private List<float> pitches = new List<float>();
	private float lastPitch;
	private int latestFrame;
	private float playbackStart = -1;

	public virtual void InitScript(float volume)
	{
		this.volume = volume;
		myAudio = audio;
		hingeSound = GetComponent(typeof(HingeSound)) as HingeSound;
		times.Clear();
		pitches.Clear();
		lastPitch = 0;
	}

	public virtual void Update()
	{
		Recorder recorder = Recorder.Instance;
		if (recorder.IsRestart)
		{
			times.Clear();
			pitches.Clear();
			lastPitch = 0;
		}
		if (!GUISettingss.isOnReplay)
		{
			if (hingeSound != null && !hingeSound.enabled)
				hingeSound.enabled = true;
			playbackStart = -1;
			return;
		}
		// During a replay the roller does not spin, so its own script would only stop the sound.
		if (hingeSound != null && hingeSound.enabled)
			hingeSound.enabled = false;
		if (!recorder.IsPlayback || recorder.IsPause)
		{
			if (!recorder.IsPause && myAudio.isPlaying)
				myAudio.Stop();
			return;
		}
		if (playbackStart != recorder.StartTime)
		{
			playbackStart = recorder.StartTime;
			latestFrame = -1;
		}
		float timefr = Time.time - recorder.StartTime;
		while (latestFrame + 1 < times.Count && times[latestFrame + 1] <= timefr)
		{
			latestFrame++;
			if (pitches[latestFrame] <= 0 || !recorder.WillPlaySound)
				myAudio.Stop();
			else
			{
				myAudio.volume = volume;
				myAudio.pitch = pitches[latestFrame];
				if (!myAudio.isPlaying)
					myAudio.Play();
			}
		}
	}

	public virtual void LateUpdate()
	{
		if (!Recorder.Instance.IsRecording)
			return;
		float pitch = myAudio.isPlaying ? myAudio.pitch : 0;
		// Only changes are kept; small pitch drifts are not.
		if (Mathf.Abs(pitch - lastPitch) > 0.01f || (pitch == 0) != (lastPitch == 0))
		{
			times.Add(Time.time - Recorder.Instance.StartTime);
			pitches.Add(pitch);
			lastPitch = pitch;
		}
	}
}
