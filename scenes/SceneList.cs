/*
 * Maps each scene name to the method that builds that scene in code, and gives those builders
 * shared helpers: a camera, blank textures, empty named skins, the navigation bar and the bundled
 * track files. Every helper makes new objects on each call, so no two scenes or fields share a
 * skin or texture instance.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's scenes by name, each built in code with the objects its scripts look up. Art is a
/// blank placeholder.
/// </summary>
public static class SceneList
{
    public static void Register()
    {
        Engine.Scenes["Splash"] = SplashScene.Build;
        Engine.Scenes["Settings"] = SettingsScene.Build;
        Engine.Scenes["About"] = AboutScene.Build;
        Engine.Scenes["Game"] = GameScene.Build;
        Engine.Scenes["Editor"] = EditorScene.Build;
    }

    /// <summary>The bundled tracks (data/tracks/*.trk beside the program), sorted by name.</summary>
    public static TextAsset[] BundledTracks()
    {
        // Ordinal ordering keeps the track order the same on every machine, whatever its culture;
        // a missing data/tracks folder makes Directory.GetFiles throw.
        return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data", "tracks"), "*.trk")
            .OrderBy(f => f, StringComparer.Ordinal)
            .Select(f => new TextAsset(Path.GetFileNameWithoutExtension(f), File.ReadAllBytes(f)))
            .ToArray();
    }

    public static Texture2D Blank(string name, int width, int height)
    {
        return new Texture2D(width, height) { name = name };
    }

    public static GUISkin Skin(string name)
    {
        return new GUISkin { name = name };
    }

    public static Camera MainCamera(Vector3 position)
    {
        // The MainCamera tag lets Camera.main find this camera, and the AudioListener lets the
        // scene's sounds be heard.
        GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = position;
        cam.AddComponent(typeof(AudioListener));
        return (Camera)cam.AddComponent(typeof(Camera));
    }

    public static void AddNavigation(GameObject go)
    {
        GUINavegation nav = (GUINavegation)go.AddComponent(typeof(GUINavegation));
        nav.skinleft = Skin("left");
        nav.skincenter = Skin("center");
        nav.skinright = Skin("right");
        nav.skinalone = Skin("alone");
        nav.skinquit = Skin("quit");
    }
}
