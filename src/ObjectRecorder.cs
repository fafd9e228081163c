/*
 * Caches the object's rigidbody and transform on start, and stores whether the scene loaded at
 * that moment is named "Game".
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectRecorder : MonoBehaviour
{
    public bool detachFromParent;
    public bool canRespawn;
    private Rigidbody myRigidbody;
    private bool isInGame;
    private Transform myTransform;

    public virtual void Start()
    {
        myRigidbody = this.rigidbody;
        myTransform = this.transform;
        // The scene name is compared by exact string equality.
        isInGame = Application.loadedLevelName.Equals("Game");
    }

    public virtual void Main()
    {
    }
}
