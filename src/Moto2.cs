using System;
using UnityEngine;

/// <summary>
/// The bike's shared state, read and written by the obstacles and the camera. It sits on the bike
/// prefab "Moto", so each new bike starts with whole tyres, the engine on and no input.
/// </summary>
[Serializable]
public class Moto2 : MonoBehaviour
{
    // Rigidbodies of the falling obstacles, handed over by LevelControl once a track is loaded;
    // they are kept across restarts, as the track is not reloaded then.
    [NonSerialized] public static Rigidbody[] dinamicObjs;
    // Lean input, -1 back to 1 forward.
    [NonSerialized] public static float balance;
    [NonSerialized] public static bool zoom;
    [NonSerialized] public static bool frontPopped;
    [NonSerialized] public static bool rearPopped;
    [NonSerialized] public static bool engineOn = true;

    public virtual void Awake()
    {
        balance = 0;
        zoom = false;
        frontPopped = false;
        rearPopped = false;
        engineOn = true;
    }

    public virtual void Main()
    {
    }
}
