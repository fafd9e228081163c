/*
 * Runs a lift platform on a configurable joint. Normally a constant downward force holds it down.
 * A collision from above starts a cycle: after delayTime the force turns upward and the up sound
 * plays once. After delayTime+waitTime the cycle ends, the down sound plays and the downward force
 * resumes. While play is stopped, the lift is kinematic. Update then halves or doubles pushForce
 * and sets the joint limit to 10 or 11.45, depending on whether the grandparent's x scale is below
 * or above 90.
 */
using UnityEngine;

[System.Serializable]
public class Lift : MonoBehaviour {

	public float pushForce;
	public float delayTime;
	public float waitTime;
	
	public AudioClip upListSound;
	public AudioClip downLiftSound;
	
	private bool isWaiting=false;
	private float timer=0f;
	private float offsetTime=0f;
	private float innerTime=0f;
		
	private ConfigurableJoint myJoint;
	
	private Rigidbody myRigidbody;
	
	/// <summary>
	/// Keeps each scale change to a single adjustment; for example, pushForce 100 becomes 200 above
	/// scale 90 and returns to 100 below it.
	/// </summary>
	private bool isBig=false;
	/// <summary>
	/// Limits the up sound to one play per cycle; it is cleared when a new cycle starts.
	/// </summary>
	private bool isSounding=false;		
		
	private bool isInGame;
	
	
	
	private Transform myTransform;
	private AudioSource myAudio;
	
	
	private Vector3 colliderLocalPos;
	
	public void Start () {
		
		myAudio = audio;
	
		myTransform = transform;
		myRigidbody=rigidbody;
		
		myJoint=GetComponent(typeof(ConfigurableJoint)) as ConfigurableJoint;
		
		isInGame = (Application.loadedLevelName.Equals("Game"))?true:false;
		
	}
	
	
	public void Update () {
	
		
		myRigidbody.isKinematic = !GUISettingss.isPlayStarted;
				
		if (GUISettingss.isPlayStarted)
		{
			return;
		}
		
		
		
		
		if (myTransform.parent.parent.localScale.x <90 && isBig)
		{
			// Both scale branches reset the anchor to the same fixed point.
			myJoint.anchor = new Vector3(0,1.025001f,0);
			
			pushForce*=0.5f;
			
			SoftJointLimit linearLimit=myJoint.linearLimit;
			linearLimit.limit=10;
			myJoint.linearLimit=linearLimit;
			
			isBig=false;
		}else if (myTransform.parent.parent.localScale.x >90 && !isBig)
		{
			myJoint.anchor = new Vector3(0,1.025001f,0);
			
			pushForce*=2;
			
			SoftJointLimit linearLimit=myJoint.linearLimit;
			linearLimit.limit=11.45f;
			myJoint.linearLimit=linearLimit;
			
			isBig=true;
			
		}
	
	}
	
	public void FixedUpdate()
	{
		if (!GUISettingss.isPlayStarted)
		{
			return;
		}
		
		if (isWaiting)
		{
			// Seconds since landing.
			timer= (Time.time-offsetTime);
		
			if (timer>delayTime)
			{
				myRigidbody.AddForce(Vector3.up * (pushForce));
				if (!isSounding)
				{
					myAudio.PlayOneShot(upListSound, GUISettingss.volumeFX);
					isSounding=true;
				}
			}
			if (timer>(delayTime+waitTime))
			{
				isWaiting=false;
					myAudio.PlayOneShot(downLiftSound, GUISettingss.volumeFX);
			}
		}else
		{
			// Outside a cycle the same magnitude pulls down, which keeps the lift at its low end
			// between rides.
			myRigidbody.AddForce(Vector3.up * (-pushForce));
		}
	}
	
	public void OnCollisionEnter(Collision collision) {
		if (GUISettingss.isOnReplay)
		{
			return;
		}
		// A running cycle, a replay, or hits from layers 8, 10 and 12 cannot start another cycle.
		if (isWaiting||collision.gameObject.layer==8||collision.gameObject.layer==10||collision.gameObject.layer==12)
		{
			return;
		}
		
		colliderLocalPos = myTransform.InverseTransformPoint(collision.gameObject.transform.position);
		
		// Only a collider above the lift, in the lift's own space, starts the cycle.
		if (colliderLocalPos.y>0)
		{
			isWaiting=true;
			isSounding=false;
			
			offsetTime=Time.time;
		}
	}

}
