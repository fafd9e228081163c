using UnityEngine;

[System.Serializable]
public class GameCamera : MonoBehaviour
{
	public float rotSmooth;
	/// <summary>
	/// Before play starts, the camera keeps moving toward negative z until its z falls below minus
	/// this value.
	/// </summary>
	public float transitionDistance;
	
	private GameObject riderHip;
	private Vector3 motopos;
	private float followX;
	private float followY;
	private float followZ;
	private Vector3 myOriginalPos;
	private Vector3 initialDirection;
	private Transform myTransform;
	
	
	private float smoothvel;
	
	private Vector3 targetPos;
	private Vector3 followPos;
	
	/// <summary>
	/// Upper limit for the follow z, kept between -1000 and -200; zooming lowers it by 50 per
	/// second and releasing raises it back.
	/// </summary>
	private float myZLim=-200;
	
	// Use this for initialization
	virtual public void Start ()
	{
		// The listener stays muted until the approach phase below sets it back to 1.
		AudioListener.volume=0;
		audio.volume=GUISettingss.volumeFX*0.2f;
		audio.loop=true;
		
		smoothvel=0;
		myTransform=transform;
		Recorder.Instance.RegisterRecordedObject(myTransform,this.GetType().ToString(),false);
	}
	
	// LateUpdate is called once per frame
	virtual public void LateUpdate ()
	{
			if(!GUISettingss.isPlayStarted)
			{
				if(RenderSettings.skybox==null)
					return;
				// Before play, the camera drifts back at 0.75 of cameraSpeed and its rotation
				// eases toward identity.
				if(myTransform.position.z>=-transitionDistance)
				{	
					float tempZ=myTransform.position.z-Time.deltaTime*GUISettingss.cameraSpeed*0.75f;
					
					Vector3 tempPos=myTransform.position;					
					
					tempPos.z=tempZ;
						
					myTransform.position=tempPos;
					
				}
				myTransform.rotation=Quaternion.Lerp(myTransform.rotation,Quaternion.identity,Time.deltaTime);
			}
			else
			{
				////////////Piloto
				if(GUISettingss.isPilotCrashed)
					motopos=riderHip.transform.position;
				else
				{
					// If the hip isn't found yet, the method returns and searches again next
					// frame.
					if(riderHip==null)
					{
						riderHip=GameObject.Find("Moto(Clone)/Rider/CADERA");
						
						myOriginalPos=myTransform.position;
						
						if(riderHip==null)
						return;
						
						motopos=GameObject.Find("Moto(Clone)/Colliders").transform.position;
						initialDirection=motopos+new Vector3(0,0,-300)-myOriginalPos;
						
					}
					
					
					else
						motopos=GameObject.Find("Moto(Clone)/Colliders").transform.position;
				}
				
				
				
				if(GUISettingss.isCameraReady)
				{
					if(Input.GetKey("z") ||  Moto2.zoom)
					{
						myZLim-=Time.deltaTime*50;
						if(myZLim<-1000)
							myZLim=-1000;
					}
					else
					{
						myZLim+=Time.deltaTime*50;
						if(myZLim>-200)
							myZLim=-200;
					}
					
					// The lerp factor scales with frame time, so at 60 fps 0.4 closes about 0.67%
					// of the gap each frame.
					followPos.x=Mathf.Lerp(followPos.x,motopos.x,0.4f*Time.deltaTime);
					followY=motopos.y+riderHip.transform.rigidbody.velocity.y*1;
					followPos.y=Mathf.Lerp(followPos.y,followY,0.3f*Time.deltaTime);	
			
					// A faster rider pushes the camera farther back; for example, speed 100 gives
					// -200 before the clamp to [-1000, myZLim].
					followZ=-(riderHip.transform.rigidbody.velocity.magnitude*1)-100;
					followPos.z=Mathf.Lerp(followPos.z,followZ,0.3f*Time.deltaTime);
					
					followPos.y=Mathf.Clamp(followPos.y,-1200,1900);
					
					
					followPos.z=Mathf.Clamp(followPos.z,-1000,myZLim);
					
					targetPos=motopos;
					
					// The smoothed x velocity, clamped to ±100, shifts the look target ahead of
					// the bike.
					smoothvel=Mathf.Lerp(smoothvel,riderHip.transform.rigidbody.velocity.x,0.3f*Time.deltaTime);
					smoothvel=Mathf.Clamp(smoothvel,-100,100);
					
					targetPos.x=targetPos.x+smoothvel;
					
					
					
					myTransform.position=followPos;
					
					
					myTransform.LookAt(targetPos);
				}
				else
				{
					// In the approach phase, audio starts once and the camera moves at half
					// cameraSpeed toward a point 300 units behind the bike.
					if(!audio.isPlaying)
					{
						AudioListener.volume=1;
						audio.Play();
					}
					initialDirection=motopos+new Vector3(0,0,-300)-myTransform.position;
					myTransform.position=myTransform.position+initialDirection.normalized*Time.deltaTime*GUISettingss.cameraSpeed*0.5f;
					
					// These clamps keep the camera's x at or past the bike's x and its z at least
					// 300 behind the bike.
					if(myTransform.position.x<motopos.x)
					{
						float tempX=motopos.x;
						
						Vector3 tempPos=myTransform.position;					
						
						tempPos.x=tempX;
							
						myTransform.position=tempPos;
						
						
					}
					
					if(myTransform.position.z>motopos.z-300)
					{
						float tempZ=motopos.z-300;
						
						Vector3 tempPos=myTransform.position;					
						
						tempPos.z=tempZ;
							
						myTransform.position=tempPos;
					}
					
					
					// The camera is ready once it is within 50 in x and no more than 320 behind in
					// z.
					if(Mathf.Abs(myTransform.position.x - motopos.x)<=50 )
						if(!(myTransform.position.z - motopos.z<-320))
							GUISettingss.isCameraReady=true;
					
					// Seeding followPos here lets follow mode start from the current spot without
					// a jump.
					followPos=myTransform.position;
					
				}
		}
	
	}
}
