/*
 * Runs a guillotine blade as a two-state loop on a configurable joint. In state 2 it pushes up
 * until local y reaches -0.2, snaps to 0 and waits waitTime. In state 1 it pushes down until y
 * reaches -3.1, clamps there, plays the hit sound and waits three times waitTime. The rising sound
 * plays when that long wait ends. A collision while falling skips straight to the long wait and
 * rising. While play is stopped, the blade is kinematic and reset to its start position. Update
 * triples both forces and widens the joint limit when the grandparent's x scale is above 90.
 */
using UnityEngine;

[System.Serializable]
public class Guillotine : MonoBehaviour {

	public float fallForce;
	public float upForce;
	public float waitTime;
	
	public AudioClip risingSound;
	
	public AudioClip fallHitSound;
	
	/// <summary>
	/// Starts at 2, so the first move is upward with no wait.
	/// </summary>
	private int state;
	
	private bool isWating=false;
	
	private float timer=0;
	private float offsetTime=0f;
	
	private float bounceSpeed;
	
	private float innerWaitTime;															  
	
	private ConfigurableJoint myJoint;
	private Vector3 myAnchor;
	
	
	private bool isBig=false;
	
	private Vector3 origPos;
	
	private Rigidbody myRigidbody;
	private Transform myTransform;
	
	private float innerUpForce;
	private float innerFallForce;
	
	private bool isInGame; 
	
	private AudioSource myAudio;
	
	public void Start()
	{
		
		
		myAudio=audio;
	
		myTransform= transform;
		
		myRigidbody=rigidbody;
		
		offsetTime=Time.time;
		
		myJoint=GetComponent(typeof(ConfigurableJoint)) as ConfigurableJoint;
		
		state=2;
		
		myAnchor=myJoint.anchor;
		
		origPos=gameObject.transform.localPosition;
		
		// Replaces the inspector clip with the obstacle sound from TerrainControl on the
		// "Terrains" object.
		fallHitSound=(((GameObject.Find("Terrains")).GetComponent(typeof(TerrainControl))) as TerrainControl).GetObstacleSound();
		
		innerFallForce=fallForce;
		innerUpForce=upForce;
		
		isInGame = (Application.loadedLevelName.Equals("Game"))?true:false;
	}
	
	public void Update ()
	{
		
		myRigidbody.isKinematic = !GUISettingss.isPlayStarted;
		
		
		if (GUISettingss.isPlayStarted)
		{
			return;
		}
		
		
		SoftJointLimit linearLimit;
		// The limit goes to 80 for the small scale and 150 for the big one; forces are rebuilt
		// from the public values each time, so repeated switches do not compound.
		if (myTransform.parent.parent.localScale.x <90 && isBig)
		{
			myJoint.anchor=myAnchor;
			linearLimit=myJoint.linearLimit;
			linearLimit.limit=80;
			myJoint.linearLimit=linearLimit;
			
			innerFallForce=fallForce;
			innerUpForce=upForce;
			
			isBig=false;
			
		}else if (myTransform.parent.parent.localScale.x >90 && !isBig)
		{
			myJoint.anchor=myAnchor;
			
			linearLimit=myJoint.linearLimit;
			linearLimit.limit=150;
			myJoint.linearLimit=linearLimit;
			
			innerFallForce=fallForce*3;
			innerUpForce=upForce*3;
			
			isBig=true;
			
		}
		
	}
	
	public void FixedUpdate ()
	{
		if (!GUISettingss.isPlayStarted)
		{
			gameObject.transform.localPosition=origPos;
			state=2;
			return;
		}
									
		if (isWating)
		{
			timer=Time.time-offsetTime;
			
			// With waitTime 1, the blade rests 1 s at the top and 3 s at the bottom. Only the
			// bottom wait ends in state 2, so only that one plays the rising sound.
			if (timer > innerWaitTime)
			{
				isWating=false;
				if (state==2) myAudio.PlayOneShot(risingSound, GUISettingss.volumeFX);
			}
			// No force is applied while waiting; the blade is held only by the joint.
			return;
		}
		
		if (state == 1)
		{
			myRigidbody.AddForce(-Vector3.up*innerFallForce);
			if (myTransform.localPosition.y <=-3.1f)
			{
				
				Vector3 localPos=myTransform.localPosition;
				localPos.y = -3.1f;
				myTransform.localPosition=localPos;
				
				state=2;
				
				myAudio.PlayOneShot(fallHitSound, GUISettingss.volumeFX);
				
				innerWaitTime=waitTime*3;
				offsetTime=Time.time;
				isWating=true;
			}
		}else if (state==2) // 1-> Cae  2->Sube
		{
			myRigidbody.AddForce(Vector3.up*innerUpForce);
			if (myTransform.localPosition.y>=-0.2f)
			{
				
				Vector3 localPos=myTransform.localPosition;
				localPos.y = 0;
				myTransform.localPosition=localPos;
				
				isWating=true;
				// Cuts off the rising sound when the blade reaches the top.
				myAudio.Stop();
				innerWaitTime=waitTime;
				state=1;
				offsetTime=Time.time;
			}
		}
		

                
	}
	
	
	public void OnCollisionEnter(Collision collision) {
		
		if (GUISettingss.isOnReplay)
		{
			return;
		}
		
		
		// Only a hit during the fall matters. It reverses the blade as if it had landed, with the
		// same three-times wait.
		if (state!=2)
		{
			state=2;
			isWating=true;
			
			myAudio.PlayOneShot(fallHitSound, GUISettingss.volumeFX);
			
			innerWaitTime=waitTime*3;
			offsetTime=Time.time;
		}
	}
}
