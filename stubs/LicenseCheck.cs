using UnityEngine;

/// <summary>
/// Stand-in for the licence-check plug-in (the store's licence service on Android). It answers
/// PlayIntroSound.ChangeResult on its object, and always with "1": not licensed. Nothing passes it.
/// </summary>
public class LicenseCheck : MonoBehaviour
{
    public void Start()
    {
        Engine.Send(gameObject, "ChangeResult", "1");
    }
}
