/*
 * Runs a one-time access test on the first Update after some other code sets the static check
 * flag. Unless an original-type track with index below 10 is selected, a locked game sends the
 * player to the "About" scene.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class LockControl : MonoBehaviour
{
    [NonSerialized()]
    public static bool check;
    [NonSerialized()]
    public static bool checkflag;

    public virtual void Start()
    {
        check = false;
        checkflag = false;
    }

    public virtual void Update()
    {
        if (!(!check) && !checkflag)
        {
            // This is set before the early return, so the test runs only once per check even when
            // access is allowed.
            checkflag = true;
            if (GUISettingss.trackType == Track.ORIGINAL_TYPE && GUISettingss.listIndex < 10)
            {
                return;
            }
            if (!RuntimeServices.ToBool(GUIAbout.unlocked))
            {
                Application.LoadLevel("About");
            }
        }
    }

    public virtual void Main()
    {
    }
}
