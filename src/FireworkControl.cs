/*
 * Fires one firework. In live play it goes off once timeLimit seconds into the first minute and
 * records its index and position with the shared recorder. During replay it goes off at once in
 * Start and disables itself, so Update does nothing more.
 */
using UnityEngine;

[System.Serializable]
public class FireworkControl : MonoBehaviour
{

    public int myIndex;
    private AudioSource myAudio;

    public float timeLimit = 55;
    ParticleEmitter emitter;
    private float timer;
    private float offsetTime;
    
    RecordedFirework fireworkRecorder;
    
	// Use this for initialization
	void Start ()
	{
	    fireworkRecorder = GameObject.Find("Fireworks").GetComponent(typeof(RecordedFirework)) as RecordedFirework;
	    emitter = (ParticleEmitter)GetComponent(typeof(ParticleEmitter));
	    myAudio = audio;
	    if(myAudio)
		    myAudio.pitch = UnityEngine.Random.Range(0.75f,1.5f);
	    if(GUISettingss.isOnReplay)
	    {
	        emitter.emit = true;
	        if(myAudio)
	        {
		        myAudio.volume = GUISettingss.volumeFX;
		        myAudio.Play();
		    }
		    this.enabled = false;
		    return;
	    }
	    offsetTime = Time.time;
	}
	
	// Update is called once per frame
	void Update ()
	{
	    if(GUISettingss.isOnReplay)
	        return;
	    
	    timer = Time.time - offsetTime;
	    if(timer%60 > timeLimit)
	    {
	        fireworkRecorder.RecordData((sbyte)myIndex,transform.position);
	        emitter.emit = true;
	        myAudio.volume = GUISettingss.volumeFX;
	        myAudio.Play();
	        // Pushing offsetTime 100000 seconds ahead makes timer negative, so its remainder stays
	        // below timeLimit and the firework does not fire again.
	        offsetTime = Time.time + 100000;
	    }
	}
}
