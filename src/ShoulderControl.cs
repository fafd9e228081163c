/*
 * Leans the rider's shoulder body in each physics step by applying torque about the world forward
 * axis, proportional to Moto2.balance, negated and scaled by shoulderTorque.
 */
using UnityEngine;
using System;

[Serializable]
public class ShoulderControl : MonoBehaviour
{
    public float shoulderTorque;
    private float rightLeft;
    private Rigidbody myRigidbody;
    private bool isInGame;
    private Transform myTransform;

    public ShoulderControl() {}

    public virtual void Start ()
    {
        myTransform = this.transform;
        myRigidbody = this.rigidbody;
        isInGame = Application.loadedLevelName.Equals("Game");
    }

    public virtual void FixedUpdate ()
    {
        // No torque is applied while PilotHead.isParalized is set or the body is kinematic; after
        // a crash the object is moved to layer 0 instead.
        if(PilotHead.isParalized) return;
        if(myRigidbody.isKinematic) return;
        if(GUISettingss.isPilotCrashed)
        {
            if(this.gameObject.layer != 0) this.gameObject.layer = 0;
        } else
        {
            rightLeft = Moto2.balance;
            myRigidbody.AddTorque(Vector3.forward*rightLeft*-shoulderTorque);
        }
    }
}
