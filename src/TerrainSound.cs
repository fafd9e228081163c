/*
 * Plays terrainSound through this object's AudioSource at GUISettingss.volumeFX with pitch
 * randomized between 0.7 and 0.85 whenever a colliding object's name contains Wheel.
 */
using System;
using UnityEngine;

[Serializable]
public class TerrainSound : MonoBehaviour
{
    public AudioClip terrainSound;
    public virtual void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.name.IndexOf("Wheel") != -1)
        {
            audio.pitch = UnityEngine.Random.Range(0.7f, 0.85f);
            audio.PlayOneShot(terrainSound, GUISettingss.volumeFX);
        }
    }
    public virtual void Main()
    {
    }
}
