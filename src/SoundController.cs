/*
 * Plays impact sounds for an obstacle, with volume scaled by closing speed. For tire objects
 * spinning fast against layers 11 or 13, it also pushes the bodies apart at timed intervals. The
 * clip comes from the terrain unless the parent's name marks the object as a tire, rock, car, bus,
 * checkpoint, StartGoal or EndGoal; in those cases the inspector clip is kept.
 */
using UnityEngine;

[System.Serializable]
public  class SoundController : MonoBehaviour
{
    public  AudioClip obstacleSound;
    private float theVolume;
    private int latestFrame;
    private bool isIngame;
    private float tempPitch;
    private AudioSource myAudio;
    private bool imTire;
    private float timer;
    private float offsetTime;
    private int state;
    private Rigidbody myRigidbody;

    public  virtual void Start()
    {
        myRigidbody = (rigidbody);
        if (!((transform.parent.gameObject)).name.Contains("Tire") && !((transform.parent.gameObject)).name.Contains("Rock") && !((transform.parent.gameObject)).name.Contains("Car") && !((transform.parent.gameObject)).name.Contains("Bus") && !((transform.parent.gameObject)).name.Contains("Checkpoint") && ((transform.parent.gameObject)).name != "StartGoal" && ((transform.parent.gameObject)).name != "EndGoal")
            obstacleSound = (GameObject.Find("Terrains").GetComponent(typeof(TerrainControl)) as TerrainControl).GetObstacleSound();
        // imTire is set from the parent name and gates OnCollisionStay.
        imTire = ((transform.parent.gameObject)).name.Contains("Tire");
        isIngame = Application.loadedLevelName.Equals("Game");
        myAudio = (audio);
    }

    public  virtual void  OnCollisionEnter(Collision collision)
    {
        // No impact sounds are made during replay.
        if (GUISettingss.isOnReplay)
            return;
        if (collision.contacts.Length > 0)
        {
            ContactPoint contact = collision.contacts[0];
            // Only the first contact's normal is used; closing speed is the relative velocity
            // projected onto it.
            float closingSpeed = Vector3.Dot(collision.relativeVelocity, contact.normal.normalized);
            if (closingSpeed > 10)
            {
                myAudio.pitch = UnityEngine.Random.Range(0.7f, 1.4f);
                // Volume grows by 0.02 per unit above 10: a closing speed of 35 gives half the
                // effects volume, and above 60 the factor passes 1.
                theVolume = GUISettingss.volumeFX * ((closingSpeed - 10) * 0.02f);
                myAudio.PlayOneShot(obstacleSound, theVolume);
            }
        }
    }

    public  virtual void  OnCollisionStay(Collision collision)
    {
        if (!imTire)
            return;
        if (collision.gameObject.layer == 11 || collision.gameObject.layer == 13)
        {
            // Acts only while the tire spins above half its maximum angular velocity.
            if (myRigidbody.angularVelocity.magnitude > myRigidbody.maxAngularVelocity * 0.5f)
            {
                // State 0 means no timing is running, so the first qualifying frame records the
                // start time.
                if (state == 0)
                {
                    state = 1;
                    offsetTime = Time.time;
                }
                timer = Time.time - offsetTime;
                // With state reset after each push, this fires once more than 24 s have passed
                // since offsetTime; at a timer of 30 it pushes and the next qualifying frame
                // starts a new count.
                if (timer % 60 > 24)
                {
                    Vector3 dir = collision.transform.position - transform.position;
                    // A collider with a rigidbody is pushed away from this tire; otherwise the
                    // tire itself is pushed away from it.
                    if (collision.rigidbody)
                        collision.rigidbody.AddForce(dir.normalized * 5000000, ForceMode.Impulse);
                    else
                        myRigidbody.AddForce(-dir.normalized * 5000000, ForceMode.Impulse);
                    state = 0;
                }
            }
        }
    }
}
