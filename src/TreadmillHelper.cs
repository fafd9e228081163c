/*
 * Turns a collider into a conveyor. Outside replay, it pushes touching non-kinematic rigidbodies
 * along its negative right axis at the first contact point. During replay it becomes a trigger, so
 * nothing collides with it.
 */
using System;
using UnityEngine;

[Serializable]
public class TreadmillHelper : MonoBehaviour {
	private Transform myTransform;
	private Collider myCollider;
	private float torqueForce;

	public TreadmillHelper () {
		torqueForce = 4000f;
	}

	public void Start () {
		myTransform = transform;
		myCollider = collider;
	}

	/// <summary>
	/// Follows GUISettingss.isOnReplay every frame, writing isTrigger only when it differs.
	/// </summary>
	public void Update () {
		if (myCollider.isTrigger && !GUISettingss.isOnReplay) {
			myCollider.isTrigger = false;
		} else if (!myCollider.isTrigger && GUISettingss.isOnReplay) {
			myCollider.isTrigger = true;
		}
	}

	public void OnCollisionStay (Collision collision) {
		if (!GUISettingss.isOnReplay && collision.rigidbody && !collision.rigidbody.isKinematic && !System.Object.ReferenceEquals( collision.contacts, null) && collision.contacts.Length != 0) {
			// Layer-11 bodies whose names contain a listed part get 4000; other layer-11 bodies
			// get ten times that, 40000; bodies on other layers get 4000.
			if (collision.gameObject.layer == 11) {
				string otherName = collision.gameObject.name;
				if (otherName.Contains("TORSO") || otherName.Contains("TRIAL") || otherName.Contains("DER") || otherName.Contains("IZQ") || otherName.Contains("CADE") || otherName.Contains("CABE") || otherName.Contains("Wheel")) {
					collision.rigidbody.AddForceAtPosition(-(myTransform.right * (torqueForce)), collision.contacts[0].point);
				} else {
					collision.rigidbody.AddForceAtPosition(-(myTransform.right * (torqueForce * 10)), collision.contacts[0].point);
				}
			} else {
				collision.rigidbody.AddForceAtPosition(-(myTransform.right * torqueForce), collision.contacts[0].point);
			}
		}
	}
}
