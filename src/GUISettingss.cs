using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Array = UnityScript.Lang.Array;

[Serializable]
public class GUISettingss : MonoBehaviour
{
	//Build Menu
	[NonSerialized]
	public static bool retrace = false;  					//True if player unpress the touch
	[NonSerialized]
	public static bool lineEnded = false;  					//True if there is no more space for more lines
	[NonSerialized]
	public static bool isObjectInstanced = false;  				//True if we are working with an instanced object
	[NonSerialized]
	public static bool isLineEdit=true;				  			//True if we are intersect lines, false if we are working with objects 
	[NonSerialized]
	public static Rect objectsWindowRect; 						//object window min and max values
	[NonSerialized]
	public static bool isSaving = false;									//True: open save window
	[NonSerialized]
	public static bool isLoading = false;									//True: open load window
	[NonSerialized]
	public static bool isHelping = false;									//True: open help window
	[NonSerialized]
	public static bool isTakingImage = false;								//True: open image window
	[NonSerialized]
	public static bool isLoadingFiles = false;
	[NonSerialized]
    public static Array selectedObjects = new Array();
	[NonSerialized]
	public static float maxCubeHeight = 1200;
	[NonSerialized]
	public static float maxLineHeight = 1200;
	[NonSerialized]
	public static float lineWidth = 100;
	[NonSerialized]
	public static float maxObstacleAngle = 30;
	[NonSerialized]
	public static float obstacleRotation = 22.5f;
	[NonSerialized]
	public static float gridSeparation = 50;
	[NonSerialized]
	public static int maximumTotalWeight = 110;

	//Game Settings Menu
	[NonSerialized]
	public static bool isTerrainLoaded=false;							//If the terrain mesh for line collision is loaded or not
	[NonSerialized]
	public static bool isGhostByke=false;								//If the bike window is open or not
	[NonSerialized]
	public static int currentTotalWeight = 0;							//The accumulated weight for all objects in the level
	[NonSerialized]
	public static bool isPlayStarted = false;
	[NonSerialized]
	public static bool isCameraReady = false;							//True if the camera is ready
	[NonSerialized]
	public static bool canPlay=false;									//True if the user can play
	[NonSerialized]
	public static bool isPilotCrashed=false;							//True if the pilot collides with something
	[NonSerialized]
	public static bool isEndReached = false;							//True if the pilot has reached the end
	[NonSerialized]
	public static int selectedTerrain;									//Which of the terrains to load
	[NonSerialized]
	public static int trackType;										//0: Original tracks, 1: online tracks, 2: custom
	[NonSerialized]
	public static string[] trackList;									//Contains the names of the images
	[NonSerialized]
	public static string[] onlineTrackList;								//The list of online tracks
	[NonSerialized]
	public static string[] customTrackList;								//The list of custom tracks
	[NonSerialized]
	public static float blockSize = 160;									//The size of the terrain cube (160x160)
	[NonSerialized]
	public static int listIndex;										//The index of the track in use in the corresponding list
	[NonSerialized]
	public static float deltaObjectPos = 20;

	//Camera settings
	[NonSerialized]
	public static float minCamPosZ = -600;
	[NonSerialized]
	public static float maxCamPosZ = -3000;
	[NonSerialized]
	public static float limCamPosX = 2250;
	[NonSerialized]
	public static float limCamPosY = 1300;
	[NonSerialized]
	public static float cameraSpeed = 400;

	[NonSerialized]
	public static Vector3 checkpoint;									//The last check point the user passed
	[NonSerialized]
	public static Quaternion checkpointR;								//Where is facing the bike in the check point
	[NonSerialized]
	public static Array checkpoints;									//Not in use, it will display a bee counting the checkpoints

	[NonSerialized]
	public static string trackName = "01 - Basics_Bumps";				//Current track to play

	[NonSerialized]
	public static Vector3[] currentTrackPoints;							//Points for the ghost bike to travel

	[NonSerialized]
	public static GameObject radioStation;						  		//The music provider

	[NonSerialized]
	public static float birdLimitX = 3000;
	[NonSerialized]
	public static float birdLimitY = 1400;
	[NonSerialized]
	public static float birdLimitZ = 1500;

	// Time Trial
	[NonSerialized]
	public static Array trackTimeList;									//It will contain the best times for each of the tracks
	
	// Starting
	private string[] trackTypes= new string[3] { "Original", "Online", "Custom" };	
	private int previousTrackType = 0;

	// Rider and bike
	[NonSerialized]
	public static int pilot = 0;										//Index of the rider to load
	private string[] selPilot = new string[4] { "Jason", "Ryan", "Zoe", "Kate" };
	[NonSerialized]
	public static int bike=0;											//Index of the bike to load 0: trials, 1: enduro
	private string[] selBike = new string[2] { "Trials", "Enduro" };
	[NonSerialized]
	public static int riderStyle=0;										//The type of outfit for the rider
	[NonSerialized]
	public static int bikeStyle=0;										//The type of outfit for the bike

	// Options
	[NonSerialized]
	public static float volumeFX=1;
	[NonSerialized]
	public static float volumeBG=0.5f;

	// Some bolean settings
	[NonSerialized]
	public static bool startNewGame=true;								//True if we want to open the menu when windows start
	[NonSerialized]
	public static bool showInstructions=true;							//True if one mark is show before quiting each track
	[NonSerialized]
	public static bool showControls = true;								//True to display the two space game controllers 
	[NonSerialized]
	public static bool fastRender = true;								//True if we hide the menu while loading the new level
	[NonSerialized]
	public static bool invertControls = false;							//Invert vertical controls
	[NonSerialized]
	public static bool analogControl = false;							//If the bike changes the speed of the pedaling acordingly to how long the button is up
	[NonSerialized]
	public static bool horizControls = false;							//If the controll buttons are arranged in a horizontal position
	[NonSerialized]
	public static bool accelControl = false;							//Trying to control the bike with the accelerometer

	// Resolution
	[NonSerialized]
	public static int widthLimit = 1024;											//This is a multiplier value to avoid errors on our xx pixels buttons with different resolutions devices

	[NonSerialized]
	public static bool isOnlineTrackLoaded = true;										//True when the online List is loaded
	[NonSerialized]
	public static Vector2 trackScrollPos = Vector2.zero;								//The position of the list
	private string[] longOnlineTrackList = null;									//The full onlineTrackList data ; ObjectType
	[NonSerialized]
	public static Array ratedTracks = new Array();										//Contains all the tracks that have been rated since last time
	[NonSerialized]
	public static bool isTrackOfNewVersion = false;												//True if it is a new track

	[NonSerialized]
	public static bool firstTime = false;									//True if we are loading for the first time
	public GUISkin skintop;
	public GUISkin skinmiddle;
	public GUISkin skinbottom;
	public GUISkin skinrest;
	public GUISkin skinleft;
	public GUISkin skincenter;
	public GUISkin skinright;
	public GUISkin skinImage;
	public GUISkin skinArrowLeft;
	public GUISkin skinArrowRight;
	public GUISkin emptySkin;
	public Texture2D noImage;
	public Texture2D loadingImage;
	public Texture2D checkedImage;
	public RenderTexture rendTexture;

	private Track track;									//Reference to the corresponsing track

	private string trackAuthor = "";
	private string[] terrains = new string[4] { "Spring", "Summer", "Fall", "Winter" };
	private Texture2D trackImage;

	private float trackSliderPos = 0;
	private float trackSliderMaxPos;
	private float prevTrackSliderPos = 0;


	private bool isImageLoaded = false;
	private bool isOnlineListLoaded = false;
	private bool isTrackFound = false;
	[NonSerialized]
	public static bool isOnReplay = false;
	private float rating;
	private int i;
	private string timedTrackName;
	private string ratingTrackName;
	private string hash;
	private WWW ratingRequest;
	private string trackLabel = string.Empty;
	private char firstChar;
	private int letterNumber;
	private bool isButtonPressed=false;
	private bool isAllLoaded=false;
	private int totalCount; 					//Amount of objects in the level
	private int totalWeight; 					//Total weight accumulated from all the objects
	private int totalSta;						//Total static weight
	private int totalDyn;					//Total dynamic weight
	private int prevGroup=0;							//Group that was displayed in the previous window
	private int settingsGroup=1;							//What group are we displaying

	private int groupOffset = 0;								//This value is to display the groups on a diferent position
	private int slidelimit;
	private bool touchmoved = false;
	public bool isDownloadingRating=false;
	public Texture2D[] stars;
	public Texture2D emptystar;
	public Texture2D halfstar;
	public Texture2D fullstar;

	public void Start()
	{										//This is the start process of the game
		prevGroup = settingsGroup;
		// Each panel is 550 GUI units wide and panel 1 (Track) sits at offset 0, so group 0 is at
		// +550 and group 2 at -550.
		groupOffset = (settingsGroup - 1) * -550;
		if (trackTimeList == null)											//It should not be null, but in case this script is overwritted
			trackTimeList = new Array();

		isOnReplay = false;

		isAllLoaded = false;

		trackImage = new Texture2D(200, 150);
		Screen.showCursor = true;					//Shows the cursor (it could be hidden by a pressed button in the game)
		isImageLoaded = true;
		isOnlineListLoaded = false;
		longOnlineTrackList = null;
		trackSliderPos = listIndex;
		previousTrackType = trackType;
		isDownloadingRating=false;
		firstTime = true;

		//Get the height limit for the touches that slide the groups
		slidelimit = (int)(Screen.height - (0.5f * Screen.height * widthLimit / Screen.width + 260) * Screen.width / widthLimit);
		touchmoved = false;

		LoadTrackList();
	}

	public void Update()
	{																											//Just to avoid to update images all the time
		// The slider range is recomputed every frame because the lists and the track type can
		// change at any time. An empty online list yields 0, never -1.
		if (trackType == Track.ORIGINAL_TYPE)					//Original trackslist
			trackSliderMaxPos = trackList.Length - 1;
		else if (trackType == Track.ONLINE_TYPE)			//Online tracks list
			trackSliderMaxPos = onlineTrackList == null ? 0 : onlineTrackList.Length - 1;
		else								//Custom tracks list
			trackSliderMaxPos = customTrackList.Length - 1;

		// Switching track type resets to the first entry, because the old index belongs to a
		// different list.
		if (trackType != previousTrackType)							//If we changed from one list to other we have to reload the track list
		{		
			listIndex = 0;
			trackSliderPos = listIndex;
			StartCoroutine(UpdateTrackImage());
		}

		previousTrackType = trackType;

		// The image reloads only after the slider has held still for a frame and nothing is loaded
		// for the current position, so dragging does not start a load per frame. isButtonPressed
		// stays set until a load or rating coroutine clears it (an arrow at the end of the list
		// starts none and clears it itself), which keeps this path and the arrow path from both firing.
		if ((prevTrackSliderPos - trackSliderPos == 0) && !isImageLoaded && !isButtonPressed)						//If we have to slide the list ; we need to be careful if the user is touching the list
		{
			// While an online list is being dragged, only a lightweight local preview is shown
			// (the branch below). A download is started only when the mouse is released, so a drag
			// does not trigger many downloads.
			if ((trackType != Track.ONLINE_TYPE) || ((trackType == Track.ONLINE_TYPE) && Input.GetMouseButtonUp(0)))
			{
				if (isOnlineTrackLoaded)
				{
					// The slider is a float; flooring gives the track it currently points at. For
					// example, 3.7 selects index 3.
					listIndex = (int)Mathf.Floor(trackSliderPos);
					StartCoroutine(UpdateTrackImage());
				}
				else
					trackSliderPos=listIndex;

			}
			else if ((prevTrackSliderPos - trackSliderPos == 0) && !isImageLoaded && !isButtonPressed && (trackType == Track.ONLINE_TYPE) && Input.GetMouseButton(0))
			{
				listIndex = (int)Mathf.Floor(trackSliderPos);
				UpdateTempTrackImage();

			}
		}
		else if ((prevTrackSliderPos != trackSliderPos) && !isButtonPressed)
			isImageLoaded = false;

		prevTrackSliderPos = trackSliderPos;

		if (Input.GetKeyDown(KeyCode.LeftArrow))									//Decrement index =  left arrow
		{
			listIndex--;
			if (listIndex >= 0)
			{
				trackSliderPos = listIndex;
				StartCoroutine(UpdateTrackImage());
			}
			else
				listIndex = 0;
			if(!isDownloadingRating && (trackType==Track.ONLINE_TYPE))
				StartCoroutine(GetRating());
		}
		else if (Input.GetKeyDown(KeyCode.RightArrow))								//Increment index = right arrow
		{
			listIndex++;
			// Stepping past the end clamps to the last valid index of the active list.
			if (((trackType == Track.ORIGINAL_TYPE) && (listIndex < trackList.Length)) ||
				((trackType == Track.ONLINE_TYPE) && (listIndex < onlineTrackList.Length)) ||
				((trackType == Track.CUSTOM_TYPE) && (listIndex < customTrackList.Length)))
			{
				trackSliderPos = listIndex;
				StartCoroutine(UpdateTrackImage());
			}
			else
			{
				if (trackType == Track.ORIGINAL_TYPE)
					listIndex = trackList.Length - 1;
				else if (trackType == Track.ONLINE_TYPE)
					listIndex = onlineTrackList.Length - 1;
				else
					listIndex = customTrackList.Length - 1;

				trackSliderPos = listIndex;
			}
			if(!isDownloadingRating && (trackType==Track.ONLINE_TYPE))
				StartCoroutine(GetRating());
		}
		if (Input.GetKeyDown("r") && (trackType == Track.ONLINE_TYPE))					//r = Redownload
			StartCoroutine(RedownloadTrack());

		// Releasing the mouse refreshes the rating of the online track now shown, unless a request
		// is already running or an arrow press will refresh it.
		if (!isDownloadingRating && Input.GetKeyUp(KeyCode.Mouse0) && (trackType == Track.ONLINE_TYPE) && !isButtonPressed)
			StartCoroutine(GetRating());


		// This works with touches!!!!!
		if (Input.touchCount == 1)
		{
			Touch myTouch = Input.GetTouch(0);			//Reference to the first touch in the array
			int deltaX;
			if (myTouch.position.y < slidelimit)		//Only act if the touch is above the limit
			{

				if (myTouch.phase == TouchPhase.Moved)
				{
					deltaX = (int)myTouch.deltaPosition.x;			//Get the distance in x of the touch

					groupOffset += deltaX;							//Update the offset value	
					touchmoved = true;

					//restric the groupOffset value to match the three columns
					if (groupOffset < -550)
						groupOffset = -550;
					if (groupOffset > 550)
						groupOffset = 550;

					// Thresholds of +/-200 pick the group during a drag; an offset of exactly -200
					// or 200 matches no branch, so the previous group is kept.
					if (groupOffset < -200)	
					{
						settingsGroup = 2;
						prevGroup = 2;
					}

					if ((groupOffset > -200) && (groupOffset < 200))
					{
						settingsGroup = 1;
						prevGroup = 1;
					}

					if (groupOffset > 200)
					{
						settingsGroup = 0;
						prevGroup = 0;
					}




				}
			}
			if(touchmoved)
				if (myTouch.position.y < slidelimit)
					if ((myTouch.phase == TouchPhase.Ended) || (myTouch.phase == TouchPhase.Canceled))					//If the user puts the finger up we have to animate the positionning
					{
						// A value no group can have, so the check below always differs on the
						// release frame and AnimateGroup starts, snapping the panels onto the
						// chosen column.
						prevGroup = -1;
						touchmoved = false;
					}
		}

		if (prevGroup != settingsGroup)             //If we made a new touch
			StartCoroutine(AnimateGroup());  		//Animae to the new position
		prevGroup = settingsGroup;

	}

	//This method will help us to move smootly the touch
	public IEnumerator AnimateGroup()
	{
		float startTime = Time.time;
		// Several copies of this coroutine can run at once if the group changes again within 1.5
		// s; each writes groupOffset toward the current settingsGroup, so all of them converge on
		// the same target.
		while (Time.time < startTime + 1.5f)							//Wait 1.5 seconds
		{	
			// SmoothStep is fed the current offset as its start each frame, so the motion eases in
			// repeatedly rather than following one curve. With t = 0.5 * elapsed, t reaches 0.75
			// when the 1.5 s loop ends, so the final frame may stop short of the exact target.
			groupOffset = (int)Mathf.SmoothStep(groupOffset, ((settingsGroup - 1) * (-550)), (0.5f * (Time.time - startTime)));		//Update the groupOffset value
			yield return null;
		}
	}

	//This void scales all the buttons acordingly to the resolution
	public void OnGUI()
	{
		//By changing the GUI.matrix we will scale all the control buttons
		//Our designed valus dimensions are on a 1024 width screen, so we just have tho make some calculations to adjust to the other resolutions
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0, 1, 0)), new Vector3((float)Screen.width / widthLimit, (float)Screen.width / widthLimit, 1));

		int width = widthLimit;				//New width
		// Example: 1280x800 gives 800 * 1024 / 1280 = 640 GUI units of height.
		int height = Screen.height * widthLimit / Screen.width;		//New height according to the resolution formula

		int groupCenter = 1000;
		// The group is 2000 units wide and centred on groupCenter, shifted by groupOffset, so the three
		// panels at roughly groupCenter-840, groupCenter-240 and groupCenter+400 slide in and out together.
		GUI.BeginGroup(new Rect(groupOffset - groupCenter + width * 0.5f, 40, 2*groupCenter, height));				//Put the group

		// Rider And Bike ////////////////////
		GUI.skin = skinrest;
		if (GUI.Button(new Rect(groupCenter - 840, height * 0.5f - 120, 120, 60), "Rider"))
		{
			pilot = pilot + 1;
			if (pilot >= selPilot.Length)
				pilot = 0;
		}
		if (GUI.Button(new Rect(groupCenter - 840, height * 0.5f - 40, 120, 60), "Outfit"))
		{
			riderStyle = riderStyle + 1;
			if (riderStyle > 3)
				riderStyle = 0;
		}
		if (GUI.Button(new Rect(groupCenter - 840, height * 0.5f + 40, 120, 60), "Bike"))
		{
			bike = bike + 1;
			if (bike > 1)
				bike = 0;
		}
		if (GUI.Button(new Rect(groupCenter - 840, height * 0.5f + 120, 120, 60), "Color"))
		{
			bikeStyle = bikeStyle + 1;
			if (bikeStyle > 4)
				bikeStyle = 0;
		}

		GUI.skin = null;
		GUI.DrawTexture(new Rect(groupCenter - 700, height * 0.5f - 180, 400, 400), rendTexture);

		// Tracks ///////////////////////////

		GUI.skin = skinleft;
		// One selection grid per button lets each button use its own skin. The offsets 0, 1 and 2
		// turn three one-item grids into a single index: a grid whose item is not selected gets a
		// value outside its range and returns it unchanged, and a click returns 0, which the
		// offset maps to that button's index.
		trackType = GUI.SelectionGrid(new Rect(groupCenter - 240, height * 0.5f - 140, 100, 60), trackType, new string[] { trackTypes[0] }, 1);
		GUI.skin = skincenter;
		// The Online button stays disabled until an online list with entries exists; Custom stays
		// disabled while there are no custom tracks.
		GUI.enabled = isOnlineListLoaded;
		trackType = 1 + GUI.SelectionGrid(new Rect(groupCenter - 140, height * 0.5f - 140, 100, 60), trackType - 1, new string[] { trackTypes[1] }, 1);
		GUI.enabled = true;
		GUI.skin = skinright;
		GUI.enabled = (customTrackList.Length > 0);
		trackType = 2 + GUI.SelectionGrid(new Rect(groupCenter - 40, height * 0.5f - 140, 100, 60), trackType -2, new string[] { trackTypes[2] }, 1);
		GUI.enabled = true;

		GUI.skin = skinrest;
		GUI.Label(new Rect(groupCenter - 240, height * 0.5f - 70, 180, 30), trackLabel);
		GUI.Label(new Rect(groupCenter - 50, height * 0.5f - 70, 110, 30), trackAuthor);
		if (rating > 0 && (trackType==Track.ONLINE_TYPE))
		{
			GUI.skin = emptySkin;
			GUI.Label(new Rect(groupCenter - 128, height * 0.5f - 22, 16, 16), stars[0]);
			GUI.Label(new Rect(groupCenter - 112, height * 0.5f - 22, 16, 16), stars[1]);
			GUI.Label(new Rect(groupCenter - 96, height * 0.5f - 22, 16, 16), stars[2]);
			GUI.Label(new Rect(groupCenter - 80, height * 0.5f - 22, 16, 16), stars[3]);
			GUI.Label(new Rect(groupCenter - 64, height * 0.5f - 22, 16, 16), stars[4]);

		}

		GUI.skin = null;
		// The image starts the game only once a preview has finished loading; clicks during a
		// download are ignored.
		if (GUI.Button(new Rect(groupCenter - 190, height * 0.5f - 5, 200, 150), trackImage) && isImageLoaded)
			GUINavegation.gotoGame = true;
		GUI.skin = skinImage;
		// Drawn over the preview with the same rectangle as a frame overlay; its click result is
		// ignored.
		GUI.Button(new Rect(groupCenter - 190, height * 0.5f - 5, 200, 150), string.Empty);
		GUI.skin = skinArrowLeft;
		if (GUI.Button(new Rect(groupCenter - 270, height * 0.5f - 5, 70, 150), string.Empty) && isImageLoaded)									//Arrow left button
		{
			listIndex--;
			// Set before the load starts and cleared by UpdateTrackImage or GetRating (or at once
			// at the end of the list), so Update does not also treat the new slider position as a drag.
			isButtonPressed = true;
			if (listIndex >= 0)
			{
				trackSliderPos = listIndex;
				StartCoroutine(UpdateTrackImage());
				if (!isDownloadingRating && (trackType==Track.ONLINE_TYPE))
					StartCoroutine(GetRating());
			}
			else
			{
				listIndex = 0;
				isButtonPressed = false;
			}

		}

		GUI.skin = skinArrowRight;
		if (GUI.Button(new Rect(groupCenter + 20, height * 0.5f - 5, 70, 150), string.Empty) && isImageLoaded)									//Arrow right button
		{
			listIndex++;
			isButtonPressed = true;
			if ((trackType == Track.ORIGINAL_TYPE) && (listIndex < trackList.Length) ||
				((trackType == Track.ONLINE_TYPE) && (listIndex < onlineTrackList.Length)) ||
				((trackType == Track.CUSTOM_TYPE) && (listIndex < customTrackList.Length)))
			{
				trackSliderPos = listIndex;
				// Keeping prev equal to the new position stops Update from seeing a slider change
				// and starting a second load.
				prevTrackSliderPos = trackSliderPos;
				StartCoroutine(UpdateTrackImage());
				if (!isDownloadingRating && (trackType == Track.ONLINE_TYPE))
					StartCoroutine(GetRating());
			}
			else
			{
				if (trackType == Track.ORIGINAL_TYPE)
					listIndex = trackList.Length - 1;
				else if (trackType ==  Track.ONLINE_TYPE)
					listIndex = onlineTrackList.Length - 1;
				else
					listIndex = customTrackList.Length - 1;

				trackSliderPos = listIndex;
				prevTrackSliderPos = trackSliderPos;
				isButtonPressed = false;
			}

		}

		GUI.skin = skinrest;
		// Clamped before drawing because the list may have shrunk since the last frame.
		if (trackSliderPos > trackSliderMaxPos)
			trackSliderPos = trackSliderMaxPos;
		
		trackSliderPos = GUI.HorizontalSlider(new Rect(groupCenter - 260, height * 0.5f + 160, 340, 60), trackSliderPos, 0, trackSliderMaxPos);

		////Level settings ///////////////////////
		GUI.skin = skinrest;
		GUI.Label(new Rect(groupCenter + 160, height * 0.5f - 130, 200, 30), "Landscape");
		GUI.skin = skintop;
		selectedTerrain = GUI.SelectionGrid(new Rect(groupCenter + 160, height * 0.5f - 100, 120, 60), selectedTerrain, new string[] { terrains[0] }, 1);
		GUI.skin = skinmiddle;
		// Same offset trick as the track-type buttons, across three grids of 1, 2 and 1 entries
		// mapping to terrains 0-3.
		selectedTerrain = 1 + GUI.SelectionGrid(new Rect(groupCenter + 160, height * 0.5f - 40, 120, 120), selectedTerrain - 1, new string[] { terrains[1], terrains[2] }, 1);
		GUI.skin = skinbottom;
		selectedTerrain = 3 + GUI.SelectionGrid(new Rect(groupCenter + 160, height * 0.5f + 80, 120, 60), selectedTerrain - 3, new string[] { terrains[3] }, 1);

		//Game Settings ////////////////////////
		GUI.skin = skinrest;						//Reset the skin selection
		GUI.Label(new Rect(groupCenter + 400, height * 0.5f - 140, 200, 30), "Sounds Volume");
		volumeFX = GUI.HorizontalSlider(new Rect(groupCenter + 400, height * 0.5f - 110, 200, 60), volumeFX, 0.0f, 1);
		GUI.Label(new Rect(groupCenter + 400, height * 0.5f - 60, 200, 30), "Music Volume");
		volumeBG = GUI.HorizontalSlider(new Rect(groupCenter + 400, height * 0.5f - 30, 200, 60), volumeBG, 0.0f, 0.5f);
		fastRender = GUI.Toggle(new Rect(groupCenter + 400, height * 0.5f + 40, 250, 60), fastRender, "Faster Render");
		showInstructions = GUI.Toggle(new Rect(groupCenter + 400, height * 0.5f + 120, 250, 60), showInstructions, "Show Instructions");
		showControls = GUI.Toggle(new Rect(groupCenter + 700, height * 0.5f - 140, 250, 60), showControls, "Show Controls");
		horizControls = GUI.Toggle(new Rect(groupCenter + 700, height * 0.5f - 70, 250, 60), horizControls, "Horizontal Controls");
		invertControls = GUI.Toggle(new Rect(groupCenter + 700, height * 0.5f - 0, 250, 60), invertControls, "Inverted Controls");
		// Analog touch control cannot be changed while accelerometer control is on.
		if (accelControl)
			GUI.enabled = false;
		else
			GUI.enabled = true;
		analogControl = GUI.Toggle(new Rect(groupCenter + 700, height * 0.5f + 70, 300, 60), analogControl, "Analog Touch Rider Control");
		GUI.enabled = true;
		accelControl = GUI.Toggle(new Rect(groupCenter + 700, height * 0.5f + 140, 300, 60), accelControl, "Accelerometer Rider Control");

		GUI.EndGroup();											//Close the group

		//Set the new selector navigation
		GUI.skin = skinleft;
		// Top tabs use the same offset trick. Changing settingsGroup here makes Update start
		// AnimateGroup on the next frame.
		settingsGroup = GUI.SelectionGrid(new Rect(width * 0.5f - 240, height * 0.25f - 50, 160, 60), settingsGroup, new string[] { "Rider & Bike" }, 1);
		GUI.skin = skincenter;
		settingsGroup = 1 + GUI.SelectionGrid(new Rect(width * 0.5f - 80, height * 0.25f - 50, 160, 60), settingsGroup - 1, new string[] { "Track" }, 1);
		GUI.skin = skinright;
		settingsGroup = 2 + GUI.SelectionGrid(new Rect(width * 0.5f + 80, height * 0.25f - 50, 160, 60), settingsGroup - 2, new string[] { "Options" }, 1);

	}

	public void LoadTrackList()
	{
		longOnlineTrackList = TrackRepository.Instance.LongTrackList;
		// onlineTrackList must already be non-null here; if it is empty, the Online tab stays
		// disabled.
		if(onlineTrackList.Length > 0)
			isOnlineListLoaded = true;

		isAllLoaded = true;
		// The index is restored from the stored trackName before any image is loaded, so the menu
		// reopens on the last track played.
		GetIndexFromName();
		StartCoroutine(UpdateTrackImage());
		if(!isDownloadingRating && (trackType==Track.ONLINE_TYPE))
			StartCoroutine(GetRating());

	}


	public IEnumerator RedownloadTrack()
	{
		Destroy(trackImage);
		trackImage = (Texture2D)Instantiate(loadingImage);
		isOnlineTrackLoaded = false;

		// Track files use underscores in place of spaces, so this name is used for both the
		// download and the saved file.
		string trackFileName = trackName.Replace(" ", "_");

		FixTrackName();
		TrackDownloader.GetInstance().StartCoroutine(TrackDownloader.GetInstance().DownloadTrack(trackFileName));

		// Waits until the download finishes, fails, or a mouse press cancels it; a cancel is
		// recorded as an error so the offline fallback below runs.
		while (!TrackDownloader.GetInstance().isTrackLoaded)
		{
			if (TrackDownloader.GetInstance().errorLoading || Input.GetKeyDown(KeyCode.Mouse0))		//If there is a problem with the connection ot tthe return to retry the download button has been pressed
			{
				TrackDownloader.GetInstance().errorLoading = true;
				break;
			}
			yield return null;
		}
			
		if (!isOnlineTrackLoaded)
		{
			if (!TrackDownloader.GetInstance().errorLoading)						//If there is no problem in the download the load the online track
			{
				track = new Track(trackFileName, TrackDownloader.GetInstance().trackData);
				if (track.LoadOnlineTrack())
				{													//If succesfully loaded load the track image
					Destroy(trackImage);
					trackImage = new Texture2D(200, 150, TextureFormat.ARGB32, false);
					trackImage.LoadImage(track.imageData);
					isImageLoaded = true;
					isOnlineTrackLoaded = true;			//Allow the update to continue

					track.trackName = trackFileName;
					track.SaveOnlineTrack();			//Overwrite the current file (it will delete the last one)
					// The track content was replaced, so any best time stored for the old version
					// is dropped.
					ResetCompletedTrack();				//Reset the time in the list

				}
			}
			else 										//If there is a problem in the connection
			{
				if (track == null)
					track = new Track(trackFileName, trackType);						//Create our Track class object
				else
				{
					track.trackName = trackFileName;
					track.trackType = trackType;
				}

				if (track.LoadOfflineTrack())											//If there is a previous version we will use that one
				{
					trackAuthor = "by: " + track.author;
					Destroy(trackImage);
					trackImage = new Texture2D(200, 150, TextureFormat.ARGB32, false);
					trackImage.LoadImage(track.imageData);
					isImageLoaded = true;
					isOnlineTrackLoaded = true;			//Allow the update to continue
				}
				else
				{															//If not we will use the first track
					// With neither a download nor a local copy available, the first original track
					// is shown so the menu always has a playable selection.
					listIndex = 0;
					trackType = Track.ORIGINAL_TYPE;
					trackName = trackList[listIndex];
					trackFileName = trackName.Replace(" ", "_");
					if (track == null)
						track = new Track(trackFileName, Track.ORIGINAL_TYPE);				//Create our Track class object
					else
					{
						track.trackName = trackFileName;
						track.trackType = Track.ORIGINAL_TYPE;
					}

					if (track.LoadTrack())
					{
						Destroy(trackImage);
						trackImage = new Texture2D(200, 150, TextureFormat.ARGB32, false);
						trackImage.LoadImage(track.imageData);					//Get the images
						trackAuthor = "by: " + track.author;
						isImageLoaded = true;		//Allow the update to continue
						isOnlineTrackLoaded = true;			//Allow the update to continue
					}
				}
			}
		}	
	}

	/// <summary>
	/// Shows only what is already on disk for the highlighted online track, so dragging never
	/// starts a download. A missing file shows the loading image instead.
	/// </summary>
	public void UpdateTempTrackImage() //This is the way to get the templates to appear		
	{
		string trackFileName = string.Empty;		
		
		if (longOnlineTrackList != null && longOnlineTrackList.Length > listIndex)
		{
			// Entries in the long list have the form "name|author|..."; field 1 is the author. An
			// entry without a "|" throws here.
			string[] entryFields = longOnlineTrackList[listIndex].Split("|"[0]);
			trackAuthor = "by: " + entryFields[1].Trim();
		}

		if(onlineTrackList !=null && onlineTrackList.Length > listIndex)
			trackName = onlineTrackList[listIndex];
		
		FixTrackName();
		trackFileName = trackName.Replace(" ", "_");					//Substitute the blank spaces for a "_"
		track = new Track(trackFileName, trackType);						//Create our Track class object

		if (track.LoadOfflineTrack())
		{
			Destroy(trackImage);
			trackImage = new Texture2D(200, 150, TextureFormat.ARGB32, false);
			trackImage.LoadImage(track.imageData);					//Get the images

			if (IsTrackCompleted())
			{
				trackImage.SetPixels(179, 129, 20, 20, checkedImage.GetPixels());
				trackImage.Apply();
			}

			isImageLoaded = true;
			isOnlineTrackLoaded = true;
			selectedTerrain = track.terrainIndex;
		}
		else					//Set a loading image
		{
			Destroy(trackImage);
			trackImage = (Texture2D)Instantiate(loadingImage);			
		}
	}

	public IEnumerator UpdateTrackImage()			//This is the way to get the templates to appear		
	{
		// Hides the stars until GetRating fills in a value for the new track.
		rating = -1;
		string trackFileName = string.Empty;
		if (trackType == Track.ONLINE_TYPE)			//Only download, if the track is online
		{

			if (longOnlineTrackList != null && longOnlineTrackList.Length > listIndex)
			{
				string[] entryFields = longOnlineTrackList[listIndex].Split("|"[0]);
				trackAuthor = "by: " + entryFields[1].Trim();
			}

			if(onlineTrackList !=null && onlineTrackList.Length > listIndex)
				trackName = onlineTrackList[listIndex];


			if ((listIndex >= onlineTrackList.Length) || (listIndex < 0))
			{			//we have tu use checking length. Sometimes trackList returns with length 0 !!!!!!
				if (onlineTrackList.Length > 0)				//We will stop when the track list contains zero tracks
					listIndex = 0;
				else
					yield break;
			}

			trackFileName = trackName.Replace(" ", "_");				//Substitute the blank spaces for a "_"
			FixTrackName();
			if (track == null)
				track = new Track(trackFileName, trackType);						//Create our Track class object
			else
			{
				track.trackName = trackFileName;
				track.trackType = trackType;
			}

			// A local copy is used only if its author matches the online list entry; otherwise a
			// different upload under the same name would show stale content, so the track is
			// downloaded again.
			if (track.LoadOfflineTrack() && trackAuthor.Equals("by: "+track.author))					//Try to load the track, if that is not possible we have to wait until it is downloaded an loaded
			{
				Destroy(trackImage);
				trackImage = new Texture2D(200, 150, TextureFormat.ARGB32, false);
				trackImage.LoadImage(track.imageData);					//Get the images

				if (IsTrackCompleted())
				{
					trackImage.SetPixels(179, 129, 20, 20, checkedImage.GetPixels());
					trackImage.Apply();
				}

				trackAuthor = "by: " + track.author;
				isImageLoaded = true;
				isOnlineTrackLoaded = true;
				selectedTerrain = track.terrainIndex;
			}
			else					//We need to wait until the file is downloaded an loaded
			{
				Destroy(trackImage);
				trackImage = (Texture2D)Instantiate(loadingImage);
				isOnlineTrackLoaded = false;
				TrackDownloader.GetInstance().StartCoroutine(TrackDownloader.GetInstance().DownloadTrack(trackFileName));

				while (!TrackDownloader.GetInstance().isTrackLoaded)
				{
					if (TrackDownloader.GetInstance().errorLoading || Input.GetKeyDown(KeyCode.Mouse0))			//This will allow the user to stop the update, it will return an empy image
					{
						TrackDownloader.GetInstance().errorLoading = true;
						break;
					}
					yield return null;
				}
				// The flag is set again only when another load has finished in the meantime; this
				// run then quits so it does not overwrite the newer preview.
				if (isOnlineTrackLoaded)				//If the user has decided to stop the download the button will have been pressed
					yield break;
				if (!TrackDownloader.GetInstance().errorLoading)				//If there was a problem, we are gonna use the previous image or the no image (one of the three original)
				{
					track = new Track(trackFileName, TrackDownloader.GetInstance().trackData);
					if (track.LoadOnlineTrack())
					{						//We get the images
						Destroy(trackImage);
						trackImage = new Texture2D(200, 150, TextureFormat.ARGB32, false);
						trackImage.LoadImage(track.imageData);		//Get the images

						if (IsTrackCompleted())
						{
							trackImage.SetPixels(179, 129, 20, 20, checkedImage.GetPixels());
							trackImage.Apply();
						}

						isImageLoaded = true;
						isOnlineTrackLoaded = true;
						track.trackName = trackFileName;
						track.SaveOnlineTrack();
						trackAuthor = "by: " + track.author;
						selectedTerrain = track.terrainIndex;
					}
				}
				else if (listIndex == 0)  //but if the first track has never been opened we shoulg use the first track available in the original selection
				{
					trackType = Track.ORIGINAL_TYPE;
					trackName = trackList[listIndex];
					trackLabel = string.Copy(trackName);
					trackFileName = trackName.Replace(" ", "_");				//Substitute the blank spaces for a "_"
					if (track == null)
						track = new Track(trackFileName, Track.ORIGINAL_TYPE);						//Create our Track class object
					else
					{
						track.trackName = trackFileName;
						track.trackType = Track.ORIGINAL_TYPE;
					}

					//We get the images
					if (track.LoadTrack())
					{	
						Destroy(trackImage);
						trackImage = new Texture2D(200, 150, TextureFormat.ARGB32, false);
						trackImage.LoadImage(track.imageData);		//Get the images
						if (IsTrackCompleted())
						{
							trackImage.SetPixels(179, 129, 20, 20, checkedImage.GetPixels());
							trackImage.Apply();
						}
							
						trackAuthor = "by: " + track.author;
						isImageLoaded = true;
						isOnlineTrackLoaded = true;
						selectedTerrain = track.terrainIndex;
					}
				}
				else									//We set the no image
				{
					Destroy(trackImage);
					trackImage = (Texture2D)Instantiate(noImage);
				}
			}
		}
		else if (trackType == Track.ORIGINAL_TYPE)				//For the original tracks there is no doubt we have the files inside the resources
		{
			if ((listIndex >= trackList.Length) || (listIndex < 0))
			{			//we have tu use checking length. Sometimes trackList returns with length 0 !!!!!!
				if (trackList.Length > 0)				//We will stop when the track list contains zero tracks
					listIndex = 0;
				else
					yield break;
			}

			trackName = trackList[listIndex];
			trackFileName = trackName.Replace(" ", "_");

			trackLabel = string.Copy(trackName);
			if (track == null)
				track = new Track(trackFileName, trackType);						//Create our Track class object
			else
			{
				track.trackName = trackFileName;
				track.trackType = trackType;
			}

			// A fresh texture is created before the load, so if LoadTrack fails the preview stays
			// blank and isImageLoaded stays false.
			Destroy(trackImage);
			trackImage = new Texture2D(200, 150, TextureFormat.ARGB32, false);
			if (track.LoadTrack())
			{
				trackImage.LoadImage(track.imageData);					//Get the images

				if (IsTrackCompleted())
				{
					trackImage.SetPixels(179, 129, 20, 20, checkedImage.GetPixels());
					trackImage.Apply();
				}

				selectedTerrain = track.terrainIndex;
				trackAuthor = "by: " + track.author;
				isImageLoaded = true;
				isOnlineTrackLoaded = true;
				isButtonPressed = false;
			}
		}
		else												//The same for custom tracks
		{
			if ((listIndex >= customTrackList.Length) || (listIndex < 0))
			{			//we have tu use checking length. Sometimes trackList returns with length 0 !!!!!!
				if (customTrackList.Length > 0)				//We will stop when the track list contains zero tracks
					listIndex = 0;
				else
					yield break;
			}
			trackName = customTrackList[listIndex];
			trackFileName = trackName.Replace(" ", "_");
			trackLabel = string.Copy(trackName);
			if (track == null)
				track = new Track(trackFileName, trackType);						//Create our Track class object
			else
			{
				track.trackName = trackFileName;
				track.trackType = trackType;
			}

			Destroy(trackImage);
			trackImage = new Texture2D(200, 150, TextureFormat.ARGB32, false);
			if (track.LoadCustomTrack())
			{
				trackImage.LoadImage(track.imageData);					//Get the images

				if (IsTrackCompleted())
				{
					trackImage.SetPixels(179, 129, 20, 20, checkedImage.GetPixels());
					trackImage.Apply();
				}

				selectedTerrain = track.terrainIndex;
				trackAuthor = "by: " + track.author;
				isImageLoaded = true;
				isOnlineTrackLoaded = true;
				isButtonPressed = false;
			}
		}

	}

	//Much faster way to find out if a track has been completed, previously we were reading all the files ; now we just get the name from the long string ; This could be a time consuming task
	public bool IsTrackCompleted()
	{
		timedTrackName = string.Empty;
		// trackTimeList entries are "trackName|time" strings, compared against the display name
		// with spaces, not underscores. i and timedTrackName are fields, so this loop must not run
		// interleaved with another method that uses them.
		for (i = 0; i < trackTimeList.length; i++)
		{
			timedTrackName = ((string)trackTimeList[i]).Split("|"[0])[0];
			if (timedTrackName.Equals(trackName))
				return true;
		}
		return false;
	}

	//Resets the time of a completed track
	public void ResetCompletedTrack()
	{
		timedTrackName = string.Empty;
		for (i = 0; i < trackTimeList.length; i++)
		{
			timedTrackName = ((string)trackTimeList[i]).Split("|"[0])[0];
			if (timedTrackName.Equals(trackName))
			{
				// Only the first matching entry is removed.
				trackTimeList.RemoveAt(i);
				break;
			}
		}
	}
 
	//It will verify that the index matches the track name
	public void GetIndexFromName()
	{
		string[] activeList = null;
		if (trackType == Track.ORIGINAL_TYPE)			//We get the track list according to the type then
			activeList = trackList;
		else if (trackType == Track.ONLINE_TYPE)
			activeList = onlineTrackList;
		else
			activeList = customTrackList;

		listIndex = 0;
		// If the name is not in the list, index 0 is kept.
		for (int index = 0; index < activeList.Length; index++)
			if (activeList[index].Equals(trackName))
			{
				listIndex = index;
				break;
			}
		isTrackFound = true;
		trackSliderPos = listIndex;
		prevTrackSliderPos = trackSliderPos;

	}

	//Converts from a float value (rating) to a 1-5 sars visualization
	public void RatingToStars()
	{
		for (i = 1; i < 6; i++)
		{
			// Each star i is full above i - 0.25 and half above i - 0.75. Example: a rating of 3.4
			// gives three full stars, one half star (3.4 > 3.25) and one empty star.
			if (rating > (i - 0.25))
				stars[i - 1] = fullstar;
			else if (rating > (i - 0.75))
				stars[i - 1] = halfstar;
			else
				stars[i - 1] = emptystar;
		}
	}

	public IEnumerator GetRating()
	{
		isDownloadingRating = true;
		if (trackType == Track.ONLINE_TYPE)
		{
			// Waits for the track list and then one more second, so that rapid arrow presses
			// settle on one track before the request goes out.
			while (!isAllLoaded)
				yield return null;
			yield return new WaitForSeconds(1);
		}
		// The request uses the index at this moment; the check after the response discards the
		// value if the user has moved to another track meanwhile.
		ratingTrackName = onlineTrackList[listIndex].Replace(" ", "_");
		hash = Md5.Md5Sum(ratingTrackName + "RATING_SALT_PLACEHOLDER");
		ratingRequest = new WWW("http://www.ratings.example/Motorbike/GetRating.php?Track=" + Uri.EscapeDataString(ratingTrackName) + "&Hash=" + hash);
		yield return ratingRequest;
		// Throws if listIndex is out of range or the list has been replaced by a shorter one. The
		// server writes the rating with a decimal point; a response that is no number counts as none.
		if (ratingTrackName.Equals(onlineTrackList[listIndex].Replace(" ", "_")))
			rating = ratingRequest.error != null || !float.TryParse(ratingRequest.text, NumberStyles.Float, CultureInfo.InvariantCulture, out float parsed)?-1:parsed;
		else
			rating = -1;
		RatingToStars();
		isDownloadingRating = false;
		isButtonPressed = false;
	}

	public void FixTrackName()		//To fix those names that start with numbers
	{
		trackLabel = string.Copy(trackName);
		firstChar = trackLabel[0];
		// Subtracting 64 maps 'A' to 1, 'B' to 2 and so on. Digits and other characters below 'A'
		// give 0 or less and are left unchanged. Example: "Basics" becomes "2asics". Throws if
		// trackName is empty.
		letterNumber = Convert.ToInt32(firstChar) - 64;
		if(letterNumber > 0)
			trackLabel = letterNumber.ToString() + trackLabel.Substring(1);
	}
}
