/*
 * Switches a set of gas particle emitters and their sound on or off to follow the global
 * play-started flag, and reacts to trigger colliders whose object name contains "CABEZA". Killer
 * gas makes that object cough and then die two seconds later; other gas makes it cough, then holds
 * the shared paralysis flag for 21 seconds.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class GasEmitterController : MonoBehaviour
{
	public ParticleEmitter[] gasEmiters;
	public bool isKillerGas= true;
	private AudioSource myAudio;
	private int i;
	/// <summary>
	/// Holds the last state applied, so emitters and audio are switched once per change rather than
	/// every frame.
	/// </summary>
	private bool canEmit= true;
	public virtual void Start()
	{
		myAudio = audio;
	}
	public virtual void Update()
	{
		if(!GUISettingss.isPlayStarted)
		{
			if(canEmit)
			{
				canEmit = false;
				for (i = 0; i < gasEmiters.Length; i++)
				{
					gasEmiters[i].emit = false;
				}
				myAudio.Stop();
			}
		}
		else
		{
			if(!canEmit)
			{
				canEmit = true;
				for (i = 0; i < gasEmiters.Length; i++)
				{
					gasEmiters[i].emit = true;
				}
				myAudio.volume = GUISettingss.volumeFX;
				myAudio.Play();
			}
		}
	}
	public virtual void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.name.Contains("CABEZA"))
		{
			if(isKillerGas)
			{
				StartCoroutine(KillRider(other.gameObject));
			}
			else
			{
				if (!PilotHead.isParalized)
				{
					StartCoroutine(ParalizeRider(other.gameObject));
				}
			}
		}
	}
	public virtual IEnumerator KillRider(GameObject go)
	{
		go.SendMessage("PlayCough");
		yield return new WaitForSeconds(2f);
		// The object may be destroyed during the wait, and a destroyed Unity object tests false
		// here.
		if (go)
			go.SendMessage("DieFromGas");
	}
	public virtual IEnumerator ParalizeRider(GameObject go)
	{
		go.SendMessage("PlayCough2");
		yield return new WaitForSeconds(2f);
		// A second entry during the cough leaves the paralysis to the first one.
		if (PilotHead.isParalized)
			yield break;
		PilotHead.isParalized = true;
		yield return new WaitForSeconds(21f);
		if (go)
			go.SendMessage("PlayCough2");
		// Cleared even if the head object no longer exists.
		PilotHead.isParalized = false;
	}
}
