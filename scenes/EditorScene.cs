using UnityEngine;

/// <summary>The track editor: tracing a track's line.</summary>
public static class EditorScene
{
    public static void Build()
    {
        SceneList.MainCamera(new Vector3(0, 0, -10));
        SceneList.AddNavigation(new GameObject("Navigation"));
    }
}
