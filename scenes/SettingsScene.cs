/*
 * Builds the menu scene in code: a camera, a "Settings" object whose GUISettingss gets a fresh
 * empty skin for each role and blank textures for its images and rating stars, the shared
 * navigation bar, and an ad board run by AdLoader.
 */
using UnityEngine;

/// <summary>The menu: rider, bike, track and option choices, and the navigation bar.</summary>
public static class SettingsScene
{
    public static void Build()
    {
        // With its default rotation the camera looks along +z, so it faces the origin from ten
        // units back.
        SceneList.MainCamera(new Vector3(0, 0, -10));
        GameObject menu = new GameObject("Settings");
        GUISettingss gui = (GUISettingss)menu.AddComponent(typeof(GUISettingss));
        gui.skintop = SceneList.Skin("top");
        gui.skinmiddle = SceneList.Skin("middle");
        gui.skinbottom = SceneList.Skin("bottom");
        gui.skinrest = SceneList.Skin("rest");
        gui.skinleft = SceneList.Skin("left");
        gui.skincenter = SceneList.Skin("center");
        gui.skinright = SceneList.Skin("right");
        gui.skinImage = SceneList.Skin("image");
        gui.skinArrowLeft = SceneList.Skin("arrowLeft");
        gui.skinArrowRight = SceneList.Skin("arrowRight");
        gui.emptySkin = SceneList.Skin("empty");
        // 200 by 150 is the size of a track preview image.
        gui.noImage = SceneList.Blank("NoImage", 200, 150);
        gui.loadingImage = SceneList.Blank("Loading", 200, 150);
        // The check mark placeholder is a white square, so a completed track's preview differs.
        gui.checkedImage = SceneList.Blank("Checked", 20, 20);
        for (int x = 0; x < 20; x++)
            for (int y = 0; y < 20; y++)
                gui.checkedImage.SetPixel(x, y, Color.white);
        gui.emptystar = SceneList.Blank("EmptyStar", 16, 16);
        gui.halfstar = SceneList.Blank("HalfStar", 16, 16);
        gui.fullstar = SceneList.Blank("FullStar", 16, 16);
        // Five rating slots, all starting on the same empty-star texture.
        gui.stars = new[] { gui.emptystar, gui.emptystar, gui.emptystar, gui.emptystar, gui.emptystar };
        SceneList.AddNavigation(menu);
        // The ad board: its second material shows the ad.
        GameObject board = new GameObject("AdBoard");
        // The filter is given no mesh here.
        board.AddComponent(typeof(MeshFilter));
        ((MeshRenderer)board.AddComponent(typeof(MeshRenderer))).materials = new[] { new Material { name = "Board" }, new Material { name = "Ad" } };
        board.AddComponent(typeof(AdLoader));
    }
}
