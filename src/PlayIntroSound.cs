/*
 * Splash-stage startup that restores saved player settings from PlayerPrefs into the static
 * GUISettingss fields, sets the unlocked state from the lite flag, and then moves on to the
 * "Settings" scene. When the build is neither lite nor amzn and googleLVL is set, Init first waits
 * for a license result to be written into LVLResult. It shows a message for that result on screen
 * and may lock the game before continuing. A parallel web request affects only how result "257" is
 * handled. OnGUI draws the logo and the current loadMessage every frame, and LoadGame holds the
 * scene change until Splash.copyDone is true.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class PlayIntroSound : MonoBehaviour
{
    public GUIStyle CustomText;
    public Texture2D MyLogoHD;
    /// <summary>
    /// These are inspector flags; Init copies lite and amzn into the static sLite and sAmzn so code
    /// without a reference to this component can read them.
    /// </summary>
    public bool lite;
    public bool amzn;
    [NonSerialized()]
    public static bool sLite;
    [NonSerialized()]
    public static bool sAmzn;
    [NonSerialized()]
    public static string gameversion = "5.2.4.1";
    public bool googleLVL;
    /// <summary>
    /// Empty means no license result yet, and Init loops while it stays empty. Start clears it so a
    /// value left from an earlier load does not skip the wait.
    /// </summary>
    [NonSerialized()]
    public static string LVLResult;
    /// <summary>
    /// This is the text OnGUI draws along the bottom edge; Init changes it as the license check
    /// proceeds.
    /// </summary>
    private string loadMessage;
    private bool connectivityInternet;

    public PlayIntroSound()
    {
        // This starts true, so until checkInternetConnectivity finishes with an error the device
        // counts as online.
        connectivityInternet = true;
    }

    public virtual void Start()
    {
        LVLResult = string.Empty;
        loadMessage = string.Empty;
        // Both coroutines run side by side, and Init does not wait for the connectivity request.
        StartCoroutine_Auto(checkInternetConnectivity());
        StartCoroutine_Auto(Init());
    }

    /// <summary>
    /// This lets an external license result be passed in; storing any non-empty string ends the
    /// wait loop in Init.
    /// </summary>
    public virtual void ChangeResult(string result)
    {
        LVLResult = result;
    }

    public virtual IEnumerator Init()
    {
        // Each setting falls back to the given default when its key has never been saved.
        GUISettingss.volumeFX = PlayerPrefs.GetFloat("VolumeFX", 1.0f);
        GUISettingss.volumeBG = PlayerPrefs.GetFloat("VolumeBG", 0.5f);
        GUISettingss.trackName = PlayerPrefs.GetString("Track", "01 - Basics_Bumps");
        GUISettingss.trackType = PlayerPrefs.GetInt("TrackType", Track.ORIGINAL_TYPE);
        GUISettingss.selectedTerrain = PlayerPrefs.GetInt("Terrain", 0);
        // Flags are stored as ints, and only exactly 1 counts as true, so any other saved number
        // gives false.
        if (PlayerPrefs.GetInt("ShowInstructions", 1) == 1)
        {
            GUISettingss.showInstructions = true;
        }
        else
        {
            GUISettingss.showInstructions = false;
        }
        if (PlayerPrefs.GetInt("ShowControls", 1) == 1)
        {
            GUISettingss.showControls = true;
        }
        else
        {
            GUISettingss.showControls = false;
        }
        if (PlayerPrefs.GetInt("InvertControls", 0) == 1)
        {
            GUISettingss.invertControls = true;
        }
        else
        {
            GUISettingss.invertControls = false;
        }
        if (PlayerPrefs.GetInt("HorizontalControls", 1) == 1)
        {
            GUISettingss.horizControls = true;
        }
        else
        {
            GUISettingss.horizControls = false;
        }
        if (PlayerPrefs.GetInt("AccelerometerControl", 0) == 1)
        {
            GUISettingss.accelControl = true;
        }
        else
        {
            GUISettingss.accelControl = false;
        }
        // Reading with default 0 gives false for a missing key, and the -1 check below then
        // replaces that with a choice based on the device.
        if (PlayerPrefs.GetInt("FastRender", 0) == 1)
        {
            GUISettingss.fastRender = true;
        }
        else
        {
            GUISettingss.fastRender = false;
        }
        GUISettingss.pilot = PlayerPrefs.GetInt("Rider", 1);
        GUISettingss.bike = PlayerPrefs.GetInt("Bike", 0);
        GUISettingss.riderStyle = PlayerPrefs.GetInt("RiderStyle", 0);
        GUISettingss.bikeStyle = PlayerPrefs.GetInt("BikeStyle", 0);
        // Track times are saved as one string separated by '?', and rated tracks as one string
        // separated by newlines.
        GUISettingss.trackTimeList = new UnityScript.Lang.Array(PlayerPrefs.GetString("TrackTimes").Split(new [] {'?'}));
        GUISettingss.ratedTracks = ((UnityScript.Lang.Array)PlayerPrefs.GetString("RatedTracks", string.Empty).Split(new [] {'\n'}));
        if (PlayerPrefs.GetInt("AnalogControl", 0) == 1)
        {
            GUISettingss.analogControl = true;
        }
        else
        {
            GUISettingss.analogControl = false;
        }
        if (PlayerPrefs.GetInt("FastRender", -1) == -1)             //No saved choice: render fast where the device has no shadows
        {
            GUISettingss.fastRender = !SystemInfo.supportsShadows;
        }
        // Lite builds start locked, while other builds start unlocked and may be locked below by
        // the license result.
        GUIAbout.unlocked = !lite;
        GUIAbout.amznVersion = amzn;
        sLite = lite;
        sAmzn = amzn;
        // Builds flagged lite or amzn, or with googleLVL off, skip the license wait entirely.
        if (lite || !googleLVL || amzn)
        {
            StartCoroutine_Auto(LoadGame());
        }
        else
        {
            // This yields one frame per pass so the splash keeps drawing; if LVLResult never
            // becomes non-empty, the scene never advances.
            while (LVLResult == string.Empty)
            {
                loadMessage = "Checking license... ";
                yield return null;
            }
            // With these fixed pauses, a locking result costs about 6 seconds (2 + 2 + 2) before
            // LoadGame starts, plus its own 1-second wait.
            yield return new WaitForSeconds(2);
            var tempVar = LVLResult;
            // Results "0", "2" and "4", and any unlisted code, only show a message and keep the
            // current unlocked state. Results "1", "3", "258", "259", and "257" while online, lock
            // the game.
            if (tempVar == "0")
            {
                loadMessage = "License OK... ";
            }
            else
            {
                if (tempVar == "1")
                {
                    loadMessage = "User not licensed... ";
                    yield return new WaitForSeconds(2);
                    loadMessage = "Game set to 'Lite'... ";
                    GUIAbout.unlocked = false;
                }
                else
                {
                    if (tempVar == "2")
                    {
                        loadMessage = "User licensed with old key... ";
                    }
                    else
                    {
                        if (tempVar == "3")
                        {
                            loadMessage = "App name not recognized... ";
                            yield return new WaitForSeconds(2);
                            loadMessage = "Game set to 'Lite'... ";
                            GUIAbout.unlocked = false;
                        }
                        else
                        {
                            if (tempVar == "4")
                            {
                                loadMessage = "Licensing server failure... ";
                            }
                            else
                            {
                                if (tempVar == "257")
                                {
                                    // This reads a flag the parallel request may not have set yet;
                                    // if that request is still pending, the flag is true and the
                                    // game is locked.
                                    if (connectivityInternet)
                                    {
                                        loadMessage = "Error running user ID check... ";
                                        yield return new WaitForSeconds(2);
                                        loadMessage = "Game set to 'Lite'... ";
                                        GUIAbout.unlocked = false;
                                    }
                                    else
                                    {
                                        loadMessage = "Error contacting licensing server... ";
                                    }
                                }
                                else
                                {
                                    if (tempVar == "258")
                                    {
                                        loadMessage = "Error: invalid package name... ";
                                        yield return new WaitForSeconds(2);
                                        loadMessage = "Game set to 'Lite'... ";
                                        GUIAbout.unlocked = false;
                                    }
                                    else
                                    {
                                        if (tempVar == "259")
                                        {
                                            loadMessage = "Error: non-matching user ID... ";
                                            yield return new WaitForSeconds(2);
                                            loadMessage = "Game set to 'Lite'... ";
                                            GUIAbout.unlocked = false;
                                        }
                                        else
                                        {
                                            loadMessage = "Error running license check... ";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            yield return new WaitForSeconds(2);
            // This starts as its own coroutine, and Init ends right after.
            StartCoroutine_Auto(LoadGame());
        }
    }

    public virtual void OnGUI()
    {
        // This scales the GUI so that a virtual width of widthLimit fills the screen width, using
        // the same factor vertically.
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0, 1, 0)), new Vector3(1.0f * Screen.width / GUISettingss.widthLimit, 1.0f * Screen.width / GUISettingss.widthLimit, 1));
        int w = GUISettingss.widthLimit;
        // This is the height in the same virtual units, using integer math. If widthLimit were
        // 1280 on a 1920x1080 screen, the scale is 1.5 and h is 720, so the 1024-square logo box
        // sits at (128, -152): centred and overflowing top and bottom.
        int h = GUISettingss.widthLimit * Screen.height / Screen.width;
        GUI.Box(new Rect(w / 2 - 512, h * 0.5f - 512, 1024, 1024), MyLogoHD);
        // The label is a 50-unit, full-width strip along the bottom edge.
        GUI.Label(new Rect(0, h - 50, w, 50), loadMessage, CustomText);
    }

    public virtual IEnumerator LoadGame()
    {
        // This waits at least 1 second, then polls Splash.copyDone once per frame so the scene
        // does not change before that flag is set.
        yield return new WaitForSeconds(1);
        while (!Splash.copyDone)
        {
            yield return null;
        }
        Application.LoadLevel("Settings");
    }

    public virtual IEnumerator checkInternetConnectivity()
    {
        // Any error from this request marks the device offline, while success leaves the flag
        // true.
        var myWWW = new WWW("http://www.google.com");
        yield return myWWW;
        if (!(myWWW.error == null))
        {
            connectivityInternet = false;
        }
    }

    public virtual void Main()
    {
    }
}
