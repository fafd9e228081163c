/*
 * Drives the rider's head rigidbody each frame through its CharacterJoint limits. While the static
 * paralysis flag is set, the twist limits are held at 30 and 40, and they return to -10 and 0 once
 * the flag clears. When the front wheel spins fast and the bike moves quickly, the swing limit
 * opens and torque turns the head; otherwise that limit decays to zero. Start caches the joint,
 * bike and wheel that Update uses.
 */
using UnityEngine;

[System.Serializable]
public class PilotHead : MonoBehaviour {

[System.NonSerialized]
static public bool isParalized = false;
	
public float rotSpeed = 25 * 100;
public AudioClip coughSound;
	CharacterJoint myJoint;
	float motorInput;
	Rigidbody bike;
	Rigidbody bikeWheel;
	
	void  Start () {
		isParalized = false;
		myRigidbody = rigidbody;
		myJoint = (CharacterJoint) GetComponent(typeof(CharacterJoint));
		// The head must sit five parent levels below the bike's rigidbody object.
		bike = transform.parent.parent.parent.parent.parent.rigidbody;
		bikeWheel = bike.transform.Find("TRIAL/Manubrio/FrontWheel").rigidbody;
	}
	
	Rigidbody myRigidbody;
	
	/// <summary>
	/// Makes the twist limits restore once when paralysis ends, not on every frame.
	/// </summary>
	bool wasParalyzed = false;
	void  Update () {
		//BRAINZONE
		if(isParalized)
		{
			wasParalyzed = true;
			
			         int angle = 30;
         
			        SoftJointLimit limit0 = myJoint.lowTwistLimit;
			        limit0.limit = angle;
			        myJoint.lowTwistLimit = limit0;
			
				     angle = 40;
	         
				        SoftJointLimit limit1 = myJoint.highTwistLimit;
				        limit1.limit = angle;
				        myJoint.highTwistLimit = limit1;
		}else{
			if(wasParalyzed)
			{
				wasParalyzed = false;
				
				         int angle = -10;
	         
				        SoftJointLimit limit0 = myJoint.lowTwistLimit;
				        limit0.limit = angle;
				        myJoint.lowTwistLimit = limit0;
				
					     angle = 0;
	         
					        SoftJointLimit limit1 = myJoint.highTwistLimit;
					        limit1.limit = angle;
					        myJoint.highTwistLimit = limit1;
			}
		}
		
		
		
		
		// The paralysis limits above are applied before this guard, so they still change while
		// crashed or on replay.
		if (GUISettingss.isPilotCrashed || myJoint == null || !GUISettingss.isCameraReady || bike == null || bikeWheel == null || GUISettingss.isOnReplay)
			return;
			
		//BRAINZONE 2
		if( (bikeWheel.angularVelocity.z > 1.125f && bike.velocity.magnitude > 5))
		{
		         int angle = 60;
         
		        SoftJointLimit limit1 = myJoint.swing2Limit;
		        limit1.limit = angle;
		        myJoint.swing2Limit = limit1;
		       
			// Scaled by frame time: with rotSpeed 2500 and a 0.02 s frame, the torque added is 50.
			myRigidbody.AddTorque(transform.up * Time.deltaTime * (rotSpeed));
		}else{
		    // Shrinks 50 degrees per second, clamped at 0, so a limit of 60 closes in 1.2 s.
		    if((myJoint.swing2Limit.limit - Time.deltaTime * 50) > 0)
		    {
	            SoftJointLimit limit0 = myJoint.swing2Limit;
	            limit0.limit = myJoint.swing2Limit.limit - Time.deltaTime * 50;
	            myJoint.swing2Limit = limit0;
	        }else{
		         int angle = 0;
					        SoftJointLimit limit0 = myJoint.swing2Limit;
					        limit0.limit = angle;
					        myJoint.swing2Limit = limit0;
	        }
		}
	}
	// The gas messages arrive here, on the head "CABEZA": killer gas coughs then kills, the
	// paralysing gas coughs at the start and end of the stun.
	public void PlayCough () {
		audio.PlayOneShot(coughSound, GUISettingss.volumeFX);
	}

	public void PlayCough2 () {
		audio.PlayOneShot(coughSound, GUISettingss.volumeFX);
	}

	// A hit on the head by anything that is not part of the bike crashes the rider.
	public void OnCollisionEnter (Collision collision) {
		// Objects under the same root, including the bike and rider, are ignored.
		if (collision.transform.root != transform.root)
			DieFromGas();
	}

	// Crashes the rider: the RiderAnimControl on the head's "Rider" ancestor is marked crashed.
	public void DieFromGas () {
		// Starts at the parent and stops at the first RiderAnimControl; if none is found, nothing
		// happens.
		for (Transform t = transform.parent; t != null; t = t.parent) {
			RiderAnimControl rider = (RiderAnimControl) t.GetComponent(typeof(RiderAnimControl));
			if (rider != null) {
				rider.isCrashed = true;
				return;
			}
		}
	}
}
