using UnityEngine;

/// <summary>The intro: the licence check, the saved settings and the copy of the bundled tracks.</summary>
public static class SplashScene
{
    public static void Build()
    {
        SceneList.MainCamera(new Vector3(0, 0, -10));
        GameObject intro = new GameObject("Intro");
        PlayIntroSound sound = (PlayIntroSound)intro.AddComponent(typeof(PlayIntroSound));
        sound.CustomText = new GUIStyle();
        sound.MyLogoHD = SceneList.Blank("LogoHD", 512, 256);
        sound.googleLVL = true;
        sound.lite = false;
        intro.AddComponent(typeof(LicenseCheck));
        Splash splash = (Splash)intro.AddComponent(typeof(Splash));
        splash.tracks = SceneList.BundledTracks();
        // The music lives across scene loads.
        GameObject music = new GameObject("Music");
        music.AddComponent(typeof(AudioSource));
        music.AddComponent(typeof(MobileSoundController));
    }
}
