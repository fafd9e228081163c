/*
 * Loops this object's audio while the parent's rigidbody spins at 0.5 rad/s or more, and stops it
 * below that. In the Game scene it also adds a RecorderRollerSound component and initializes it
 * with the effects volume.
 */
using UnityEngine;

[System.Serializable]
public  class HingeSound : MonoBehaviour
{
    private Rigidbody myRigidbody;
    private bool isInGame;
    private RecorderRollerSound soundRecorder;
    private AudioSource myAudio;

    public  virtual void Start()
    {
        myAudio = (audio);
        myRigidbody = transform.parent.rigidbody;
        audio.volume = GUISettingss.volumeFX;
        isInGame = Application.loadedLevelName.Equals("Game");
        if (isInGame)
        {
            soundRecorder = (RecorderRollerSound)(gameObject.AddComponent(typeof(RecorderRollerSound)));
            soundRecorder.InitScript(GUISettingss.volumeFX);
        }
    }

    public  virtual void Update()
    {
        if (myRigidbody.angularVelocity.magnitude >= 0.5f)
        {
            if (!audio.isPlaying)
            {
                audio.volume = GUISettingss.volumeFX;
                audio.Play();
            }
            // Pitch equals the angular speed, so 1.2 rad/s plays at pitch 1.2.
            audio.pitch = myRigidbody.angularVelocity.magnitude;
        }
        else
        {
            audio.Stop();
        }
    }
}
