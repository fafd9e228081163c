using UnityEngine;

/// <summary>
/// The track editor: the line traced from the start pin to the end pin, the pencil that follows
/// the pointer, the landscapes the line is built into, the camera that pans and zooms over it, the
/// box that carries a multiple selection, and the navigation bar.
/// </summary>
public static class EditorScene
{
    public static void Build()
    {
        // Editing from the start, whatever a game or a finished line left in the shared flags.
        GUISettingss.isLineEdit = true;
        GUISettingss.lineEnded = GUISettingss.retrace = false;
        GUISettingss.isPlayStarted = GUISettingss.isCameraReady = GUISettingss.isTerrainLoaded = false;

        // Fully zoomed out, the whole line (x -2000 to 2000) in view; CameraControl keeps it there.
        Camera camera = SceneList.MainCamera(new Vector3(0, 0, GUISettingss.maxCamPosZ));
        camera.gameObject.AddComponent(typeof(CameraControl));

        TerrainControl terrains = GameScene.BuildTerrains();
        // The scene's sky: CameraControl moves the camera only while a skybox is set.
        RenderSettings.skybox = terrains.skyboxes[0];

        // The pins, 4000 apart as the bundled tracks' lines; only their heights change.
        GameObject startPoint = Pin("StartPoint", -2000);
        GameObject endPoint = Pin("EndPoint", 2000);

        GameObject line = new GameObject("LineTracer");
        line.AddComponent(typeof(MeshFilter));
        ((MeshRenderer)line.AddComponent(typeof(MeshRenderer))).material = Mat("Line");
        LineTracer tracer = (LineTracer)line.AddComponent(typeof(LineTracer));
        tracer.startingPoint = startPoint;
        tracer.endPoint = endPoint;
        tracer.minDistance = 10;
        // One point every 40 units, as the bundled tracks; a block is four of them (160).
        tracer.minSmoothDistance = 40;
        tracer.height = 20;
        tracer.lineColor = new Color(1, 0.92f, 0.016f, 1);
        tracer.minAngle = 20;
        tracer.movAvgLength = 2;

        // The grid behind the line, pinned in place while tracing.
        GameObject blueprint = new GameObject("Blueprint");
        blueprint.transform.position = new Vector3(0, 0, 50);
        blueprint.transform.localScale = new Vector3(4800, 2600, 1);
        blueprint.AddComponent(typeof(MeshFilter));
        ((MeshRenderer)blueprint.AddComponent(typeof(MeshRenderer))).material = Mat("Blueprint");

        // The cursor on the line's plane, 100 units a unit: the glove goes 0.67 (67 units) beside it.
        GameObject cursor = new GameObject("Cursor");
        Part("Pencil", cursor, true);
        Part("Glove_Open", cursor, false);
        cursor.transform.localScale = new Vector3(100, 100, 100);
        PencilControl pencil = (PencilControl)cursor.AddComponent(typeof(PencilControl));
        pencil.lerpFactor = 10;
        pencil.blueprint = blueprint;

        new GameObject("MultipleSelector").AddComponent(typeof(MultipleSelectorControl));

        SceneList.AddNavigation(new GameObject("Navigation"));
    }

    // A yellow cube grabbed through its unit box collider, with the closed glove shown while held.
    private static GameObject Pin(string name, float x)
    {
        GameObject pin = new GameObject(name);
        pin.transform.position = new Vector3(x, 0, 0);
        pin.AddComponent(typeof(MeshFilter));
        ((MeshRenderer)pin.AddComponent(typeof(MeshRenderer))).material = Mat("Pin");
        pin.AddComponent(typeof(BoxCollider));
        Part("Glove_Closed", pin, false);
        pin.transform.localScale = new Vector3(100, 100, 100);
        pin.AddComponent(typeof(PointControl));
        return pin;
    }

    private static void Part(string name, GameObject parent, bool shown)
    {
        GameObject part = new GameObject(name);
        part.transform.parent = parent.transform;
        part.transform.localPosition = Vector3.zero;
        part.AddComponent(typeof(MeshFilter));
        ((MeshRenderer)part.AddComponent(typeof(MeshRenderer))).enabled = shown;
    }

    private static Material Mat(string name)
    {
        return new Material { name = name, mainTexture = SceneList.Blank(name, 64, 64) };
    }
}
