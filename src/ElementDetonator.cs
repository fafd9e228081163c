/*
 * Makes a track element blow up the first time something outside layer 10 hits it during play,
 * crashing the rider if a CADERA collider lies within 200 units. During play Update makes static
 * elements triggers and dynamic ones solid, so static elements fire through OnTriggerEnter and
 * dynamic ones through OnCollisionEnter, and both end in DetonateMe. Before play Update undoes a
 * detonation, restoring layer 11 and the renderer, and shows or hides the extra renderers by
 * wereEnabled.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class ElementDetonator : MonoBehaviour
{
	public AudioClip sndExplosion;
	public Renderer[] otherRenderers;
	private bool hasDetonated;
	private Collider[] nearColliders;
	private Collider iterCollider;
	private int colLayer;
	private DetonatorForce detForce;
	private AudioSource myAudio;
	private Rigidbody myRigidbody;
	/// <summary>
	/// Whether otherRenderers are shown; Start sets it true when any of them is enabled at the
	/// start.
	/// </summary>
	private bool wereEnabled;
	private bool isIngame;
	private TrackElementControl parentControl;
	private int j;
	
	public virtual void Start ()
	{
		myRigidbody = rigidbody;
		detForce = GetComponent(typeof(DetonatorForce)) as DetonatorForce;
		parentControl = transform.parent.gameObject.GetComponent(typeof(TrackElementControl)) as TrackElementControl;
		myAudio = audio;
		wereEnabled = false;
		isIngame = Application.loadedLevelName.Equals("Game");
		j = 0;
		while(j < otherRenderers.Length){
			if(otherRenderers[j] != null && otherRenderers[j].enabled){
				wereEnabled = true;
				break;
			}
			j++;
		}
	}

	public virtual void Update ()
	{
		if(GUISettingss.isPlayStarted){
			collider.isTrigger = !(transform.parent.gameObject.GetComponent(typeof(TrackElementControl)) as TrackElementControl).isDynamic;
			return;
		}
		hasDetonated = false;
		gameObject.layer = 11;
		gameObject.renderer.enabled = true;
		// Outside the Game scene a static element shows its extra renderers while its rigidbody is
		// kinematic; in any scene a dynamic element hides them.
		if(!isIngame && (!parentControl.isDynamic)){
			if(myRigidbody.isKinematic && !wereEnabled)
				wereEnabled = true;
			else if(!myRigidbody.isKinematic && wereEnabled)
				wereEnabled = false;
		}else if(parentControl.isDynamic){
			if(wereEnabled)
				wereEnabled = false;
		}
		
		j = 0;
		while(j < otherRenderers.Length){
			if(otherRenderers[j] != null)
				otherRenderers[j].enabled = wereEnabled;
			j++;
		}
	}

	public virtual void OnCollisionEnter (Collision collision)
	{
		if(!GUISettingss.isPlayStarted)
			return;
		if((!hasDetonated) && (collision.gameObject.layer != 10)){
			// Hits from layer 9 get a push power of 200, anything else 1500.
			if(collision.gameObject.layer == 9)
				detForce.power = 200;
			else
				detForce.power = 1500;
			nearColliders = Physics.OverlapSphere(transform.position, 200);
			int i = 0;
			Collider[] tempArray = nearColliders;
			while(i < tempArray.Length){
				// Only the first CADERA collider found is used, and its rider's crash flag is only
				// set here, never cleared.
				if(tempArray[i].name == "CADERA"){
					if(!(tempArray[i].transform.parent.gameObject.GetComponent(typeof(RiderAnimControl)) as RiderAnimControl).isCrashed)
						(tempArray[i].transform.parent.gameObject.GetComponent(typeof(RiderAnimControl)) as RiderAnimControl).isCrashed = true;
					break;
				}
				i++;
			}
			DetonateMe();
		}
	}

	public virtual void OnTriggerEnter (Collider collider)
	{
		if(!GUISettingss.isPlayStarted)
			return;
		if((!hasDetonated) && (collider.gameObject.layer != 10)){
			if(collider.gameObject.layer == 9)
				detForce.power = 200;
			else
				detForce.power = 1500;
			nearColliders = Physics.OverlapSphere(transform.position, 200);
			int i = 0;
			Collider[] tempArray = nearColliders;
			while(i < tempArray.Length){
				if(tempArray[i].name == "CADERA"){
					if(!(tempArray[i].transform.parent.gameObject.GetComponent(typeof(RiderAnimControl)) as RiderAnimControl).isCrashed)
						(tempArray[i].transform.parent.gameObject.GetComponent(typeof(RiderAnimControl)) as RiderAnimControl).isCrashed = true;
					break;
				}
				i++;
			}
			DetonateMe();
		}
	}

	public virtual void DetonateMe ()
	{
		(GetComponent(typeof(Detonator)) as Detonator).Explode();
		myAudio.PlayOneShot(sndExplosion,GUISettingss.volumeFX);
		gameObject.renderer.enabled = false;
		j = 0;
		while(j < otherRenderers.Length){
			if(otherRenderers[j] != null)
				otherRenderers[j].enabled = false;
			j++;
		}
		// Layer 8 and hasDetonated keep the spent element from going off again until Update resets
		// both once play stops.
		gameObject.layer = 8;
		hasDetonated = true;
	}

	public virtual void Main ()
	{
	}
}
