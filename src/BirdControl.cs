/*
 * Flies the parent object as a bird. Each Update either flies straight for a random distance or
 * turns through a random angle around a mostly vertical axis, then picks a new leg. Start seeds
 * all the random limits, timers and the glide animation, and Update counts against them using
 * Time.time and Time.deltaTime.
 */
using UnityEngine;

[System.Serializable]
public class BirdControl : MonoBehaviour {

    public float linearSpeed = 0f;
    public float angleSpeed = 0f;
    
    float angleLimit = 0f;
    float currAngle = 0f;
    
    float distanceLimit = 0f;
    float currDistance = 0f;
    
    float currPath = 0;
    int availablePaths = 2;
    
    Vector3 rotationVect;
    
    private Transform parentTransform;
    private float flapAnimSpeed = 2f;
    private float idleAnimSpeed = 1f;
    
    private int state;
    private float timer;
    private float offsetTime;
    private float timerLimit;
    
    private float soundTime;
    private float soundOffsetTime;    
	// Use this for initialization
	void Start () {
	    animation.wrapMode = WrapMode.Loop;
	    animation.Stop();
	    // Integer Random.Range excludes the upper bound, so this gives 0 (straight leg) or 1
	    // (turning leg).
	    currPath = Random.Range(0,availablePaths);
	    // The y component is +1 or -1, so turns go left or right, while the small x and z add
	    // slight pitch and roll.
	    rotationVect = new Vector3(Random.Range(-0.1f,0.1f),Random.Range(0,2)==0?-1:1,Random.Range(-0.1f,0.1f));
	    
	    // Only the chosen path's limit is set. The other limit stays 0, and because its counter
	    // also stays 0, the 0 > 0 test in Update never ends a leg through it.
	    if(currPath == 1)
	        angleLimit = UnityEngine.Random.Range(20,360);
	    else
	        distanceLimit = Random.Range(300f,600f);
	    
	    parentTransform = transform.parent;
	    animation.CrossFade("Planeo");
	    timerLimit = Random.Range(60f,180f);
	    soundTime = Random.Range(120f,240f);
	    offsetTime = Time.time;
	    soundOffsetTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
	    
	    // For example, with linearSpeed 10 and distanceLimit 400, a straight leg ends after about
	    // 40 seconds; a turning leg ends once currAngle passes angleLimit.
	    if(currAngle > angleLimit || currDistance > distanceLimit)
	    {
	        currAngle = 0;
	        currDistance = 0;
	        currPath = Random.Range(0,availablePaths);
	        angleLimit = currPath==1?Random.Range(20,360):0;
	        distanceLimit = currPath==0?Random.Range(300f,600f):0;
	        rotationVect = new Vector3(Random.Range(-0.1f,0.1f),Random.Range(0,2)==0?-1:1,Random.Range(-0.1f,0.1f));
	    }
	    else
	    {
	        if(currPath == 1)
	        {
	            currAngle += angleSpeed*Time.deltaTime;
	            if(parentTransform.rotation.eulerAngles.x > 20 || parentTransform.rotation.eulerAngles.x < 340)
	                rotationVect.x = -rotationVect.x;
	            if(parentTransform.rotation.eulerAngles.z > 20 || parentTransform.rotation.eulerAngles.z < 340)
	                rotationVect.z = -rotationVect.z;
	            parentTransform.Rotate(rotationVect*angleSpeed*Time.deltaTime);    
	        }else{
	            currDistance += linearSpeed * Time.deltaTime;
	        }
	       	// Forward motion applies on both paths, so a turning leg curves while it advances.
	       	parentTransform.position += parentTransform.forward*Time.deltaTime*linearSpeed;
	    }
	    // Below three quarters of the height limit the bird also climbs at linearSpeed, for
	    // example 10 units per second.
	    if(parentTransform.position.y < (GUISettingss.birdLimitY * 0.75f))
	    {
	    	parentTransform.position = new Vector3(parentTransform.position.x,parentTransform.position.y + Time.deltaTime * linearSpeed, parentTransform.position.z);
	    }
	    // State 0 glides. After timerLimit seconds it starts flapping forward at double speed
	    // (state 1), plays the clip backwards once it reaches 90% of its length (state 2), and
	    // returns to gliding with a new 60 to 180 second delay when it rewinds to 10%.
	    timer = Time.time - offsetTime;
	    if(timer > timerLimit)
	    {
	    	if(state == 0)
	    	{
		    	state = 1;
		    	animation["Aleteo"].speed = flapAnimSpeed;
		    	animation.CrossFade("Aleteo");
		    }
	    	else if(state == 1)
	    	{
	    		if((animation["Aleteo"].time >= (animation["Aleteo"].length * 0.9f)))
	    		{
			    	state = 2;
			    	animation["Aleteo"].speed = -flapAnimSpeed;
			    	animation.CrossFade("Aleteo");
		    	}
		    }
	    	else
	    	{
	    		if((animation["Aleteo"].time <= (animation["Aleteo"].length * 0.1f)))
	    		{
			    	state = 0;
			    	animation.CrossFade("Planeo");
			    	timerLimit = Random.Range(60f,180f);
			    	offsetTime = Time.time;
		    	}
		    }
	    }
	    
	    timer = Time.time - soundOffsetTime;
	    if(timer > soundTime)
	    {
	    	// Without an AudioSource, soundOffsetTime is not reset, so this check repeats every
	    	// frame once the delay has passed.
	    	if(audio)
	    	{
	    	    audio.pitch = Random.Range(0.9f,1.1f);
	    		audio.volume = GUISettingss.volumeFX;
	    		audio.Play();
	    		soundTime = Random.Range(120f,240f);
	    		soundOffsetTime = Time.time;
	    	}
	    }
	}
}
