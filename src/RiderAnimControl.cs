using System;
using UnityEngine;

/// <summary>
/// Sits on the bike's "Rider". Explosions, gas and head hits mark it crashed through isCrashed; the next
/// Update turns that into the pilot crash, which starts LevelControl's timed restart.
/// </summary>
[Serializable]
public class RiderAnimControl : MonoBehaviour
{
    public bool isCrashed;
    // The crash is reported once per rider; a restart brings a new bike with a new rider, so the
    // next run can crash again.
    private bool isReported;

    public virtual void Update()
    {
        if (isCrashed && !isReported)
        {
            isReported = true;
            GUISettingss.isPilotCrashed = true;
        }
    }

    public virtual void Main()
    {
    }
}
