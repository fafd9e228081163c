/*
 * Drives a hinged flipper that swings once something strikes it from below. The flipper reacts
 * only when the striking object's position, converted into the flipper's local space, has a y
 * below the flipper's localPosition.y. After delayTime it applies torque about -z every physics
 * step, plays its clip once, and stops after delayTime+waitTime. While play is stopped, the
 * rigidbody is kinematic. Update then halves or doubles the torque to match the grandparent's x
 * scale, crossing 90, and restores the starting position and anchor.
 */
using UnityEngine;

[System.Serializable]
public class Flipper : MonoBehaviour {

	public float pushTorque;
	public float delayTime;
	public float waitTime;
	
	private bool isWaiting=false;
	private float timer=0;
	private float offsetTime=0f;
	private float innerTime=0;
	
	private HingeJoint myJoint;
	
	/// <summary>
	/// Tracks which scale the torque is tuned for, so that each crossing of 90 changes pushTorque
	/// only once; a scale of exactly 90 changes nothing.
	/// </summary>
	private bool isBig=false;
	
	private Rigidbody myRigidbody;
	
	private bool isLifting=false;
	
	private Vector3 myAnchor;
	private Vector3 myPos;
	

	private bool isInGame;
	
	private Transform myTransform;
	
	private AudioClip myClip;
	
	private AudioSource myAudio;
	
	private Vector3 colliderLocalPos;
	
	public void Start()
	{
		myAudio=audio;
	
		myTransform=transform;
		
		myRigidbody= rigidbody;
		myPos = transform.localPosition;
		
		myJoint=GetComponent(typeof(HingeJoint)) as HingeJoint;
		
		myAnchor=myJoint.anchor;
		
		myClip=myAudio.clip;
		myAudio.volume=GUISettingss.volumeFX;
		
		isInGame = (Application.loadedLevelName.Equals("Game"))?true:false;
	}
	
	// Update is called once per frame
	public void Update () {
		
		myRigidbody.isKinematic = !GUISettingss.isPlayStarted;
		
		if (GUISettingss.isPlayStarted)
		{
			return;
		}
		
		if (myTransform.parent.parent.localScale.x <90 && isBig)
		{
			transform.localPosition=myPos;
			
			myJoint.anchor=myAnchor;
			
			// pushTorque is multiplied in place, so halving then doubling returns the starting
			// value.
			pushTorque*=0.5f;
			isBig=false;
			
		}else if (myTransform.parent.parent.localScale.x >90 && !isBig)
		{
			transform.localPosition=myPos;
			
			myJoint.anchor=myAnchor;
			
			pushTorque*=2;
			isBig=true;
			
		}
		
		
		
	}
	
	public void FixedUpdate ()
	{
		if (!GUISettingss.isPlayStarted)
		{
			return;
		}
		
		
		if (isWaiting)
		{
			// Elapsed seconds since the trigger, wrapped every 60: 61 s reads as 1 s. With
			// delayTime 0.5 and waitTime 1, torque runs from 0.5 s to 1.5 s.
			timer= (Time.time-offsetTime);
			
			if (timer%60>delayTime)
			{
				
				myRigidbody.AddTorque(Vector3.forward * -pushTorque);
				// isLifting limits the sound to one play per cycle; OnCollisionEnter clears it.
				if (!isLifting)
				{
					myAudio.PlayOneShot(myClip, GUISettingss.volumeFX);
					isLifting=true;
				}
				
			}
			
			if (timer%60>(delayTime+waitTime))
			{
				isWaiting=false;
			}
		}
		
	}
	
	public void OnCollisionEnter(Collision collision) {
		
		if (GUISettingss.isOnReplay)
		{
			
			return;
		}
		
		
		// Ignores hits during replay, during a running cycle, and from layers 8, 10 and 12.
		if (isWaiting || collision.gameObject.layer ==8 || collision.gameObject.layer == 10 || collision.gameObject.layer ==12 )
		{
			return;
		}
		
		colliderLocalPos = transform.InverseTransformPoint(collision.gameObject.transform.position);
		
		if (colliderLocalPos.y < transform.localPosition.y)
		{
			
			isWaiting=true;
			isLifting=false;
			
			offsetTime=Time.time;
		}
	}

}
