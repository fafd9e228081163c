using UnityEngine;

/// <summary>
/// Shows the average frames per second over each updateInterval.
/// </summary>
[System.Serializable]
public class FPS : MonoBehaviour {

	public float updateInterval = 0.5f;
	private float accum = 0f;
	private int frames = 0;
	 
	private float timeleft;
	 
	// Use this for initialization
	void  Start (){
		timeleft = updateInterval;
	}
	
	// Update is called once per frame
	void  Update (){
		timeleft -= Time.deltaTime;
		// Dividing timeScale by deltaTime gives the rate per frame; at timeScale 1 and 0.02 s that
		// adds 50.
		accum += Time.timeScale/Time.deltaTime;
		frames++;
	 
		// Interval ended - update GUI text and start new interval
		if(timeleft <= 0.0) {
			// Mean of the per-frame rates in the interval, e.g. 25 frames summing 1250 shows
			// "50.00".
			guiText.text = string.Empty + (accum/frames).ToString("f2");
			timeleft = updateInterval;
			accum = 0f;
			frames = 0;
		}
	}
}
