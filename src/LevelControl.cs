/*
 * Builds and runs one play session of a track. On scene start it clears the shared GUISettingss
 * flags; then the LoadTrack coroutine picks a loader by track type (bundled or saved original,
 * stored or downloaded online, or custom), activates the terrain, places the start, end and bike
 * through SetPoints, and instantiates each obstacle. Still obstacles go under staticObjCollector
 * and MergeMeshes folds them into combined meshes, while moving ones go under dynamicObjCollector
 * and their rigidbodies are handed to Moto2. Update watches the crash flag, the R key and the
 * static restart flag, and respawns the bike through RestartLevel. Best times are compared, read
 * and saved through the loaded Track, and nearly all coordination with other scripts goes through
 * static fields of GUISettingss and Moto2.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

/// <summary>
/// Scene component; it needs a GameObject named "Terrains" carrying a TerrainControl, and the
/// Inspector must fill the transforms, lights, bikes array and firstTracks.
/// </summary>
[Serializable]
public class LevelControl : MonoBehaviour
{
    public GUIStyle loadingStyle;
    public Transform startingPoint;
    public Transform endPoint;
    /// <summary>
    /// Bike prefabs, indexed by GUISettingss.pilot + GUISettingss.bike * 4; for example pilot 1
    /// with bike 2 picks entry 9, so the array must reach every index the settings can produce.
    /// </summary>
    public GameObject[] bikes;
    /// <summary>
    /// Seconds to wait after a crash before respawning; Start multiplies the Inspector value by six
    /// once, so 0.5 set here becomes a 3 second delay.
    /// </summary>
    public float timeBeforeRestart;
    /// <summary>
    /// Parent of every obstacle that stays still; MergeMeshes combines the meshes found under it.
    /// </summary>
    public Transform staticObjCollector;
    /// <summary>
    /// Receives the combined post meshes; MergeMeshes reparents it under staticObjCollector when
    /// done.
    /// </summary>
    public Transform staticPosts;
    /// <summary>
    /// Parent of dynamic and forever-static obstacles; MergeMeshes never reads from here, so their
    /// meshes stay separate.
    /// </summary>
    public Transform dynamicObjCollector;
    public GameObject mainLight;
    public GameObject secondaryLight;
    /// <summary>
    /// Track data bundled with the game, read instead of a saved file when an original track sits
    /// at list index 0 to 9.
    /// </summary>
    public TextAsset[] firstTracks;
    /// <summary>
    /// Static so other scripts can request a restart; Update consumes it and sets it back to false,
    /// and Start clears it because static values outlive scene loads.
    /// </summary>
    [NonSerialized] public static bool restart;
    private TerrainControl terrControl;
    private GameObject[] objectsIntances;
    private bool isReadyToPlay;
    /// <summary>
    /// True from the first crashed frame until the automatic restart fires, so offsetTime is
    /// stamped only once per crash.
    /// </summary>
    private bool isRestart;
    private float timer;
    private float offsetTime;
    private GameObject motoBike;
    private Track track;
    /// <summary>
    /// Collects the rigidbodies of moving obstacles during LoadTrack before they are copied into
    /// Moto2.dinamicObjs.
    /// </summary>
    private Array dynamicArr;

    public virtual void Start()
    {
        // Static fields keep their values when Unity loads a new scene, so every shared flag left
        // from an earlier session is reset here before loading begins.
        restart = false;
        Screen.showCursor = true;
        if (GUISettingss.selectedObjects != null)
            GUISettingss.selectedObjects.Clear();
        GUISettingss.isOnReplay = false;
        GUISettingss.isEndReached = false;
        GUISettingss.isLineEdit = true;
        GUISettingss.retrace = false;
        GUISettingss.lineEnded = false;
        GUISettingss.isObjectInstanced = false;
        GUISettingss.isSaving = false;
        GUISettingss.isLoading = false;
        GUISettingss.isLoadingFiles = false;
        GUISettingss.isTerrainLoaded = false;
        GUISettingss.isGhostByke = false;
        GUISettingss.currentTotalWeight = 0;
        GUISettingss.isPlayStarted = false;
        GUISettingss.isCameraReady = false;
        GUISettingss.isPilotCrashed = false;
        GUISettingss.checkpoints = new Array();
        // In fast render mode the second light is switched off and the main light casts no
        // shadows.
        if (GUISettingss.fastRender)
        {
            secondaryLight.light.enabled = false;
            mainLight.light.shadows = LightShadows.None;
        }
        dynamicArr = new Array();
        timeBeforeRestart = timeBeforeRestart * 6;
        // If no object is named "Terrains", Find returns null and the GetComponent call on it
        // throws, stopping Start before the track loads.
        terrControl =
            (TerrainControl) GameObject.Find("Terrains").GetComponent(typeof(TerrainControl));

        // Loading runs as a coroutine so the online branch can wait on a download across frames
        // while Update keeps running.
        StartCoroutine_Auto(LoadTrack());
    }

    public virtual void Update()
    {
        // Once the end is reached, crash handling, the restart key and the static bike clean-up
        // are all suspended until isEndReached is cleared.
        if (GUISettingss.isEndReached)
            return;
        if (GUISettingss.isPilotCrashed)
        {
            // offsetTime is recorded only on the first crashed frame; timer then counts seconds
            // since the crash.
            if (!isRestart)
            {
                isRestart = true;
                offsetTime = Time.time;
            }

            timer = Time.time - offsetTime;

            // StartCoroutine runs RestartLevel up to its first yield at once, which clears
            // isPilotCrashed within this frame, so the restart is not launched again on the next
            // frame.
            if (timer > timeBeforeRestart)
            {
                StartCoroutine_Auto(RestartLevel(false));
                isRestart = false;
            }
        }

        // The R key or the static restart flag sends the bike back to the start-derived point
        // rather than the last checkpoint.
        if (Input.GetKeyDown("r") || restart)
        {
            StartCoroutine_Auto(RestartLevel(true));
            isRestart = false;
            restart = false;
        }

        // While the pilot is riding, any leftover static bike copy is destroyed; the name lookup
        // runs every frame.
        if (!GUISettingss.isPilotCrashed && GameObject.Find("Moto_Static(Clone)") != null)
            Destroy(GameObject.Find("Moto_Static(Clone)"));
    }

    /// <summary>
    /// Tears down the current bike and rider and spawns a new bike. With isFromButton the stored
    /// checkpoints are emptied and the spawn returns to the start-derived point; otherwise the bike
    /// appears at whatever checkpoint position and rotation are stored.
    /// </summary>
    public virtual System.Collections.IEnumerator RestartLevel(bool isFromButton)
    {
        GUISettingss.isEndReached = false;
        GUISettingss.isPlayStarted = false;
        GUISettingss.isCameraReady = false;
        GUISettingss.isPilotCrashed = false;
        GUISettingss.isOnReplay = false;
        if (GameObject.Find("Moto(Clone)") != null)
            Destroy(GameObject.Find("Moto(Clone)"));
        if (GameObject.Find("Moto_Static(Clone)") != null)
            Destroy(GameObject.Find("Moto_Static(Clone)"));
        // Unity's Destroy only removes the object at the end of the frame, so the rider is first
        // moved down to y -10000 for the rest of this frame.
        if (GameObject.Find("Rider") != null)
        {
            var pos = GameObject.Find("Rider").transform.position;
            pos.y = -10000;
            GameObject.Find("Rider").transform.position = pos;
            Destroy(GameObject.Find("Rider"));
        }

        if (isFromButton)
        {
            GUISettingss.checkpoints.Clear();
            // Same spawn point SetPoints derives from startingPoint.
            GUISettingss.checkpoint = new Vector3(startingPoint.position.x - 100, startingPoint.position.y + 2, 0);
            GUISettingss.checkpointR = Quaternion.identity;
        }

        // Bike index uses the same pilot + bike * 4 rule as SetPoints.
        motoBike =
            (GameObject)
            Instantiate(bikes[GUISettingss.pilot + GUISettingss.bike*4], GUISettingss.checkpoint,
                        GUISettingss.checkpointR);
        // Play resumes one second after the new bike is created.
        yield return new WaitForSeconds(1);
        GUISettingss.isPlayStarted = true;
    }

    public virtual void PrepareForReplay()
    {
    }

    /// <summary>
    /// Chooses a loader from GUISettingss.trackType: original tracks from bundled bytes or a saved
    /// file, online tracks from LoadOfflineTrack or a download, anything else as a custom track.
    /// Each successful branch runs the same sequence: SetPoints, terrain activation, obstacle
    /// creation, rigidbody hand-off, flags, then MergeMeshes. A failed load switches to the
    /// "Settings" scene.
    /// </summary>
    public virtual System.Collections.IEnumerator LoadTrack()
    {
        GUISettingss.isTrackOfNewVersion = false;
        // File names use underscores where the display name has spaces, so "Big Jump" becomes
        // "Big_Jump".
        var trackFile = GUISettingss.trackName.Replace(" ", "_");
        TrackObstacle[] obstaclesData = null;
        var nameParts = null as string[];
        GameObject obstacleObj = null;
        var obstacleRot = Quaternion.identity;
        // This default Track is replaced in the original branch when bundled data is used and in
        // the online branch after a download.
        track = new Track(trackFile, GUISettingss.trackType);
        if (GUISettingss.trackType == Track.ORIGINAL_TYPE)
        {
            // Sets listIndex from the display name; an unmatched name leaves it at 0, so the first
            // bundled track is loaded.
            GetIndexFromName();
            bool success = false;
            // Indices 0 to 9 read bundled bytes from firstTracks, which must hold an entry at that
            // index; higher indices read the saved file.
            if (GUISettingss.listIndex < 10)
            {
                track = new Track(trackFile, firstTracks[GUISettingss.listIndex].bytes);
                track.trackType = GUISettingss.trackType;
                success = track.LoadOnlineTrack();
            }
            else
                success = track.LoadTrack();

            if (success)
            {
                track.trackName = trackFile;
                // SetPoints reads currentTrackPoints immediately and runs up to its first yield at
                // once, so the start, end and bike are placed before any obstacle exists.
                GUISettingss.currentTrackPoints = track.trackLine;
                StartCoroutine_Auto(SetPoints());
                terrControl.ActivateTerrain(track.terrainIndex);
                // Prefabs for the active terrain; the number inside each obstacle name indexes
                // this array.
                objectsIntances = terrControl.GetTerrainObjects();
                obstaclesData = track.GetObstaclesArray();

                GUISettingss.currentTotalWeight = 0;
                foreach (var obstacle in obstaclesData)
                {
                    // An obstacle name is expected to look like "prefix-index*suffix": the part
                    // before the first '*' is split on '-' and the second field is the prefab
                    // index. A name without '-' makes nameParts[1] throw.
                    nameParts = obstacle.name.Split("*"[0])[0].Split("-"[0]);
                    // A prefab index the active terrain lacks marks the track as needing a newer
                    // version; Reset clears the scene and loading stops without reaching
                    // MergeMeshes.
                    if (objectsIntances.Length <= int.Parse(nameParts[1]))
                    {
                        GUISettingss.isTrackOfNewVersion = true;
                        Reset();
                        yield break;
                    }

                    obstacleRot.eulerAngles = new Vector3(obstacle.rotation[0], obstacle.rotation[1], obstacle.rotation[2]);
                    // Each copy gets a random depth shift between -0.5 and 0.5, so the z positions
                    // differ slightly from the stored ones on every load.
                    obstacleObj =
                        (GameObject)
                        Instantiate(objectsIntances[int.Parse(nameParts[1])],
                                    new Vector3(obstacle.position[0], obstacle.position[1],
                                                obstacle.position[2] + UnityEngine.Random.Range(-0.5f, 0.5f)), obstacleRot);
                    obstacleObj.name = obstacle.name;
                    (obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).isCreated = false;
                    obstacleObj.transform.localScale = Vector3.one*obstacle.scale;
                    // An obstacle counts as static only when the file marks it not dynamic and its
                    // prefab is not forever static; those get ChangeBehavior and go under
                    // staticObjCollector for merging.
                    if (!obstacle.isDynamic && !(obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).isForeverStatic)
                    {
                        (obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).ChangeBehavior();
                        obstacleObj.transform.parent = staticObjCollector;
                    }
                    else
                    {
                        // In this branch the obstacle is dynamic, forever static, or both; only
                        // those whose prefab is not forever static add the rigidbody of their
                        // child named "Obstacle".
                        obstacleObj.transform.parent = dynamicObjCollector;
                        if (!(obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).isForeverStatic)
                            dynamicArr.Add(obstacleObj.transform.Find("Obstacle").rigidbody);
                    }
                }

                // ToBuiltin copies the UnityScript Array into a typed Rigidbody array for Moto2.
                Moto2.dinamicObjs = (Rigidbody[])dynamicArr.ToBuiltin(typeof(Rigidbody));
                GUISettingss.isLoading = false;
                GUISettingss.isTerrainLoaded = true;
                isReadyToPlay = true;
                GUISettingss.blockSize = 160;
                // Merging comes after every static obstacle is parented, because it gathers mesh
                // filters under staticObjCollector.
                MergeMeshes();
            }
            else
            {
                Application.LoadLevel("Settings");
            }
        }
        else if (GUISettingss.trackType == Track.ONLINE_TYPE)
        {
            // When LoadOfflineTrack succeeds, no download is started and the track is built
            // straight away.
            if(track.LoadOfflineTrack())
            {
                GUISettingss.currentTrackPoints = track.trackLine;
                StartCoroutine_Auto(SetPoints());
                terrControl.ActivateTerrain(track.terrainIndex);
                objectsIntances = terrControl.GetTerrainObjects();
                obstaclesData = track.GetObstaclesArray();

                GUISettingss.currentTotalWeight = 0;
                // Same obstacle steps as the original branch.
                foreach (var obstacle in obstaclesData)
                {
                    nameParts = obstacle.name.Split("*"[0])[0].Split("-"[0]);
                    if (objectsIntances.Length <= int.Parse(nameParts[1]))
                    {
                        GUISettingss.isTrackOfNewVersion = true;
                        Reset();
                        yield break;
                    }

                    obstacleRot.eulerAngles = new Vector3(obstacle.rotation[0], obstacle.rotation[1], obstacle.rotation[2]);
                    obstacleObj =
                        (GameObject)
                        Instantiate(objectsIntances[int.Parse(nameParts[1])],
                                    new Vector3(obstacle.position[0], obstacle.position[1],
                                                obstacle.position[2] + UnityEngine.Random.Range(-0.5f, 0.5f)), obstacleRot);
                    obstacleObj.name = obstacle.name;
                    (obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).isCreated = false;
                    obstacleObj.transform.localScale = Vector3.one*obstacle.scale;
                    if (!obstacle.isDynamic && !(obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).isForeverStatic)
                    {
                        (obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).ChangeBehavior();
                        obstacleObj.transform.parent = staticObjCollector;
                    }
                    else
                    {
                        obstacleObj.transform.parent = dynamicObjCollector;
                        if (!(obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).isForeverStatic)
                            dynamicArr.Add(obstacleObj.transform.Find("Obstacle").rigidbody);
                    }
                }

                Moto2.dinamicObjs = (Rigidbody[])dynamicArr.ToBuiltin(typeof(Rigidbody));
                GUISettingss.isLoading = false;
                GUISettingss.isTerrainLoaded = true;
                isReadyToPlay = true;
                GUISettingss.blockSize = 160;
                MergeMeshes();
            }
            else
            {
                // The download runs on the TrackDownloader singleton's own coroutine; this loop
                // yields one frame at a time until it reports loaded data or an error, with no
                // time limit.
                TrackDownloader.GetInstance().StartCoroutine_Auto(TrackDownloader.GetInstance().DownloadTrack(trackFile));
                while (true)
                {
                    if (TrackDownloader.GetInstance().isTrackLoaded || TrackDownloader.GetInstance().errorLoading)
                        break;
                    yield return null;
                }
                if (!TrackDownloader.GetInstance().errorLoading)
                {
                    // The downloaded bytes are parsed with LoadOnlineTrack and stored with
                    // SaveOnlineTrack before the scene is built.
                    track = new Track(trackFile, TrackDownloader.GetInstance().trackData);
                    if (track.LoadOnlineTrack())
                    {
                        trackFile = trackFile.Replace("_", " ");
                        track.SaveOnlineTrack();

                        GUISettingss.currentTrackPoints = track.trackLine;
                        StartCoroutine_Auto(SetPoints());
                        terrControl.ActivateTerrain(track.terrainIndex);
                        objectsIntances = terrControl.GetTerrainObjects();
                        obstaclesData = track.GetObstaclesArray();

                        foreach (var obstacle in obstaclesData)
                        {
                            nameParts = obstacle.name.Split("*"[0])[0].Split("-"[0]);
                            if (objectsIntances.Length <= int.Parse(nameParts[1]))
                            {
                                GUISettingss.isTrackOfNewVersion = true;
                                Reset();
                                yield break;
                            }

                            obstacleRot.eulerAngles = new Vector3(obstacle.rotation[0], obstacle.rotation[1],
                                                             obstacle.rotation[2]);
                            obstacleObj =
                                (GameObject)
                                Instantiate(objectsIntances[int.Parse(nameParts[1])],
                                            new Vector3(obstacle.position[0], obstacle.position[1],
                                                        obstacle.position[2] + UnityEngine.Random.Range(-0.5f, 0.5f)),
                                            obstacleRot);
                            obstacleObj.name = obstacle.name;
                            (obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).isCreated = false;
                            obstacleObj.transform.localScale = Vector3.one*obstacle.scale;
                            if (!obstacle.isDynamic && !(obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).isForeverStatic)
                            {
                                (obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).ChangeBehavior();
                                obstacleObj.transform.parent = staticObjCollector;
                            }
                            else
                            {
                                obstacleObj.transform.parent = dynamicObjCollector;
                                if (!(obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).isForeverStatic)
                                    dynamicArr.Add(obstacleObj.transform.Find("Obstacle").rigidbody);
                            }
                        }

                        Moto2.dinamicObjs = (Rigidbody[])dynamicArr.ToBuiltin(typeof(Rigidbody));
                        GUISettingss.isLoading = false;
                        GUISettingss.isTerrainLoaded = true;
                        isReadyToPlay = true;
                        GUISettingss.blockSize = 160;
                        MergeMeshes();
                    }
                    else
                    {
                        Application.LoadLevel("Settings");
                    }
                }
                else
                {
                    Application.LoadLevel("Settings");
                }
            }
        }
        else
        {
            // Any type other than original or online is loaded as a custom track with the same
            // build steps.
            if (track.LoadCustomTrack())
            {
                GUISettingss.currentTrackPoints = track.trackLine;
                StartCoroutine_Auto(SetPoints());
                terrControl.ActivateTerrain(track.terrainIndex);
                objectsIntances = terrControl.GetTerrainObjects();
                obstaclesData = track.GetObstaclesArray();
                GUISettingss.currentTotalWeight = 0;
                foreach (var obstacle in obstaclesData)
                {
                    nameParts = obstacle.name.Split("*"[0])[0].Split("-"[0]);
                    if (objectsIntances.Length <= int.Parse(nameParts[1]))
                    {
                        GUISettingss.isTrackOfNewVersion = true;
                        Reset();
                        yield break;
                    }

                    obstacleRot.eulerAngles = new Vector3(obstacle.rotation[0], obstacle.rotation[1], obstacle.rotation[2]);
                    obstacleObj =
                        (GameObject)
                        Instantiate(objectsIntances[int.Parse(nameParts[1])],
                                    new Vector3(obstacle.position[0], obstacle.position[1],
                                                obstacle.position[2] + UnityEngine.Random.Range(-0.5f, 0.5f)), obstacleRot);
                    obstacleObj.name = obstacle.name;
                    (obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).isCreated = false;
                    obstacleObj.transform.localScale = Vector3.one*obstacle.scale;
                    if (!obstacle.isDynamic && !(obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).isForeverStatic)
                    {
                        (obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).ChangeBehavior();
                        obstacleObj.transform.parent = staticObjCollector;
                    }
                    else
                    {
                        obstacleObj.transform.parent = dynamicObjCollector;
                        if (!(obstacleObj.GetComponent(typeof(TrackElementControl)) as TrackElementControl).isForeverStatic)
                            dynamicArr.Add(obstacleObj.transform.Find("Obstacle").rigidbody);
                    }
                }

                Moto2.dinamicObjs = (Rigidbody[])dynamicArr.ToBuiltin(typeof(Rigidbody));
                GUISettingss.isLoading = false;
                GUISettingss.isTerrainLoaded = true;
                isReadyToPlay = true;
                GUISettingss.blockSize = 160;
                MergeMeshes();
            }
            else
            {
                Application.LoadLevel("Settings");
            }
        }
    }

    /// <summary>
    /// Returns the scene to an empty state: camera back to its start depth, objects tagged
    /// TrackObject, Bird, Tree and StartEnd destroyed, skybox removed, bike and rider destroyed and
    /// shared flags cleared. LoadTrack calls it when a track needs prefabs this terrain lacks.
    /// </summary>
    public virtual void Reset()
    {
        Camera.main.transform.position = new Vector3(0, 0, GUISettingss.maxCamPosZ);
        var objArr = GameObject.FindGameObjectsWithTag("TrackObject");
        foreach (var obj in objArr)
            Destroy(obj);
        objArr = GameObject.FindGameObjectsWithTag("Bird");
        foreach (var obj in objArr)
            Destroy(obj);
        objArr = GameObject.FindGameObjectsWithTag("Tree");
        foreach (var obj in objArr)
            Destroy(obj);
        RenderSettings.skybox = null;
        objArr = GameObject.FindGameObjectsWithTag("StartEnd");
        foreach (var obj in objArr)
            Destroy(obj);

        terrControl.ActivateTerrain(1000);

        // These flags match the ones Start clears, plus isTakingImage; checkpoints and selected
        // objects are left as they are.
        GUISettingss.currentTotalWeight = 0;
        GUISettingss.isLineEdit = true;
        GUISettingss.lineEnded = false;
        GUISettingss.isObjectInstanced = false;
        GUISettingss.isSaving = false;
        GUISettingss.isLoading = false;
        GUISettingss.isLoadingFiles = false;
        GUISettingss.isTerrainLoaded = false;
        GUISettingss.isGhostByke = false;
        GUISettingss.currentTotalWeight = 0;
        GUISettingss.isPlayStarted = false;
        GUISettingss.isCameraReady = false;
        GUISettingss.isPilotCrashed = false;
        GUISettingss.isTakingImage = false;
        GUISettingss.isEndReached = false;
        GUISettingss.isPlayStarted = false;
        GUISettingss.isCameraReady = false;

        if (GameObject.Find("Moto(Clone)") != null)
            Destroy(GameObject.Find("Moto(Clone)"));
        if (GameObject.Find("Moto_Static(Clone)") != null)
            Destroy(GameObject.Find("Moto_Static(Clone)"));
        if (GameObject.Find("Rider") != null)
            Destroy(GameObject.Find("Rider"));
    }

    /// <summary>
    /// Places the start and end markers at the first and last track points and spawns the bike at a
    /// point derived from the start. It needs at least one point in currentTrackPoints; with a
    /// single point both markers share it.
    /// </summary>
    public virtual System.Collections.IEnumerator SetPoints()
    {
        GUISettingss.canPlay = true;

        startingPoint.position = GUISettingss.currentTrackPoints[0];
        // The spawn is offset from the start: a start at (300, 20) gives (200, 22, 0), with z
        // always 0.
        GUISettingss.checkpoint = new Vector3(startingPoint.position.x - 100, startingPoint.position.y + 2, 0);
        GUISettingss.checkpointR = Quaternion.identity;

        endPoint.position = GUISettingss.currentTrackPoints[GUISettingss.currentTrackPoints.Length - 1];
        // The bike is created at (5000, 5000, 5000) and moved to the checkpoint on the next line.
        motoBike =
            (GameObject)
            Instantiate(bikes[GUISettingss.pilot + GUISettingss.bike*4], Vector3.one*5000,
                        GUISettingss.checkpointR);
        motoBike.transform.position = GUISettingss.checkpoint;
        Camera.main.transform.position = new Vector3(0, 0, GUISettingss.maxCamPosZ);
        // isPlayStarted turns true a quarter second after spawning.
        yield return new WaitForSeconds(0.25f);
        GUISettingss.isPlayStarted = true;
    }

    /// <summary>
    /// Combines the meshes of static obstacles under staticObjCollector into four track parts and
    /// four post parts, then removes the source renderers and mesh filters. Some meshes are skipped
    /// and keep their own renderers.
    /// </summary>
    public virtual void MergeMeshes()
    {
        CombineInstance tmpCI = new CombineInstance();
        Component[] meshFilters = staticObjCollector.gameObject.GetComponentsInChildren(typeof(MeshFilter));
        if (meshFilters == null || meshFilters.Length == 0)
            return;
        // Filters are split into four ranges of n/4 + 1; with 10 filters partSize is 3 and the
        // ranges are 0-3, 3-6, 6-9 and 9-10. partSize never exceeds n when n is at least 1, so the
        // first range stays in bounds, and later ends are clamped to n.
        int partSize = (meshFilters.Length/4) + 1;
        int from = 0;
        int end = partSize;
        int i = 0;
        GameObject partObj = null;
        GameObject partObjForPost = null;
        Array meshArr = new Array();
        Array postMeshArr = new Array();
        Array sourceFilters = new Array();
        // All track parts share the terrain material; posts use a copy whose main texture and
        // normal map repeat ten times along V.
        Material trackMat =
            (GameObject.Find("Terrains").GetComponent(typeof(TerrainControl)) as TerrainControl)
                .GetMaterial();
        Material postMat = new Material(trackMat);
        postMat.mainTextureScale = new Vector2(1, 10);
        postMat.SetTextureScale("_BumpMap", new Vector2(1, 10));
        CombineInstance[] objCI;
        CombineInstance[] postsCI;
        // Each pass creates one track part and one post part even when its range is empty, so
        // eight new objects appear whenever any filter exists.
        for (int part = 0; part < 4; part++)
        {
            partObj = new GameObject("Part_" + part);
            partObj.transform.parent = staticObjCollector;
            partObj.transform.localPosition = Vector3.zero;
            partObj.AddComponent(typeof(MeshFilter));
            partObj.AddComponent(typeof(MeshRenderer));
            partObj.renderer.material = trackMat;

            partObjForPost = new GameObject("Part_" + part);
            partObjForPost.transform.parent = staticPosts;
            partObjForPost.transform.localPosition = Vector3.zero;
            partObjForPost.AddComponent(typeof(MeshFilter));
            partObjForPost.AddComponent(typeof(MeshRenderer));
            partObjForPost.renderer.material = postMat;

            for (i = from; i < end; i++)
            {
                // Skipped: Obstacle meshes whose parent name contains Mine, Explosive, Bus, Car,
                // Rock or Tire; each Column1; Column meshes whose great-grandparent name contains
                // Mine or Explosive; and Anchor meshes under a Mine or Explosive parent. These
                // keep their renderer and filter.
                if ((meshFilters[i].name == "Obstacle" && (((meshFilters[i] as MeshFilter).transform.parent.name.Contains("Mine")) || ((meshFilters[i] as MeshFilter).transform.parent.name.Contains("Explosive")) ||
                                                           ((meshFilters[i] as MeshFilter).transform.parent.name.IndexOf("Bus") != -1) || ((meshFilters[i] as MeshFilter).transform.parent.name.IndexOf("Car") != -1) ||
                                                           ((meshFilters[i] as MeshFilter).transform.parent.name.IndexOf("Rock") != -1) || ((meshFilters[i] as MeshFilter).transform.parent.name.IndexOf("Tire") != -1))) ||
                    meshFilters[i].name == "Column1" || (meshFilters[i].name == "Column" && (((meshFilters[i] as MeshFilter).transform.parent.parent.parent.name.Contains("Mine")) ||
                                                                                          ((meshFilters[i] as MeshFilter).transform.parent.parent.parent.name.Contains("Explosive")))) ||
                    (meshFilters[i].name == "Anchor" && (((meshFilters[i] as MeshFilter).transform.parent.name.Contains("Mine")) ||
                                                         ((meshFilters[i] as MeshFilter).transform.parent.name.Contains("Explosive")))))
                {
                    continue;
                }
                else
                {
                    // The entry takes the shared mesh and the filter's local-to-world matrix, so
                    // vertices are baked in world space.
                    tmpCI = new CombineInstance();
                    tmpCI.mesh = (meshFilters[i] as MeshFilter).sharedMesh;
                    tmpCI.transform = meshFilters[i].transform.localToWorldMatrix;
                    // Column meshes go into the post mesh and CubeSelect meshes are dropped; every
                    // other kept mesh joins the track mesh. In all three cases the source renderer
                    // is removed.
                    if (meshFilters[i].name == "Column")
                        postMeshArr.Push(tmpCI);
                    else if(meshFilters[i].name != "CubeSelect")
                        meshArr.Push(tmpCI);
                    Destroy(meshFilters[i].renderer);
                    // The filter is kept until all four parts are built and is destroyed
                    // afterwards.
                    sourceFilters.Add(meshFilters[i] as MeshFilter);
                }
            }

            // CombineMeshes with default arguments merges all entries into one submesh, so each
            // part renders with its single material.
            objCI = (CombineInstance[])meshArr.ToBuiltin(typeof(CombineInstance));
            (partObj.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh = new Mesh();
            (partObj.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh.CombineMeshes(objCI);

            postsCI = (CombineInstance[])postMeshArr.ToBuiltin(typeof(CombineInstance));
            (partObjForPost.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh = new Mesh();
            (partObjForPost.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh.CombineMeshes(postsCI);

            // Advances to the next range; the clamp keeps the last range from passing the array
            // end.
            from = end;
            end += partSize;
            if (end > meshFilters.Length)
                end = meshFilters.Length;

            // Clearing the lists keeps each part's meshes out of the next part.
            postMeshArr.Clear();
            meshArr.Clear();
        }

        staticPosts.parent = staticObjCollector;

        postMeshArr.Clear();
        postMeshArr = null;
        meshArr.Clear();
        meshArr = null;
        meshFilters = null;
        postsCI = null;
        objCI = null;
        for (i = 0; i < sourceFilters.length; i++)
            Destroy(sourceFilters[i] as MeshFilter);
        sourceFilters.Clear();
        sourceFilters = null;
        // Asks Unity to free assets that nothing references any more after the source filters are
        // gone.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Only a strictly lower time beats the record; an equal time does not.
    /// </summary>
    public virtual bool IsTimeBeaten(float trackTime)
    {
        return trackTime < track.bestTime;
    }

    public virtual float GetBestTime()
    {
        return track.bestTime;
    }

    /// <summary>
    /// Writes the new best time and saves with the method matching the current track type, the same
    /// type split LoadTrack uses.
    /// </summary>
    public virtual void UpdateTime(float trackTime)
    {
        track.bestTime = trackTime;
        if (GUISettingss.trackType == Track.ORIGINAL_TYPE)
            track.SaveTrack();
        else if (GUISettingss.trackType == Track.ONLINE_TYPE)
            track.SaveOnlineTrack();
        else
            track.SaveCustomTrack();
    }

    /// <summary>
    /// Linear search for trackName, with its spaces, in the list for the current track type; the
    /// first exact, case-sensitive match wins, and no match leaves listIndex at 0.
    /// </summary>
    public virtual void GetIndexFromName()
    {
        var list = null as string[];
        if (GUISettingss.trackType == Track.ORIGINAL_TYPE)
            list = GUISettingss.trackList;
        else if (GUISettingss.trackType == Track.ONLINE_TYPE)
            list = GUISettingss.onlineTrackList;
        else
            list = GUISettingss.customTrackList;
        GUISettingss.listIndex = 0;
        for (var i = 0; i < list.Length; i++)
        {
            if (list[i].Equals(GUISettingss.trackName))
            {
                GUISettingss.listIndex = i;
                break;
            }
        }
    }

    public virtual void Main()
    {
    }
}
