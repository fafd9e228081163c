using UnityEngine;
using System.Collections;

// Simple GUI Script for a menu system

[System.Serializable]
public class GUINavegation : MonoBehaviour
{
    //Reference to the skins
    public GUISkin skinleft;    
    public GUISkin skincenter;    
    public GUISkin skinright;    
    public GUISkin skinalone;    
    public GUISkin skinquit;

    // Are we loading our game
    private bool loading;
    // should we start loading the game
    [System.NonSerialized]
    public static bool gotoGame;

    // We initally set the widthlimit to our starting orientation (likely portrait)
    [System.NonSerialized]
    public static bool ranOnce;
    [System.NonSerialized]
    public static bool quitting;


    /*
     * Awake to change the width of the canvas from the
     * camers aspect change (from portrait to landscape)
     */
    public void Awake()
    {
        // The static flag keeps the width limit from growing again each time a menu scene loads
        // this script. Only an aspect above 1.5 sets it, so a narrower screen checks again on
        // every Awake.
        if (ranOnce == false)
        {
            if (Camera.main.aspect > 1.5f)
            {
                // The limit is scaled by how much wider the screen is than 1.5. For example, an
                // aspect of 2.0 turns a limit of 800 into 1066.
                GUISettingss.widthLimit = (int)(GUISettingss.widthLimit * (Camera.main.aspect / 1.5f));
                ranOnce = true;
            }
        }
    }

    /*
     * If we're trying to load the game, start the coroutine
     * that saves the vars and loads the level
     */
    public void Update()
    {
        // The flag is cleared before the coroutine starts so that it loads the game only once,
        // even though Update runs every frame.
        if (gotoGame)
        {
            gotoGame = false;
            StartCoroutine(LoadGame());
        }
    }

    // Where we show our buttons are where we carry out the actions
    // This time based on a button name array element
    public void OnGUI()
    {
        // Here we see the "Canvas" 
        GUI.matrix =
                Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0, 1, 0)),
                              new Vector3(1f * Screen.width / GUISettingss.widthLimit, 1f * Screen.width / GUISettingss.widthLimit, 1f));

        // Everything is laid out on a virtual canvas that is widthLimit units wide, and the GUI
        // matrix scales it to fit the real screen. The height keeps the screen's proportions: with
        // a limit of 800 on a 1920x1080 screen it comes to 450.
        int guiWidth = GUISettingss.widthLimit;
        int guiHeight = (GUISettingss.widthLimit * Screen.height) / Screen.width;

        GUI.depth = 0;

        if (GUISettingss.isTakingImage)
            return;

        // Every button is disabled while an online track is still loading or while the exit prompt
        // is open.
        GUI.enabled = (GUISettingss.isOnlineTrackLoaded == true && quitting == false) ? true : false;

        // Name of the game button
        string buttonName;
        if (Application.loadedLevelName == "Game")
            buttonName = "New Game";
        else
            buttonName = "Game";

        // Left Buttons
        GUI.skin = skinleft;
        if (GUI.Button(new Rect(guiWidth / 2 - 320, 0, 145, 60), buttonName))
        {
            if (buttonName == "New Game")
                GUISettingss.startNewGame = true;
            StartCoroutine(LoadGame());
        }

        // Center Buttons
        GUI.skin = skincenter;
        if (GUI.Button(new Rect(guiWidth / 2 - 175, 0, 145, 60), "Settings"))
            Application.LoadLevel("Settings");

        if (GUI.Button(new Rect(guiWidth / 2 - 30, 0, 145, 60), "Editor"))
            Application.LoadLevel("Editor");

        if (GUI.Button(new Rect(guiWidth / 2 + 115, 0, 145, 60), "About"))
            Application.LoadLevel("About");

        GUI.skin = skincenter;
        // A one-cell grid drawn over the button of the current scene shows that button as
        // selected.
        if (Application.loadedLevelName == "Settings")
            GUI.SelectionGrid(new Rect(guiWidth / 2 - 175, 0, 145, 60), 0, new string[] { "Settings" }, 1);
        if (Application.loadedLevelName == "Editor")
            GUI.SelectionGrid(new Rect(guiWidth / 2 - 30, 0, 145, 60), 0, new string[] { "Editor" }, 1);
        if (Application.loadedLevelName == "About")
            GUI.SelectionGrid(new Rect(guiWidth / 2 + 115, 0, 145, 60), 0, new string[] { "About" }, 1);

        // Loading label
        GUI.skin = skinalone;
        // In the Game scene the level load replaces this screen, so the label only shows on the
        // menu scenes.
        if (loading == true && Application.loadedLevelName != "Game")
            GUI.Label(new Rect(guiWidth - 120, 20, 200, 50), "Loading...");

        // Right Buttons
        GUI.skin = skinright;
        if (GUI.Button(new Rect(guiWidth / 2 + 260, 0, 60, 60), "X"))
            quitting = true;

        if (quitting == true)
        {
            // The exit dialog has to stay clickable even though the rest of the bar was disabled
            // while quitting is true.
            GUI.enabled = true;
            GUI.skin = skinquit;
            // The same box is drawn three times, which stacks the skin's translucent background
            // into a more opaque panel.
            GUI.Box(new Rect(guiWidth / 2 - 200, guiHeight / 2 - 160, 400, 240), string.Empty);
            GUI.Box(new Rect(guiWidth / 2 - 200, guiHeight / 2 - 160, 400, 240), string.Empty);
            GUI.Box(new Rect(guiWidth / 2 - 200, guiHeight / 2 - 160, 400, 240), string.Empty);
            GUI.Label(new Rect(guiWidth / 2 - 180, guiHeight / 2 - 100, 360, 400), "Are you sure you want to exit Motorbike?");
            if (GUI.Button(new Rect(guiWidth / 2 - 160, guiHeight / 2 - 40, 156, 60), "Exit"))
                Application.Quit();
            if (GUI.Button(new Rect(guiWidth / 2 + 4, guiHeight / 2 - 40, 156, 60), "Cancel"))
            {
                GUI.enabled = true;
                quitting = false;
            }
        }
    }

    // These happen on closing or pausing (losing focus) the APP - NOT OPEN GL
    public void OnApplicationQuit() { SaveVars(); }
    /// <summary>
    /// Pausing also saves, because on mobile a paused app may be killed without OnApplicationQuit
    /// ever running.
    /// </summary>
    public void OnApplicationPause() { SaveVars(); }

    // Load our game
    public IEnumerator LoadGame()
    {
        // Set before the first yield so the "Loading..." label gets drawn in the frames before the
        // level switch. Each yield gives one frame, so the label shows before SaveVars and
        // LoadLevel stall the app.
        loading = true;

        yield return null;
        SaveVars();

        yield return null;
        Application.LoadLevel("Game");
    }

    // Save any settings to the player prefs for later
    public void SaveVars()
    {
        PlayerPrefs.SetFloat("VolumeFX", GUISettingss.volumeFX);
        PlayerPrefs.SetFloat("VolumeBG", GUISettingss.volumeBG);

        PlayerPrefs.SetString("Track", GUISettingss.trackName);
        PlayerPrefs.SetInt("TrackType", GUISettingss.trackType);
        PlayerPrefs.SetInt("Terrain", GUISettingss.selectedTerrain);

        PlayerPrefs.SetInt("FastRender", ((GUISettingss.fastRender) ? 1 : 0));
        PlayerPrefs.SetInt("ShowInstructions", ((GUISettingss.showInstructions) ? 1 : 0));
        PlayerPrefs.SetInt("ShowControls", ((GUISettingss.showControls) ? 1 : 0));
        PlayerPrefs.SetInt("InvertControls", ((GUISettingss.invertControls) ? 1 : 0));
        PlayerPrefs.SetInt("HorizontalControls", ((GUISettingss.horizControls) ? 1 : 0));
        PlayerPrefs.SetInt("AccelerometerControl", ((GUISettingss.accelControl) ? 1 : 0));

        PlayerPrefs.SetInt("Rider", GUISettingss.pilot);
        PlayerPrefs.SetInt("Bike", GUISettingss.bike);
        PlayerPrefs.SetInt("RiderStyle", GUISettingss.riderStyle);
        PlayerPrefs.SetInt("BikeStyle", GUISettingss.bikeStyle);
        PlayerPrefs.SetInt("AnalogControl", ((GUISettingss.analogControl) ? 1 : 0));

        // Entries are joined with "?" and no separator after the last one, so a 3-element list
        // gives "a?b?c" and an empty list saves an empty string. Whatever reads "TrackTimes" back
        // has to split on the same character.
        string _trackTimes = string.Empty;
        for (int i = 0; i < GUISettingss.trackTimeList.length; i++)
        {
            _trackTimes = _trackTimes + GUISettingss.trackTimeList[i];
            if (i < GUISettingss.trackTimeList.length - 1)
                _trackTimes = _trackTimes + "?";
        }
        PlayerPrefs.SetString("TrackTimes", _trackTimes);

        // Rated tracks are joined with newlines instead of "?", so these entries may contain "?"
        // but must not contain a newline.
        string _ratedTracks = string.Empty;
        for (int i = 0; i < GUISettingss.ratedTracks.length; i++)
        {
            _ratedTracks = _ratedTracks + GUISettingss.ratedTracks[i];
            if (i < GUISettingss.ratedTracks.length - 1)
                _ratedTracks = _ratedTracks + "\n";
        }
        PlayerPrefs.SetString("RatedTracks", _ratedTracks);
    }
}
