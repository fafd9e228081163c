/*
 * Runs a breakable bar that explodes once both bike wheels touch it at the same time.
 * OnCollisionEnter and OnCollisionExit keep one flag per wheel; when both are set, the first rider
 * hip collider in range is marked crashed and the DetonateMe coroutine starts. DetonateMe explodes
 * the bar, hides it, moves its parent away, and after a delay moves it to layer 8. While play has
 * not started, Update rolls all of this back every frame: it stops the coroutine, clears the
 * latch, restores layer 11 and sets the visibility of the extra renderers. Impacts that do not
 * detonate play a knock sound scaled by impact speed.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class BarDetonator : MonoBehaviour {
	public AudioClip sndExplosion;
	public AudioClip obstacleSound;
	
	public Renderer[] otherRenderers;
	
	/// <summary>
	/// Latch that lets the explosion run once; only Update clears it, while play is stopped.
	/// </summary>
	private bool hasDetonated=false;
	// Check if the gameobject has collided before.
	
	
	private Collider[] nearColliders;
	private Collider iterCollider;
	
	private int colLayer;
	
	private DetonatorForce detForce;
	
	private AudioSource myAudio;
	
	/// <summary>
	/// Set on enter and cleared on exit, so detonation needs both wheels in contact at once.
	/// </summary>
	private bool touchedFrontWheel=false;
	private bool touchedRearWheel=false;
	
	private Rigidbody myRigidbody;
	
	private QuickSoundData tempSoundData;
	
	private bool isIngame=false;
	
	private float impactvel=0f;
	private float theVolume;
	private int latestFrame;
	
	private int i;
	private int j=0;
	private Transform myTransform;
	
	/// <summary>
	/// Visibility that Update copies to every entry in otherRenderers.
	/// </summary>
	private bool wereEnabled=false;
	
	
	private TrackElementControl parentControl;
	
	
	public void Start()
	{
		myRigidbody=rigidbody;
		// This is the child named "Collider", not this object; SetLayer walks its children and
		// DetonateMe moves its parent.
		myTransform = transform.Find("Collider");
		parentControl = (((transform.parent).gameObject.GetComponent(typeof(TrackElementControl))) as TrackElementControl);
		detForce = GetComponent(typeof(DetonatorForce)) as DetonatorForce;;
		myAudio= audio;
		isIngame = (Application.loadedLevelName.Equals("Game"))?true:false;
		
		wereEnabled=false;
		
		// Seeds wereEnabled as true if any extra renderer starts enabled, stopping at the first
		// one.
		for (j=0;j<otherRenderers.Length;j++)
		{
			if (otherRenderers[j].enabled)
			{
				wereEnabled=true;
				break;
			}
		}
	}
	
	public void Update()
	{
		if (!GUISettingss.isPlayStarted)
		{
			// Cancels a pending DetonateMe so its delayed SetLayer(8) cannot override the layer 11
			// reset on the next line.
			StopCoroutine("DetonateMe");
			
			hasDetonated=false;
			
			SetLayer(11);
			gameObject.renderer.enabled = true;
			
			// Outside the Game scene with a static parent, the extra renderers show while the
			// rigidbody is kinematic and hide otherwise. A dynamic parent always hides them. In
			// the Game scene with a static parent, the value is left as it is.
			if (!isIngame && !(parentControl.isDynamic))
			{
				
				if (myRigidbody.isKinematic && !wereEnabled) wereEnabled= true;
				else if (!myRigidbody.isKinematic && wereEnabled) wereEnabled=false;
			}else if (parentControl.isDynamic && wereEnabled)
			{
				wereEnabled=false;
			}
			
			for (j=0;j<otherRenderers.Length;j++)
			{
				if (otherRenderers[j]!=null)
				otherRenderers[j].enabled=wereEnabled;
			}
		}
	}
	
	 
	public void OnCollisionEnter(Collision collision)
	{
		
		
	
		// The else-if registers at most one wheel per contact event.
		if (!touchedFrontWheel && collision.gameObject.name =="FrontWheel")
		{
			touchedFrontWheel=true;
		}else if (!touchedRearWheel && collision.gameObject.name =="RearWheel") 
		{
			touchedRearWheel=true;
		}
		
		
		if(!hasDetonated && touchedFrontWheel && touchedRearWheel)
		{
			hasDetonated=true;
			
			// Searches a 200-unit sphere and marks only the first collider named "CADERA"; its
			// parent must carry RiderAnimControl.
			nearColliders= Physics.OverlapSphere(transform.position, 200f);
			
			
			
			
			
			
			foreach (Collider col in nearColliders)
			{
				if (col.name =="CADERA")
				{
					if (!(((col.transform.parent).gameObject.GetComponent(typeof(RiderAnimControl))) as RiderAnimControl).isCrashed)
					((col.transform.parent).gameObject.GetComponent(typeof(RiderAnimControl)) as RiderAnimControl).isCrashed=true;
					break;
				}
			}
			
			StartCoroutine("DetonateMe");
			
		}else if ((collision.contacts).Length >0)
		{
			// Relative velocity projected on the first contact normal. At 35 the volume is
			// volumeFX*(35-10)*0.02 = 0.5*volumeFX; at 60 it is full volumeFX. Anything at or
			// below 10 stays silent.
			impactvel = Vector3.Dot(collision.relativeVelocity, (collision.contacts[0].normal).normalized);
			if (impactvel > 10.0f) // We don't want continuous sounds
			{
				myAudio.pitch = Random.Range(0.7f, 1.4f);
				theVolume = GUISettingss.volumeFX*((impactvel-10)*0.02f);
				
				myAudio.PlayOneShot(obstacleSound, theVolume);
			}
		}
	}
	
	public void OnCollisionExit(Collision collision)
	{
		
	
		// Clearing the flag means a wheel that leaves before the other arrives does not count.
		if (touchedFrontWheel && collision.gameObject.name =="FrontWheel")
		{
			touchedFrontWheel=false;
		}else if (touchedRearWheel && collision.gameObject.name =="RearWheel") 
		{
			touchedRearWheel=false;
		}
	}
	
	
	
	
	
	
	public IEnumerator  DetonateMe()
	{
		(GetComponent(typeof(Detonator)) as Detonator).Explode();
		
		myAudio.PlayOneShot(sndExplosion, GUISettingss.volumeFX);
		
		Vector3 parentPos;
		// Only z changes, to -100; x and y of the Collider child's parent are kept.
		parentPos=myTransform.parent.position;
		parentPos.z=-100;
		myTransform.parent.position=parentPos;
		
		
		gameObject.renderer.enabled= false;
	
		for (j=0;j<otherRenderers.Length;j++)
		{
			if (otherRenderers[j]!=null)
			otherRenderers[j].enabled=false;
		}
		
		
		// Waits six times the explosion clip length, for example 9 s for a 1.5 s clip.
		yield return new WaitForSeconds(6f*sndExplosion.length);
	
		SetLayer(8);
		
	
	}
	
	
	/// <summary>
	/// Expects the Collider child's children to be named Part1 through PartN, where N is its
	/// childCount; Find returns null for any other name.
	/// </summary>
	public void SetLayer(int newLayer)
	{
		gameObject.layer=newLayer;
		
		
		for (i=1;i<=(myTransform.childCount);i++)
		{
			(myTransform.Find("Part"+i)).gameObject.layer=newLayer;
		}
	}

}
