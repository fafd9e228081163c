/*
 * Waits one frame after this scene starts, then loads the "Game" scene from a coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Loading : MonoBehaviour
{
    public Loading()
    {
    }

    public virtual void Start()
    {
        StartCoroutine_Auto(LoadGame());
    }

    public virtual IEnumerator LoadGame()
    {
        yield return null;
        Application.LoadLevel("Game");
    }

    public virtual void Main()
    {
    }
}
