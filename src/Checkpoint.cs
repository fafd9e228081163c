/*
 * Lights a checkpoint when an object whose name contains "Moto" enters its trigger, switching the
 * texture and playing a sound; in the Game scene it also records its pose and name in GUISettingss
 * and the hit time measured from the recorder's start. During replay Update relights it once
 * playback passes that time and turns it off on restart or when the time falls back before it.
 * Before play starts it is turned off, in the Game scene only when its name is missing from the
 * saved checkpoint list.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class Checkpoint : MonoBehaviour
{
	public Texture2D offTexture;
	public Texture2D onTexture;
	public Renderer obstacleRenderer;
	public AudioClip checkSound;
	private Transform myTransform;
	private AudioSource myAudio;
	private float hitTime = -10;
	private bool isInGame;
	private bool wasActivated;
	private int state;
	private int i;
	
	public virtual void Start ()
	{
		// Only the Game scene saves checkpoints; in other scenes Update simply turns the
		// checkpoint off before play.
		isInGame = (Application.loadedLevelName == "Game");
		myTransform = transform;
		myAudio = audio;
		state = 0;
	}

	
	public virtual void Update ()
	{
		if(GUISettingss.isOnReplay){
			if(state != 0)
				if(Time.time - Recorder.Instance.StartTime < hitTime){
					state = 0;
					obstacleRenderer.material.mainTexture = offTexture;
				}
			if(Recorder.Instance.IsRestart){
				state = 0;
				obstacleRenderer.material.mainTexture = offTexture;
				hitTime = -1;
			}
			if(Recorder.Instance.IsPause){
				return;
			}
			if(state == 0){
				if(Recorder.Instance.IsPlayback){
					if(Time.time - Recorder.Instance.StartTime >= hitTime){
						state = 1;
						obstacleRenderer.material.mainTexture = onTexture;
						myAudio.PlayOneShot(checkSound, GUISettingss.volumeFX);
					}
				}
			}
		}else if(!GUISettingss.isPlayStarted){	
			if(!isInGame){
				if(state != 0){
					state = 0;
					obstacleRenderer.material.mainTexture = offTexture;
				}
			}else{
				wasActivated = false;
				i = 0;
				while(i < GUISettingss.checkpoints.length){
					if((GUISettingss.checkpoints[i] as string).Equals(myTransform.name)){
						wasActivated = true;
						break;
					}
					i++;
				}
				if(!wasActivated){
					if(state != 0){
						state = 0;
						obstacleRenderer.material.mainTexture = offTexture;
						hitTime = -1;
					}
				}
			}
		}
	}

	public virtual void OnTriggerEnter (Collider other)
	{
		// state 0 means not yet lit, so a second entry does nothing, nor does one after a crash or
		// once the end is reached.
		if(other.gameObject.name.Contains("Moto") && state == 0 && !GUISettingss.isPilotCrashed && !GUISettingss.isEndReached){
			state = 1;
			obstacleRenderer.material.mainTexture = onTexture;
			myAudio.PlayOneShot(checkSound,GUISettingss.volumeFX);
			if(isInGame){
				GUISettingss.checkpoint = myTransform.position;
				GUISettingss.checkpointR = myTransform.rotation;
				GUISettingss.checkpoints.Add(myTransform.name);
				hitTime = Time.time - Recorder.Instance.StartTime;
			}
		}
	}

	public virtual void Main ()
	{
	}
}
