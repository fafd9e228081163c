/*
 * Punctures the bike's wheels when they enter this trigger. Each wheel pops at most once, tracked
 * by static flags on Moto2. A pop shrinks the wheel's collider radius, plays the pop sound and
 * raises the wheel's angular drag.
 */
using UnityEngine;

[System.Serializable]
public  class SpikesControl : MonoBehaviour
{
    public  AudioClip popSound;
    private AudioSource myAudio;
    private bool isInGame;
    private RecordedAnimatedObject soundRec;

    public  virtual void Start()
    {
        myAudio = (audio);
        isInGame = Application.loadedLevelName.Equals("Game");
    }

    public  virtual void  OnTriggerEnter(Collider other)
    {
        if (!GUISettingss.isPilotCrashed && ((other.gameObject)).name.Contains("Wheel"))
        {
            // The front wheel needs both Wheel and Front in its name, is cast to SphereCollider
            // and gets angular drag 500.
            if (!GUISettingss.isPilotCrashed && !Moto2.frontPopped && ((other.gameObject)).name.Contains("Front"))
            {
                Moto2.frontPopped = true;
                (((other as SphereCollider))).radius = 0.8f;
                myAudio.PlayOneShot(popSound, GUISettingss.volumeFX);
                other.rigidbody.angularDrag = 500;
            }
            // The rear wheel is cast to CapsuleCollider and gets the smaller angular drag of 10.
            if (!GUISettingss.isPilotCrashed && !Moto2.rearPopped && ((other.gameObject)).name.Contains("Rear"))
            {
                Moto2.rearPopped = true;
                (((other as CapsuleCollider))).radius = 0.82f;
                myAudio.PlayOneShot(popSound, GUISettingss.volumeFX);
                other.rigidbody.angularDrag = 10;
            }
        }
    }
}
