/*
 * Drives a hinged roller that stays kinematic before play and is released 0.25 s after play
 * starts. While it spins at 1 rad/s or more, its looping audio plays with a pitch that rises with
 * spin. It also reapplies the saved hinge anchor whenever the grandparent's x scale crosses 90.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public  class RollerSound : MonoBehaviour
{
    private Rigidbody myRigidbody;
    private bool isBig;
    private HingeJoint myJoint;
    private Vector3 myAnchor;
    private Vector3 lPos;
    private Transform myTransform;
    private bool isInGame;
    private AudioSource myAudio;
    private bool isFixed;

    public  virtual void Start()
    {
        myAudio = (audio);
        myTransform = transform;
        lPos = Vector3.up * 0.6f;
        myRigidbody = (rigidbody);
        myJoint = (HingeJoint)(GetComponent(typeof(HingeJoint)));
        myAnchor = myJoint.anchor;
        audio.volume = GUISettingss.volumeFX;
        isInGame = Application.loadedLevelName.Equals("Game");
    }

    public  virtual void Update()
    {
        // isBig records which side of 90 the scale was on, so the anchor is reassigned only when
        // the scale crosses that value, not on every frame.
        if (myTransform.parent.parent.localScale.x < 90 && isBig)
        {
            myJoint.anchor = myAnchor;
            isBig = false;
        }
        else
        {
            if (myTransform.parent.parent.localScale.x > 90 && !isBig)
            {
                myJoint.anchor = myAnchor;
                isBig = true;
            }
        }
        if (!GUISettingss.isPlayStarted)
        {
            if (!myRigidbody.isKinematic)
            {
                myRigidbody.isKinematic = true;
            }
            isFixed = false;
        }
        else
        {
            // isFixed allows one FixJoint per play start; it is cleared on every frame before
            // play.
            if (!isFixed)
            {
                isFixed = true;
                StartCoroutine(FixJoint());
            }
            if (myRigidbody.angularVelocity.magnitude >= 1)
            {
                if (!audio.isPlaying)
                {
                    audio.volume = GUISettingss.volumeFX;
                    audio.Play();
                }
                // Pitch is 0.5 plus a tenth of the angular speed: 5 rad/s gives 1.0.
                audio.pitch = myRigidbody.angularVelocity.magnitude * 0.1f + 0.5f;
            }
            else
            {
                audio.Stop();
            }
        }
    }

    public  virtual IEnumerator FixJoint()
    {
        // After the wait, the roller is put back 0.6 units up in local space and its anchor is
        // restored before physics takes over.
        yield return new WaitForSeconds(0.25f);
        transform.localPosition = lPos;
        myJoint.anchor = myAnchor;
        myRigidbody.isKinematic = false;
    }
}
