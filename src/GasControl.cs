/*
 * Turns the gas emitters and sound on when play starts and off when it stops, acting only on the
 * change, as canEmit holds the last state. A head collider entering the gas gets either a cough
 * and, 2 seconds later, a death message, or, for gas that does not kill, a cough followed by 21
 * seconds of paralysis kept in the shared PilotHead.isParalized.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class GasControl : MonoBehaviour
{
	public ParticleEmitter[] gasEmiters;
	public bool isKillerGas = true;
	private AudioSource myAudio;
	private int i;
	private bool canEmit = true;
	
	public virtual void Start ()
	{
		myAudio = audio;
	}	
	
	public virtual void Update ()
	{
		if(!GUISettingss.isPlayStarted){
			if(canEmit){
				canEmit = false;
				i = 0;
				while(i < gasEmiters.Length){
					gasEmiters[i].emit = false;
					i++;
				}  
				myAudio.Stop();
			}
		}else{
			if(!canEmit){
				canEmit = true;
				i = 0;
				while(i < gasEmiters.Length){
					gasEmiters[i].emit = true;
					i++;
				}
				myAudio.volume = GUISettingss.volumeFX;
				myAudio.Play();
			}
		}
	}

	public virtual void OnTriggerEnter (Collider other)
	{
		if(other.gameObject.name.Contains("CABEZA"))
			if(isKillerGas)
				StartCoroutine(KillRider(other.gameObject));
			else
				if(!PilotHead.isParalized)
					StartCoroutine(ParalizeRider(other.gameObject));
	}

	public virtual IEnumerator KillRider (GameObject go)
	{
		// The object may be gone by the time of each message, so it is checked before both.
		if(go)
			go.SendMessage("PlayCough");
		yield return new WaitForSeconds(2);
		if(go)
			go.SendMessage("DieFromGas");
	}

	public virtual IEnumerator ParalizeRider (GameObject go)
	{
		if(go)
			go.SendMessage("PlayCough2");
		yield return new WaitForSeconds(2);
		// A second entry during the cough leaves the paralysis to the first one.
		if(PilotHead.isParalized)
			yield break;
		PilotHead.isParalized = true;
		yield return new WaitForSeconds(21);
		if(go)
			go.SendMessage("PlayCough2");
		PilotHead.isParalized = false;
	}

	public virtual void Main ()
	{
	}
}
