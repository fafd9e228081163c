/*
 * Drives the main camera in two modes chosen by GUISettingss.isPlayStarted. Before play starts it
 * acts as an editor camera: a one-finger drag or the arrow keys pan, a pinch or the a/z keys
 * dolly, the pan limits narrow with depth, and rotation stays at identity. Once play starts it
 * first glides in behind the rider object, found by its hierarchy path. After
 * GUISettingss.isCameraReady is set, it follows that object every LateUpdate, easing its position
 * and aiming at a point led by the object's horizontal velocity. Start must run first, since it
 * caches the transform, creates the look target and derives the pan-limit slopes.
 */
using UnityEngine;
using System;

[Serializable]
public class CameraControl : MonoBehaviour
{
    private Vector3 direction;
    private bool isStarting;
    private GameObject moto;
    private float targetX;
    private float targetY;
    private float targetZ;
    private Vector3 myStartingPos;
    private Vector3 myOriginalPos;
    private Vector3 initialDirection;
    /// <summary>
    /// Slope and intercept of the edit-mode pan limits, where limit = z*m + b; with limCamPosX 100,
    /// minCamPosZ -100 and maxCamPosZ -600, mX is 0.2 and bX is 120, so limX is 0 at z -600 and 100
    /// at z -100.
    /// </summary>
    private float mX;
    private float mY;
    private float bX;
    private float bY;
    /// <summary>
    /// Half-widths of the allowed x and y range, recomputed each edit frame from the current depth.
    /// </summary>
    private float limX;
    private float limY;
    /// <summary>
    /// The rider's horizontal velocity, eased over time and kept within plus or minus 100, used to
    /// lead the look target.
    /// </summary>
    private float smoothvel;
    /// <summary>
    /// Empty helper object the camera aims at in follow mode, created once in Start.
    /// </summary>
    private GameObject lookTarget;
    private Transform myTransform;
    /// <summary>
    /// Nearest z the follow camera may reach; holding z lowers it toward -750, and releasing raises
    /// it back to -200, both at 50 units per second.
    /// </summary>
    private float myZLim = -200;
    /// <summary>
    /// While true, touch panning and pinching are ignored in edit mode.
    /// </summary>
    [NonSerialized]
    public static bool selectingObjects;
    /// <summary>
    /// Finger separation from the previous pinch frame; 0 means no pinch is under way, so the first
    /// pinch frame only sets a baseline and does not move the camera.
    /// </summary>
    private float prevdistance = 0;

    /// <summary>
    /// The limit slopes divide by minCamPosZ minus maxCamPosZ, so those two settings must differ.
    /// </summary>
    public virtual void Start ()
    {
        AudioListener.volume = 1;
        myTransform = this.transform;
        myStartingPos = myTransform.position;
        lookTarget = new GameObject();
        mX = GUISettingss.limCamPosX/(GUISettingss.minCamPosZ - GUISettingss.maxCamPosZ);
        mY = GUISettingss.limCamPosY/(GUISettingss.minCamPosZ - GUISettingss.maxCamPosZ);
        bX = mX*Mathf.Abs(GUISettingss.maxCamPosZ);
        bY = mY*Mathf.Abs(GUISettingss.maxCamPosZ);
        smoothvel = 0;
    }

    /// <summary>
    /// Runs after every Update of the frame, so it reads positions already moved this frame.
    /// </summary>
    public virtual void LateUpdate()
    {
        Vector3 pos;
        if(GUISettingss.isPlayStarted)
        {
            // On the first play frame, locate the rider body by its path and record where the
            // camera started.
            if(moto == null)
            {
                moto = GameObject.Find("Moto(Clone)/Rider/CADERA");
                myOriginalPos = myTransform.position;
                initialDirection = moto.transform.position + new Vector3(0, 0, -300) - myOriginalPos;
            }

            if(GUISettingss.isCameraReady)
            {
                // Holding z lets the camera drop further back; once released, the limit creeps
                // back toward -200.
                if (Input.GetKey("z"))
                {
                    myZLim -= Time.deltaTime * 50;
                    if (myZLim < -750) myZLim = -750;
                }
                else
                {
                    myZLim += Time.deltaTime * 50;
                    if (myZLim > -200) myZLim = -200;
                }

                pos = myTransform.position;
                // Each axis eases toward its target by a deltaTime-scaled fraction of the gap, so
                // the camera trails the rider instead of snapping to it.
                pos.x = Mathf.Lerp(myTransform.position.x, moto.transform.position.x, 0.4f*Time.deltaTime);
                myTransform.position = pos;
                // Adding the vertical velocity aims roughly one second ahead of the rider's
                // height.
                targetY = moto.transform.position.y + moto.transform.rigidbody.velocity.y*1;
                pos = myTransform.position;
                pos.y = Mathf.Lerp(myTransform.position.y, targetY , 0.3f*Time.deltaTime);
                myTransform.position = pos;
                // The camera pulls back further the faster the rider goes: at speed 200 the target
                // z is -300.
                targetZ = -(moto.transform.rigidbody.velocity.magnitude*1)-100;
                pos = myTransform.position;
                pos.z = Mathf.Lerp(myTransform.position.z, targetZ, 0.3f*Time.deltaTime);
                myTransform.position = pos;
                pos = myTransform.position;
                // The clamps run after the easing, so with myZLim at -200 a resting rider's target
                // of -100 still leaves the camera at -200 or further back.
                pos.y = Mathf.Clamp(myTransform.position.y, -1200f, 1900f);
                myTransform.position = pos;
                pos = myTransform.position;
                pos.z = Mathf.Clamp(myTransform.position.z, -1000, myZLim);
                myTransform.position = pos;
                // The look target is the rider shifted along x by the smoothed velocity; for
                // example, smoothvel 40 aims 40 units ahead.
                lookTarget.transform.position = moto.transform.position;
                smoothvel = Mathf.Lerp(smoothvel, moto.transform.rigidbody.velocity.x, 0.3f * Time.deltaTime);
                smoothvel = Mathf.Clamp(smoothvel, -100, 100);
                pos = lookTarget.transform.position;
                pos.x = lookTarget.transform.position.x + smoothvel*1;
                lookTarget.transform.position = pos;
                myTransform.LookAt(lookTarget.transform);
            }else
            {
                // Approach phase: move at half cameraSpeed toward a point 300 units behind the
                // rider, re-aimed every frame as the rider moves.
                initialDirection = moto.transform.position + new Vector3(0, 0, -300) - myTransform.position;
                myTransform.position = myTransform.position + initialDirection.normalized * Time.deltaTime * GUISettingss.cameraSpeed *0.5f;
                // The camera is never left behind the rider on x and never comes nearer than z
                // -300.
                if(myTransform.position.x < moto.transform.position.x)
                {
                    pos = myTransform.position;
                    pos.x = moto.transform.position.x;
                    myTransform.position = pos;
                }
                if(myTransform.position.z > -300)
                {
                    pos = myTransform.position;
                    pos.z = -300;
                    myTransform.position = pos;
                }
                // Ready once within 50 units on x and at z -300; after the clamp above, the z test
                // passes only when z is exactly -300.
                if(Mathf.Abs(myTransform.position.x - moto.transform.position.x) <= 50)
                {
                    if(myTransform.position.z >= -300) GUISettingss.isCameraReady = true;
                }
            }
        }else // Edit Mode
        {
            // Edit mode does nothing while a load, save or help screen is open.
            if(GUISettingss.isLoading || GUISettingss.isSaving || GUISettingss.isHelping) return;
            direction = Vector3.zero;
            // Lifting all fingers ends any pinch.
            if(Input.touchCount == 0) prevdistance = 0;
            if(Input.touchCount == 1) // to move
            {
                if(Input.GetTouch(0).phase == TouchPhase.Moved && !selectingObjects)
                {
                    Vector2 dTouchs = Input.GetTouch(0).deltaPosition;
                    // Pan amount per touch pixel grows with distance: 0.01 at minCamPosZ, plus
                    // 1/25000 for each unit further back.
                    float factorMov = (((-myTransform.position.z) - GUISettingss.minCamPosZ)/25000f)+0.01f;
                    // The camera moves opposite to the finger's motion.
                    direction.x = direction.x - (dTouchs.x*factorMov);
                    direction.y = direction.y - (dTouchs.y*factorMov);
                }
            }
            if(Input.touchCount == 2 && !selectingObjects) // to pinch
            {
                // Spreading the fingers gives a positive distdif, which moves the camera forward
                // in z by a tenth of the pixel change.
                if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    Vector2 touch1 = Input.GetTouch(0).position;
                    Vector2 touch2 = Input.GetTouch(1).position;
                    float distance = (touch1-touch2).magnitude;
                    float distdif;
                    if(prevdistance == 0) distdif = 0;
                    else
                    {
                        distdif = distance - prevdistance;
                        direction.z = direction.z + distdif*0.1f;
                    }
                    prevdistance = distance;
                }
            }
            // Without a skybox the frame stops here, before any movement is applied.
            if(RenderSettings.skybox == null) return;
            // The limits use the depth from before this frame's move.
            limX = (myTransform.position.z*mX) + bX;
            limY = (myTransform.position.z*mY) + bY;
            // Keys set a component outright, overriding any touch value on that axis.
            if(Input.GetKey("left")) direction.x = -1;
            else if(Input.GetKey("right")) direction.x = 1;
            if(Input.GetKey("up")) direction.y = 1;
            else if(Input.GetKey("down")) direction.y = -1;
            if(Input.GetKey("a")) direction.z = 1;
            else if(Input.GetKey("z")) direction.z = -1;
            // direction is scaled by cameraSpeed, so touch amounts act as speeds too.
            myTransform.position = myTransform.position + direction*Time.deltaTime*GUISettingss.cameraSpeed;
            // Past a side or vertical limit the position is eased back at rate 2 per second rather
            // than clamped, so it can overshoot briefly and drift back.
            if(myTransform.position.x < -limX)
            {
                pos = myTransform.position;
                pos.x = Mathf.Lerp(myTransform.position.x, -limX, 2*Time.deltaTime);
                myTransform.position = pos;
            }
            if(myTransform.position.x > limX)
            {
                pos = myTransform.position;
                pos.x = Mathf.Lerp(myTransform.position.x, limX, 2*Time.deltaTime);
                myTransform.position = pos;
            }
            if(myTransform.position.y < -limY)
            {
                pos = myTransform.position;
                pos.y = Mathf.Lerp(myTransform.position.y, -limY, 2*Time.deltaTime);
                myTransform.position = pos;
            }
            if(myTransform.position.y > limY)
            {
                pos = myTransform.position;
                pos.y = Mathf.Lerp(myTransform.position.y, limY, 2*Time.deltaTime);
                myTransform.position = pos;
            }
            // Depth is hard clamped, with maxCamPosZ as the lower bound and minCamPosZ as the
            // upper bound.
            if(myTransform.position.z < GUISettingss.maxCamPosZ)
            {
                pos = myTransform.position;
                pos.z = GUISettingss.maxCamPosZ;
                myTransform.position = pos;
            }
            if(myTransform.position.z > GUISettingss.minCamPosZ)
            {
                pos = myTransform.position;
                pos.z = GUISettingss.minCamPosZ;
                myTransform.position = pos;
            }
            // The edit view is kept unrotated.
            myTransform.rotation = Quaternion.identity;
        }
    }
}
