/*
 * Detects when the object named Moto(Clone) comes within 20 units of this sensor along x, or
 * passes it, in the Game scene. It then sets the shared GUISettingss.isEndReached flag and plays
 * the end clip. The local isEnded latch stops it from firing again, and that latch is cleared when
 * the shared flag goes false, so the sensor can fire on a later run.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public  class EndSensor : MonoBehaviour
{
    public  AudioClip endSound;
    private bool isEnded;
    private Transform myTransform;
    private GameObject moto;
    private bool isInGame;
    private AudioSource myAudio;

    public  virtual void Start()
    {
        myTransform = transform;
        myAudio = (audio);
        isInGame = Application.loadedLevelName.Equals("Game");
    }

    public  virtual void Update()
    {
        if (!GUISettingss.isCameraReady || GUISettingss.isPilotCrashed || !isInGame)
        {
            return;
        }
        if (!GUISettingss.isEndReached && isEnded && GUISettingss.isCameraReady)
        {
            isEnded = false;
        }
        if (moto == null)
        {
            moto = GameObject.Find("Moto(Clone)");
        }
        // The test means moto.x minus sensor.x is above -20: with the sensor at 100 and the bike
        // at 85 the gap is -15, so it fires.
        if (!isEnded && !(moto.transform.position.x - myTransform.position.x <= -20) && isInGame)
        {
            StartCoroutine(EndTrack());
        }
    }

    public  virtual IEnumerator EndTrack()
    {
        GUISettingss.isEndReached = true;
        isEnded = true;
        myAudio.PlayOneShot(endSound, GUISettingss.volumeFX);
        yield return new WaitForSeconds(1);
    }
}
