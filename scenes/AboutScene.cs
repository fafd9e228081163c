/*
 * Builds the About screen: a main camera ten units back, one object carrying GUIAbout with new
 * styles, blank logo textures and the "rest" skin, and the shared navigation bar.
 */
using UnityEngine;

/// <summary>The About screen: logos, credits and the store and e-mail buttons.</summary>
public static class AboutScene
{
    public static void Build()
    {
        SceneList.MainCamera(new Vector3(0, 0, -10));
        GameObject about = new GameObject("About");
        GUIAbout gui = (GUIAbout)about.AddComponent(typeof(GUIAbout));
        gui.CustomText = new GUIStyle();
        gui.TitleText = new GUIStyle();
        gui.quabeTixLogo = SceneList.Blank("StudioLogo", 256, 256);
        gui.GameLogo = SceneList.Blank("GameLogo", 256, 256);
        gui.skinrest = SceneList.Skin("rest");
        SceneList.AddNavigation(about);
    }
}
