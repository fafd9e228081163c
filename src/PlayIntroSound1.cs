/*
 * Splash-stage startup with no license check. Start restores the saved settings from PlayerPrefs
 * into GUISettingss, sets the unlocked state from the lite flag, and at once starts LoadGame.
 * OnGUI draws the centred logo and a fixed "Loading..." label every frame. After at least one
 * second, and once Splash.copyDone is true, LoadGame loads the "Settings" scene.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class PlayIntroSound1 : MonoBehaviour
{
    public GUIStyle CustomText;
    public Texture2D MyLogoHD;
    public bool lite;
    public bool amzn;
    [NonSerialized()]
    public static bool sLite;
    [NonSerialized()]
    public static bool sAmzn;
    [NonSerialized()]
    public static string gameversion = "5.2.4.1";

    public virtual void Start()
    {
        // These are the same keys and defaults as the licensed splash above, so either splash
        // leaves GUISettingss in the same state for the same saved data.
        GUISettingss.volumeFX = PlayerPrefs.GetFloat("VolumeFX", 1.0f);
        GUISettingss.volumeBG = PlayerPrefs.GetFloat("VolumeBG", 0.5f);
        GUISettingss.trackName = PlayerPrefs.GetString("Track", "01 - Basics_Bumps");
        GUISettingss.trackType = PlayerPrefs.GetInt("TrackType", Track.ORIGINAL_TYPE);
        GUISettingss.selectedTerrain = PlayerPrefs.GetInt("Terrain", 0);
        // Only a saved value of exactly 1 counts as true for these int-stored flags.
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
        // A missing key gives false here, and the -1 check below then decides from shadow support.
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
        // Track times are split on '?' and rated tracks on newlines.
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
        // Only the lite flag decides the lock here, since this class has no license step that
        // could change it later.
        GUIAbout.unlocked = !lite;
        GUIAbout.amznVersion = amzn;
        sLite = lite;
        sAmzn = amzn;
        // This starts immediately with no wait for any result.
        StartCoroutine_Auto(LoadGame());
    }

    public virtual void OnGUI()
    {
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0, 1, 0)), new Vector3(1.0f * Screen.width / GUISettingss.widthLimit, 1.0f * Screen.width / GUISettingss.widthLimit, 1));
        int w = GUISettingss.widthLimit;
        // The vertical centre is computed in floats: with widthLimit 1280 on a 1920x1080 screen,
        // 1080 * 0.5 * 1280 / 1920 = 360, and subtracting 512 gives -152.
        GUI.Box(new Rect(w / 2 - 512, Screen.height * 0.5f * GUISettingss.widthLimit / Screen.width - 512, 1024, 1024), MyLogoHD);
        // This is a 160x50 label at the bottom right; its height uses integer division, unlike the
        // float centre above.
        GUI.Label(new Rect(w - 160, Screen.height * GUISettingss.widthLimit / Screen.width - 50, 160, 50), "Loading...", CustomText);
    }

    public virtual IEnumerator LoadGame()
    {
        yield return new WaitForSeconds(1);
        // This polls once per frame, so the splash stays up for as long as Splash.copyDone is
        // false.
        while (!Splash.copyDone)
        {
            yield return null;
        }
        Application.LoadLevel("Settings");
    }

    public virtual void Main()
    {
    }
}
