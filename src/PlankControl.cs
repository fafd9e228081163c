/*
 * Holds a plank frozen at its starting local pose until play starts, then hands it to physics with
 * a small downward impulse.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public  class PlankControl : MonoBehaviour
{
    private Transform myTransform;
    private Rigidbody myRigidbody;
    private Vector3 origPos;
    private Quaternion origRot;
    private bool canStart;
    private bool isInGame;

    public  virtual IEnumerator Start()
    {
        isInGame = Application.loadedLevelName.Equals("Game");
        // Waits one frame before reading the terrain material and capturing the pose; Update does
        // nothing until canStart is set at the end.
        yield return null;
        renderer.material = (GameObject.Find("Terrains").GetComponent(typeof(TerrainControl)) as TerrainControl).GetMaterial();
        myTransform = transform;
        myRigidbody = rigidbody;
        origPos = myTransform.localPosition;
        origRot = myTransform.localRotation;
        canStart = true;
    }

    public  virtual void Update()
    {
        if (!canStart)
        {
            return;
        }
        // Before play the body is kinematic and snapped back every frame, which also puts it back
        // after a run.
        if (!GUISettingss.isPlayStarted)
        {
            myRigidbody.isKinematic = true;
            myTransform.localPosition = origPos;
            myTransform.localRotation = origRot;
        }
        else
        {
            // The isKinematic check limits the impulse to the first frame after play starts.
            if (myRigidbody.isKinematic)
            {
                myRigidbody.isKinematic = false;
                myRigidbody.AddForce(-Vector3.up, ForceMode.Impulse);
            }
        }
    }
}
