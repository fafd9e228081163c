/*
 * Drives a treadmill part in two modes. With no rigidbody it is a visual part that rotates at
 * rotSpeed degrees per second once play starts. With a rigidbody it is a hinged roller held at its
 * start pose before play and spun by torque afterwards. Impacts play on the grandparent's
 * AudioSource; in the Game scene they are also logged with time, pitch and volume, so replay can
 * play them back at the same times.
 */
using UnityEngine;

[System.Serializable]
public  class ThreadmillControl : MonoBehaviour
{
    public  Vector3 axisVect;
    public  AudioClip mySound;
    /// <summary>
    /// Array copy of the log, built on the first replay frame and set back to null when a restart
    /// clears the log.
    /// </summary>
    private QuickSoundData[] timesSounded;
    /// <summary>
    /// Impact log in recording order; slot 0 is a placeholder at time 0 so that PlayFrameData can
    /// always look one entry ahead of latestFrame.
    /// </summary>
    private UnityScript.Lang.Array timesSoundedArray;
    private QuickSoundData tempSoundData;
    /// <summary>
    /// Index of the last log entry played during replay.
    /// </summary>
    private int latestFrame;
    private bool isInGame;
    private float tempPitch;
    private Rigidbody myRigidbody;
    private Transform myTransform;
    private Transform bigParent;
    private Vector3 myAnchor;
    private Vector3 myPos;
    private HingeJoint myJoint;
    private float torqueForce;
    private float rotSpeed;
    private bool isBig;
    private AudioSource myAudio;
    private float theVolume;

    /// <summary>
    /// Defaults are spin about local z, a torque of 90000 and a visual spin of 350 degrees per
    /// second.
    /// </summary>
    public  ThreadmillControl()
    {
        axisVect = new Vector3(0, 0, 1);
        torqueForce = 90000f;
        rotSpeed = 350f;
    }

    public  virtual void Start()
    {
        myRigidbody = (rigidbody);
        myTransform = transform;
        isInGame = Application.loadedLevelName.Equals("Game");
        // The AudioSource is taken from the grandparent, not from this object.
        myAudio = ((((myTransform.parent.parent).gameObject).GetComponent(typeof(AudioSource))) as AudioSource);
        myAnchor = Vector3.zero;
        timesSoundedArray = new UnityScript.Lang.Array();
        timesSoundedArray.Add(new QuickSoundData(0, 0, 0));
        if (myRigidbody)
        {
            myJoint = ((((this).gameObject).GetComponent(typeof(HingeJoint))) as HingeJoint);
            timesSounded = null;
            myPos = myTransform.localPosition;
            // Caps the spin at 6.1 rad/s, which is what limits the torque applied in FixedUpdate.
            myRigidbody.maxAngularVelocity = 6.1f;
        }
        else
            GetComponent<Renderer>().material = (GameObject.Find("Terrains").GetComponent(typeof(TerrainControl)) as TerrainControl).GetMaterial();
        bigParent = (((myTransform.parent.parent).parent));
    }

    public  virtual void Update()
    {
        // Without a rigidbody the part only rotates on screen; with one, Update handles the
        // pre-play reset and replay sounds.
        if (!myRigidbody && GUISettingss.isPlayStarted)
            myTransform.Rotate(axisVect * Time.deltaTime * rotSpeed);
        else if (myRigidbody)
            if (!GUISettingss.isPlayStarted)
            {
                // Before play the body is kinematic, its anchor is set to zero and its local
                // position is restored every frame; isBig tracks the scale of bigParent crossing
                // 90.
                myRigidbody.isKinematic = true;
                if (isInGame)
                    myJoint.anchor = myAnchor;
                if (bigParent.localScale.x < 90 && isBig)
                {
                    myJoint.anchor = myAnchor;
                    isBig = false;
                }
                else
                {
                    if (bigParent.localScale.x > 90 && !isBig)
                    {
                        myJoint.anchor = myAnchor;
                        isBig = true;
                    }
                }
                myTransform.localPosition = myPos;
            }
            else
            {
                if (myRigidbody.isKinematic)
                    myRigidbody.isKinematic = false;
                // A recorder restart empties the log back to the placeholder, drops the array copy
                // and rewinds playback.
                if (isInGame && Recorder.Instance.IsRestart)
                {
                    timesSoundedArray.Clear();
                    timesSoundedArray.Add(new QuickSoundData(0, 0, 0));
                    timesSounded = null;
                    latestFrame = 0;
                }
                if (GUISettingss.isOnReplay)
                {
                    if (timesSounded == null)
                    {
                        timesSounded = ((QuickSoundData[])(timesSoundedArray.ToBuiltin(typeof(QuickSoundData))));
                    }
                    if (Recorder.Instance.IsPause)
                        return;
                    // Stopping rewinds to the placeholder, so the next playback starts from the
                    // first logged impact.
                    if (Recorder.Instance.IsStopping)
                    {
                        latestFrame = 0;
                    }
                    else
                    {
                        if (Recorder.Instance.IsPlayback)
                        {
                            // Replay time is measured from the recorder's StartTime, the same base
                            // used when impacts were logged.
                            PlayFrameData(Time.time - Recorder.Instance.StartTime);
                        }
                    }
                }
            }
    }

    public  virtual void FixedUpdate()
    {
        // VelocityChange ignores mass, so a torque of 90000 drives the spin to the 6.1 rad/s cap
        // almost at once.
        if (myRigidbody && !myRigidbody.isKinematic && GUISettingss.isPlayStarted)
            myRigidbody.AddTorque(axisVect * torqueForce, ForceMode.VelocityChange);
    }

    public  virtual void  OnCollisionEnter(Collision other)
    {
        // A body named Rear touching the belt gets angular drag 0 if the treadmill is big and 1
        // otherwise; OnCollisionExit sets it back to 0.
        if (!GUISettingss.isPilotCrashed && ((other.gameObject)).name.Contains("Rear"))
        {
            int aDrag;
            if (isBig)
                aDrag = 0;
            else
                aDrag = 1;
            other.rigidbody.angularDrag = aDrag;
        }
        // During replay, impacts are neither played live nor logged; PlayFrameData plays them
        // instead.
        if (GUISettingss.isOnReplay)
            return;
        if (other.contacts.Length > 0)
        {
            ContactPoint contact = other.contacts[0];
            float impactVel = Vector3.Dot(other.relativeVelocity, contact.normal.normalized);
            if (impactVel > 10)
            {
                myAudio.pitch = UnityEngine.Random.Range(0.7f, 1.4f);
                // Volume rises by 0.02 per unit above 10, so a closing speed of 60 gives the full
                // effects volume.
                theVolume = GUISettingss.volumeFX * ((impactVel - 10) * 0.02f);
                myAudio.PlayOneShot(mySound, theVolume);
                if (isInGame)
                {
                    // Pitch and volume are saved as bytes of hundredths, capped at 2.55, the most
                    // a byte holds.
                    tempSoundData = new QuickSoundData(Time.time - Recorder.Instance.StartTime, FloatToByte(myAudio.pitch), FloatToByte(theVolume));
                    timesSoundedArray.Add(tempSoundData);
                }
            }
        }
    }

    public  virtual void  OnCollisionStay(Collision other)
    {
        if (!GUISettingss.isPilotCrashed && ((other.gameObject)).name.Contains("Rear"))
        {
            int aDrag;
            if (isBig)
                aDrag = 0;
            else
                aDrag = 1;
            other.rigidbody.angularDrag = aDrag;
        }
    }

    public  virtual void  OnCollisionExit(Collision other)
    {
        if (!GUISettingss.isPilotCrashed && ((other.gameObject)).name.Contains("Rear"))
            other.rigidbody.angularDrag = 0;
    }

    public  virtual void PlayFrameData(float timefr)
    {
        if (!Recorder.Instance.WillPlaySound)
            return;
        // Plays at most one logged impact per frame, taking the next entry once replay time
        // reaches it; entries that fall in the same frame play on the frames after.
        if (timesSounded.Length > (latestFrame + 1) && !(timefr < timesSounded[(latestFrame + 1)].timefr))
        {
            latestFrame++;
            myAudio.pitch = ByteToFloat(timesSounded[latestFrame].sPitch);
            myAudio.PlayOneShot(mySound, ByteToFloat(timesSounded[latestFrame].sVolume));
        }
    }

    /// <summary>
    /// Both pitch and volume pass through here; a pitch range of 0.7 to 1.4 is stored as 70 to 140.
    /// </summary>
    public  virtual byte FloatToByte(float thePitch)
    {
        tempPitch = ((System.Math.Min(thePitch, 2.55f)));
        // Values lose anything past hundredths; 0.456 becomes 45, which is read back as 0.45.
        return ((byte)((tempPitch * 100)));
    }

    /// <summary>
    /// Reverses FloatToByte in hundredths, so 140 reads back as 1.4.
    /// </summary>
    public  virtual float ByteToFloat(byte thePitch)
    {
        tempPitch = thePitch;
        return ((tempPitch * 0.01f));
    }
}
