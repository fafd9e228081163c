using UnityEngine;

/// <summary>The Game scene (placeholder until the scene is built).</summary>
public static class GameScene
{
    public static void Build()
    {
        SceneList.MainCamera(new Vector3(0, 0, -10));
    }
}
