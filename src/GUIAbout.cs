/*
 * Draws the about screen. A logo, a credit line and a second logo rotate every 12 seconds, while
 * the title, version, credit text and store buttons stay on screen. Start builds a URL-encoded
 * email subject from the edition, version, store marker and device model, and the static unlocked
 * and amznVersion flags choose which texts and links OnGUI shows.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GUIAbout : MonoBehaviour
{
	public GUIStyle CustomText;
	public GUIStyle TitleText;
	public Texture2D quabeTixLogo;
	public Texture2D GameLogo;
	[System.NonSerialized]
	public static object unlocked;

	[System.NonSerialized]
	public static bool amznVersion = false;
    
    /// <summary>
    /// Selects which of the three rotating panels OnGUI draws (0, 1 or 2); TimeSequencer advances
    /// it.
    /// </summary>
    int seqstate;
	
	public GUISkin skinrest;
	int gameLogoSize;
	int quabeTixLogoSize;
	int yShift;
    public string emailSubject = string.Empty;

    public string appStore = "NA";
    public string liteHD = string.Empty;
    public string device = "NA";
	
	// Use this for initialization
	void  Start ()
	{
	    seqstate = 0;
		StartCoroutine(TimeSequencer());
		// Single-letter store marker for the subject: A when PlayIntroSound.sAmzn is set, G
		// otherwise.
		appStore = PlayIntroSound.sAmzn?"A":"G";
		liteHD = PlayIntroSound.sLite?"Lite":"HD";
		device = SystemInfo.deviceModel.Replace("Amazon ",string.Empty);
		// %20 encodes the spaces for the mailto link. For example, the Lite edition at version 1.2
		// from store G on device model X gives Motorbike%20Lite%201.2.G%20X.
		emailSubject = "Motorbike" + "%20" + liteHD + "%20" + PlayIntroSound.gameversion + "." + appStore + "%20" + device;
	}
	
	public void  OnGUI ()
	{
	    // Scales all GUI coordinates uniformly by Screen.width / widthLimit, so the layout is
	    // written for a virtual width of widthLimit. With widthLimit 1024 on a 2048-pixel-wide
	    // screen, every rect is drawn at double size.
	    GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0, 1, 0)), new Vector3((1.0f * Screen.width) / GUISettingss.widthLimit, (1.0f * Screen.width) / GUISettingss.widthLimit , 1));
        int widthLimit = GUISettingss.widthLimit;
        // Disables the buttons while the app is quitting.
        GUI.enabled = !GUINavegation.quitting;
		GUI.skin = skinrest;
        
        if(seqstate == 0)
   	    	GUI.Box(new Rect(widthLimit/2 - 256,60,512,512),GameLogo);
        	
        if(seqstate == 1)
	    	GUI.Label(new Rect(widthLimit/2 - 200,300,400,80),"Created by",TitleText);
	    
        if(seqstate == 2)
   	    	GUI.Box(new Rect(widthLimit/2 - 256,60,512,512),quabeTixLogo);
   	    
        string credits = null;
        // unlocked is an object and is converted to a boolean here. When true, the full-version
        // title and thanks text show; otherwise the lite title and purchase prompt show.
        if(Boo.Lang.Runtime.RuntimeServices.ToBool(unlocked))
        {
	    	GUI.Label(new Rect(widthLimit/2 - 200,80,400,80),"Motorbike",TitleText);
        	credits = "Thank you for supporting our developing efforts.\n\nFind more games and information at www.studio.example.\n\nSend your questions or comments to info@studio.example.";
        }else{
	    	GUI.Label(new Rect(widthLimit/2 - 200,80,400,80),"Motorbike Lite",TitleText);
        	credits = "If you enjoy this game and want to play the unlimited version,\nplease support our efforts by purchasing the Motorbike HD game on the App Store.\n\nFind more games and information at www.studio.example.";
        }
        
    	GUI.Label(new Rect(widthLimit/2 - 60,110,400,80),"Version " + PlayIntroSound.gameversion,CustomText);

        GUI.Label(new Rect(widthLimit/2 - 320,500,500,400),credits,CustomText);
        
        if(Boo.Lang.Runtime.RuntimeServices.ToBool(unlocked))
        {
          if(GUI.Button(new Rect(widthLimit/2 + 200,480,140,60),"More Games"))
          {
		    // The store flag chooses between two store web links, one of them picked by device
		    // model, and a market search.
		    if(amznVersion)
			    if(device == "Kindle Fire")
		            Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=com.quabetix.MotorbikeHD&showAll=1"); 
			    else
		            Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?s=quabetix&showAll=1"); 
		    else
		        Application.OpenURL("market://search?q=quabetix");
          }
          
          if(GUI.Button(new Rect(widthLimit/2 + 200,560,140,60),"Email"))
          {
            Application.OpenURL("mailto:info@studio.example?subject=" + emailSubject);
          }
        }else{
          if(GUI.Button(new Rect(widthLimit/2 + 200,480,140,60),"Buy Now"))
          {
		    if(amznVersion)
		        Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=com.quabetix.MotorbikeHD"); 
		    else
		        Application.OpenURL("market://details?id=com.quabetix.MotorbikeHD"); 
          }
          
          if(GUI.Button(new Rect(widthLimit/2 + 200,560,140,60),"More Games"))
          {
		    if(amznVersion)
			    if(device == "Kindle Fire")
		            Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=com.quabetix.MotorbikeHD&showAll=1"); 
			    else
		            Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?s=quabetix&showAll=1"); 
		    else
		        Application.OpenURL("market://search?q=quabetix");
          }
        }
	}
	
    /// <summary>
    /// Runs for as long as the object is active. Every 12 seconds the panel index advances 0, 1, 2
    /// and then wraps back to 0.
    /// </summary>
    public IEnumerator TimeSequencer(){
    	while(true){
    		yield return new WaitForSeconds(12);
    		seqstate++;
    		if(seqstate > 2)
    			seqstate = 0;
    	}
    }
}
