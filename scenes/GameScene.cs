/*
 * Builds the riding scene entirely in code, with blank named materials and clips standing in for
 * art and sound. Build sets up the camera, two lights and the placeholder start and end pieces,
 * then calls BuildTerrains, whose call to Obstacles.Build also creates the shared cube mesh used
 * later by Obstacles.Fireworks. The Manager object then receives the Recorder, LevelControl and
 * GameGUI, and LevelControl is wired to the collectors, lights, the eight bike prefabs from Moto
 * and the first bundled tracks. The Lock, the FPS counter and the fireworks recorder come last.
 * Every helper-built part of a bike is put on layer 11 by Part or Body.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// A track being ridden: the Manager (LevelControl, GameGUI, Recorder), the four landscapes under
/// Terrains, the goals, the collectors the obstacles go under, the camera that flies in to the
/// bike, the lights, the Lite lock, the frame counter and the fireworks recorder.
/// </summary>
public static class GameScene
{
    public static void Build()
    {
        // Starts at the same fully zoomed-out depth as the editor camera.
        Camera camera = SceneList.MainCamera(new Vector3(0, 0, GUISettingss.maxCamPosZ));
        GameObject cam = camera.gameObject;
        AudioSource ambience = (AudioSource)cam.AddComponent(typeof(AudioSource));
        ambience.clip = Clip("Ambience");
        GameCamera gameCamera = (GameCamera)cam.AddComponent(typeof(GameCamera));
        // GameCamera gets its smoothing and transition settings here, before the level is loaded.
        gameCamera.rotSmooth = 2f;
        gameCamera.transitionDistance = 3200f;

        GameObject mainLight = new GameObject("Main Light");
        mainLight.transform.rotation = Quaternion.Euler(50, -30, 0);
        mainLight.AddComponent(typeof(Light));
        GameObject secondaryLight = new GameObject("Secondary Light");
        secondaryLight.transform.rotation = Quaternion.Euler(20, 150, 0);
        ((Light)secondaryLight.AddComponent(typeof(Light))).intensity = 0.4f;

        // The placeholders the goals are put beside; their own renderers are hidden once a track
        // is loaded.
        GameObject startPoint = Piece("StartPoint");
        GameObject endPoint = Piece("EndPoint");

        // Collectors at the world origin: MergeMeshes stores world matrices.
        Transform staticObjects = new GameObject("StaticObjects").transform;
        Transform staticPosts = new GameObject("StaticPosts").transform;
        Transform dynamicObjects = new GameObject("DynamicObjects").transform;

        // The returned TerrainControl is not kept, because the "Terrains" object stays in the
        // scene with its control on it. This call must come before the fireworks at the end,
        // because it runs Obstacles.Build, which sets the shared cube mesh.
        BuildTerrains();

        GameObject manager = new GameObject("Manager");
        manager.AddComponent(typeof(Recorder));
        LevelControl level = (LevelControl)manager.AddComponent(typeof(LevelControl));
        level.loadingStyle = new GUIStyle();
        level.startingPoint = startPoint.transform;
        level.endPoint = endPoint.transform;
        // Four pilots for each bike: index pilot + bike * 4.
        level.bikes = new GameObject[8];
        // Each slot holds its own prefab, so pilot 2 of bike 1 lands in slot 2 + 1 * 4 = 6.
        for (int bike = 0; bike < 2; bike++)
            for (int pilot = 0; pilot < 4; pilot++)
                level.bikes[pilot + bike * 4] = Moto(pilot, bike);
        // Multiplied by 6 in Start: a 3-second wait after a crash.
        level.timeBeforeRestart = 0.5f;
        level.staticObjCollector = staticObjects;
        level.staticPosts = staticPosts;
        level.dynamicObjCollector = dynamicObjects;
        level.mainLight = mainLight;
        level.secondaryLight = secondaryLight;
        // Take(10) yields fewer entries when fewer tracks are bundled, and throws nothing.
        level.firstTracks = SceneList.BundledTracks().Take(10).ToArray();

        GameGUI gui = (GameGUI)manager.AddComponent(typeof(GameGUI));
        // Fresh default styles, since no style data is loaded.
        gui.timerStyle = new GUIStyle();
        gui.timerStyle2 = new GUIStyle();
        gui.trackStyle = new GUIStyle();
        gui.messageSTyle = new GUIStyle();
        gui.leftSkin = SceneList.Skin("left");
        gui.centralSkin = SceneList.Skin("center");
        gui.rightSkin = SceneList.Skin("right");
        gui.aloneSkin = SceneList.Skin("alone");
        gui.normalSkin = SceneList.Skin("normal");
        gui.windowSkin = SceneList.Skin("window");
        gui.emptySkin = SceneList.Skin("empty");
        gui.instructionsImage = SceneList.Blank("Instructions", 800, 400);
        gui.playbackImgs = new[] { SceneList.Blank("Play", 64, 64), SceneList.Blank("Pause", 64, 64), SceneList.Blank("Stop", 64, 64) };
        gui.emptystar = SceneList.Blank("EmptyStar", 30, 30);
        gui.halfstar = SceneList.Blank("HalfStar", 30, 30);
        gui.fullstar = SceneList.Blank("FullStar", 30, 30);
        // The rating row starts as five empty stars, all sharing the one emptystar texture.
        gui.stars = new[] { gui.emptystar, gui.emptystar, gui.emptystar, gui.emptystar, gui.emptystar };
        gui.logoMini = SceneList.Blank("LogoMini", 128, 64);
        SceneList.AddNavigation(manager);

        new GameObject("Lock").AddComponent(typeof(LockControl));

        GameObject fps = new GameObject("FPS");
        // GUIText positions are in viewport units, so 0.02, 0.98 puts the counter at the top-left
        // corner.
        fps.transform.position = new Vector3(0.02f, 0.98f, 0);
        fps.AddComponent(typeof(GUIText));
        fps.AddComponent(typeof(FPS));

        // By this point the cube mesh exists, so Obstacles.Fireworks does not rebuild it.
        GameObject fireworks = new GameObject("Fireworks");
        ((RecordedFirework)fireworks.AddComponent(typeof(RecordedFirework))).fireworks = Obstacles.Fireworks();
    }

    /// <summary>
    /// "Terrains" with its TerrainControl and the four landscapes in their slots: 0 MountainChain,
    /// 1 DesertDunes, 2 MountainPath, 3 WoodTrack, each with the "Collider" child its track strip is
    /// built on. The colliders of a landscape go in a "ColliderContainer" beside them.
    /// </summary>
    public static TerrainControl BuildTerrains()
    {
        GameObject terrains = new GameObject("Terrains");
        TerrainControl control = (TerrainControl)terrains.AddComponent(typeof(TerrainControl));
        string[] names = { "Spring", "Summer", "Fall", "Winter" };
        // One collider prefab is shared by all four landscapes, and the "Ground" physic material
        // by all but WoodTrack, which gets its own "Wood" material.
        GameObject cubeCol = CubeCollider();
        PhysicMaterial ground = new PhysicMaterial { name = "Ground" };

        // Landscape returns the land object, and GetComponent fetches the component it added by
        // type.
        MountainChain chain = (MountainChain)Landscape(terrains, "MountainChain", typeof(MountainChain)).GetComponent(typeof(MountainChain));
        chain.cubeCol = cubeCol;
        chain.physMaterial = ground;
        chain.MeshMaterial = Mat("MountainChain");
        chain.baseSideOffset = 10;
        chain.sideOffset = 20;
        chain.heightOffset = 200;
        chain.mountainWidthFactor = 3;

        DesertDunes dunes = (DesertDunes)Landscape(terrains, "DesertDunes", typeof(DesertDunes)).GetComponent(typeof(DesertDunes));
        dunes.cubeCol = cubeCol;
        dunes.physMaterial = ground;
        dunes.MeshMaterial = Mat("DesertDunes");
        dunes.baseSideOffset = 5;
        dunes.sideOffset = 20;
        dunes.lineSmoothFactor = 2;
        dunes.extensionFactor = 1;
        dunes.heightOffset = 200;
        dunes.mountainWidthFactor = 3;

        MountainPath path = (MountainPath)Landscape(terrains, "MountainPath", typeof(MountainPath)).GetComponent(typeof(MountainPath));
        path.cubeCol = cubeCol;
        path.physMaterial = ground;
        path.MeshMaterial = Mat("MountainPath");
        path.baseSideOffset = 10;
        path.sideOffset = 30;
        path.noiseAmplitude = 0.1f;
        path.height = 400;
        path.downHeight = 200;

        WoodTrack wood = (WoodTrack)Landscape(terrains, "WoodTrack", typeof(WoodTrack)).GetComponent(typeof(WoodTrack));
        wood.cubeCol = cubeCol;
        wood.physMaterial = new PhysicMaterial { name = "Wood" };
        wood.MeshMaterial = Mat("WoodFrame");

        control.terrains = new[] { chain.gameObject, dunes.gameObject, path.gameObject, wood.gameObject };
        control.starterPoint = Goal("StartGoal", false);
        control.enderPoint = Goal("EndGoal", true);
        // Each seasonal array follows names, so index 0 is Spring and 3 is Winter in every one of
        // them.
        control.skyboxes = names.Select(n => Mat("Sky" + n)).ToArray();
        control.obstacleSounds = names.Select(n => Clip("Obstacle" + n)).ToArray();
        control.imagesTerrain = names.Select(n => SceneList.Blank(n, 200, 150)).ToArray();
        control.obstaclesMaterials = names.Select(n => Mat("Obstacles" + n)).ToArray();
        control.postMaterials = names.Select(n => Mat("Post" + n)).ToArray();
        control.birds = names.Select(n => Bird("Bird" + n)).ToArray();
        // The light post is built with Piece, so it gets a "LightPost" material, and only its
        // prefab's transform is kept.
        control.lightPost = Engine.Prefab(Piece("LightPost")).transform;
        control.postHeight = 300;
        control.numOfPosts = 10;
        // Obstacles.Build returns the 19 obstacle prefabs in the order the track files index them.
        control.obstaclesTerrain = Obstacles.Build();
        return control;
    }

    /// <summary>
    /// The bike "Moto" with the parts its scripts find: the frame "TRIAL" with the wheels, the
    /// camera target "Colliders", the centre "COM", and the rider "Rider" whose hips "CADERA" carry
    /// the torso and, five levels under the bike, the head "CABEZA" with PilotHead.
    /// </summary>
    public static GameObject Moto(int pilot, int bike)
    {
        GameObject moto = new GameObject("Moto");
        // The bike root gets layer 11, a 100 mass body and an 80 x 30 x 20 box through Body, since
        // Part is never called on it.
        Body(moto, 100, new Vector3(80, 30, 20));
        Moto2 controls = (Moto2)moto.AddComponent(typeof(Moto2));
        controls.motorTorque = 600;
        controls.brakeTorque = 300;
        controls.leanTorque = 3000;
        GameObject trial = Part("TRIAL", moto, new Vector3(0, 30, 0));
        trial.AddComponent(typeof(BoxCollider));
        // The front wheel hangs under the handlebar: (35, 15) plus (5, -30) puts it at (40, -15)
        // in TRIAL, mirroring the rear wheel at (-40, -15). Both wheel centres therefore sit 15
        // above the bike root, 80 apart.
        GameObject handlebar = Part("Manubrio", trial, new Vector3(35, 15, 0));
        Wheel(Part("FrontWheel", handlebar, new Vector3(5, -30, 0)), typeof(SphereCollider));
        Wheel(Part("RearWheel", trial, new Vector3(-40, -15, 0)), typeof(CapsuleCollider));
        Part("Colliders", moto, new Vector3(0, 30, 0)).AddComponent(typeof(BoxCollider));
        Part("COM", moto, new Vector3(0, 20, 0));

        GameObject rider = Part("Rider", moto, Vector3.zero);
        rider.AddComponent(typeof(RiderAnimControl));
        StyleControlPilot style = (StyleControlPilot)rider.AddComponent(typeof(StyleControlPilot));
        // Names are built per pilot, bike and index, for example pilot 1 on bike 0 with style 2
        // gives "Rider1Bike0Style2".
        style.styles1 = Enumerable.Range(0, 4).Select(i => Mat("Rider" + pilot + "Bike" + bike + "Style" + i)).ToArray();
        style.styles2 = Enumerable.Range(0, 4).Select(i => Mat("Rider" + pilot + "Bike" + bike + "Trim" + i)).ToArray();
        GameObject hips = Part("CADERA", rider, new Vector3(0, 55, 0));
        Body(hips, 10, new Vector3(20, 15, 20));
        GameObject torso = Part("TORSO", hips, new Vector3(5, 20, 0));
        Body(torso, 15, new Vector3(15, 30, 20));
        ((ShoulderControl)torso.AddComponent(typeof(ShoulderControl))).shoulderTorque = 1000;
        GameObject neck = Part("CUELLO", torso, new Vector3(3, 15, 0));
        GameObject head = Part("CABEZA", neck, new Vector3(0, 8, 0));
        head.AddComponent(typeof(Rigidbody));
        ((SphereCollider)head.AddComponent(typeof(SphereCollider))).radius = 8;
        head.AddComponent(typeof(CharacterJoint));
        head.AddComponent(typeof(AudioSource));
        head.AddComponent(typeof(MeshFilter));
        head.AddComponent(typeof(MeshRenderer));
        ((PilotHead)head.AddComponent(typeof(PilotHead))).coughSound = Clip("Cough");
        // This must run after every renderer under Rider exists, head included, because it dresses
        // each of them with the first outfit; a renderer added afterwards would keep no material.
        Obstacles.AddRiderParts(moto);
        return Engine.Prefab(moto);
    }

    /// <summary>
    /// The landscape's component is added by type, so callers must cast what GetComponent returns.
    /// </summary>
    private static GameObject Landscape(GameObject terrains, string name, System.Type type)
    {
        GameObject land = new GameObject(name);
        land.transform.parent = terrains.transform;
        land.AddComponent(type);
        GameObject strip = new GameObject("Collider");
        strip.transform.parent = land.transform;
        ((MeshRenderer)strip.AddComponent(typeof(MeshRenderer))).material = Mat(name + "Track");
        return land;
    }

    // One box per track segment: a unit long on x and 25 tall, so its top lies on the line once
    // lowered by 12.5.
    private static GameObject CubeCollider()
    {
        GameObject cube = new GameObject("CubeCollider");
        // The box is 200 deep on z, while the x length of one unit is stretched per segment.
        cube.transform.localScale = new Vector3(1, 25, 200);
        cube.AddComponent(typeof(BoxCollider));
        cube.AddComponent(typeof(AudioSource));
        ((TerrainSound)cube.AddComponent(typeof(TerrainSound))).terrainSound = Clip("Ground");
        // The sound source and TerrainSound come with every segment copied from this prefab.
        return Engine.Prefab(cube);
    }

    // The goal markers, tagged so a cleared track removes them; the end one finishes the run.
    private static GameObject Goal(string name, bool isEnd)
    {
        GameObject goal = Piece(name);
        goal.tag = "StartEnd";
        // Only the end goal gets a sound source and the EndSensor with its clip.
        if (isEnd)
        {
            goal.AddComponent(typeof(AudioSource));
            ((EndSensor)goal.AddComponent(typeof(EndSensor))).endSound = Clip("End");
        }
        return Engine.Prefab(goal);
    }

    // The flock member: the root is moved and tagged, the child flies it, flaps and calls.
    private static GameObject Bird(string name)
    {
        GameObject bird = new GameObject(name);
        bird.tag = "Bird";
        // Body goes through Part, so it lands on layer 11 while the root keeps the default layer.
        GameObject body = Part("Body", bird, Vector3.zero);
        body.AddComponent(typeof(Animation));
        body.AddComponent(typeof(AudioSource));
        BirdControl control = (BirdControl)body.AddComponent(typeof(BirdControl));
        control.linearSpeed = 60;
        control.angleSpeed = 20;
        return Engine.Prefab(bird);
    }

    /// <summary>
    /// Pieces are not prefabbed here, so the scene placeholders stay live objects while Goal and
    /// the light post prefab theirs.
    /// </summary>
    private static GameObject Piece(string name)
    {
        GameObject piece = new GameObject(name);
        piece.AddComponent(typeof(MeshFilter));
        ((MeshRenderer)piece.AddComponent(typeof(MeshRenderer))).material = Mat(name);
        return piece;
    }

    private static GameObject Part(string name, GameObject parent, Vector3 localPosition)
    {
        GameObject part = new GameObject(name);
        // Every helper-built part of a bike shares layer 11.
        part.layer = 11;
        part.transform.parent = parent.transform;
        part.transform.localPosition = localPosition;
        return part;
    }

    private static void Body(GameObject go, float mass, Vector3 size)
    {
        // Setting the layer here covers objects such as the bike root that never pass through
        // Part.
        go.layer = 11;
        ((Rigidbody)go.AddComponent(typeof(Rigidbody))).mass = mass;
        ((BoxCollider)go.AddComponent(typeof(BoxCollider))).size = size;
        go.AddComponent(typeof(MeshFilter));
        go.AddComponent(typeof(MeshRenderer));
    }

    // The front wheel has a sphere collider and the rear one a capsule, as SpikesControl expects:
    // a radius a little over its popped 0.8 and 0.82, scaled up to 15.
    private static void Wheel(GameObject wheel, System.Type colliderType)
    {
        wheel.transform.localScale = new Vector3(18, 18, 18);
        ((Rigidbody)wheel.AddComponent(typeof(Rigidbody))).mass = 10;
        Component collider = wheel.AddComponent(colliderType);
        // 15f / 18 is a float division, about 0.833, which scaling by 18 turns into a radius of
        // 15. Integer 15 / 18 would give 0.
        if (collider is SphereCollider sphere) sphere.radius = 15f / 18;
        else ((CapsuleCollider)collider).radius = 15f / 18;
        wheel.AddComponent(typeof(MeshFilter));
        wheel.AddComponent(typeof(MeshRenderer));
    }

    private static Material Mat(string name)
    {
        // Each call makes a new material, so two calls with the same name never share one.
        return new Material { name = name, mainTexture = SceneList.Blank(name, 64, 64) };
    }

    private static AudioClip Clip(string name)
    {
        // Only a name is set, so the clip carries no sound data.
        return new AudioClip { name = name };
    }
}
