/*
 * Controls one draggable track piece: it selects it, moves it, snaps it to the track, to nearby
 * pieces or to a grid, and switches it between editing and play. Awake caches the CubeSelect,
 * Anchor and Obstacle children, applies the terrain material, sets mass from scale and adds
 * obstacleWeight to GUISettingss.currentTotalWeight. Mouse handlers, and single touches routed
 * through LateUpdate, run OnMouseDown, then MoveObject each drag frame, then ReleaseObject, which
 * commits origPos and origRot. Update restores that pose each editing frame and removes the
 * editing helpers once play starts. Connecting pieces link to a partner object and store their
 * far-end position in their name as "*"-separated fields, which Start parses back after a
 * two-second delay.
 */
using System;
using System.Collections;
using UnityEngine;


[Serializable]
public class TrackElementControl : MonoBehaviour
{
    /// <summary>
    /// While true, Update drags the piece as long as the left mouse button is held, releases it on
    /// the first frame the button is up, then clears this flag.
    /// </summary>
    public bool isCreated = true;
    /// <summary>
    /// Toggled only by ChangeBehavior. When true, Update lets the obstacle's rigidbody fall under
    /// gravity after play starts.
    /// </summary>
    public bool isDynamic = true;
    /// <summary>
    /// When true, Awake flips isDynamic once through ChangeBehavior, and Resize leaves the
    /// obstacle's mass alone.
    /// </summary>
    public bool isForeverStatic = false;
    public bool isForeverDynamic = false;
    /// <summary>
    /// Added once to GUISettingss.currentTotalWeight in Awake.
    /// </summary>
    public int obstacleWeight = 1;
    public bool canRotatePiece = true;
    /// <summary>
    /// Marks a two-ended piece. The end without a parent owns the "Ex-Bridge_Out" child as childGO,
    /// and an end created under a parent keeps that parent as parentGO.
    /// </summary>
    public bool isConnecting = false;
    public bool needsReadjust = false;
    public bool only45 = false;
    /// <summary>
    /// Smallest and largest distance MoveObject allows between a connecting piece and its partner
    /// end.
    /// </summary>
    public float circleDistanceMin;
    public float circleDistanceMax;
    /// <summary>
    /// MoveObject reads the first two entries as raycast origins, firing along each one's right
    /// axis.
    /// </summary>
    public Transform[] casters = null;
    public BridgeBuilder builder;
    /// <summary>
    /// Partner end of a connecting piece that started with a parent. Its name is rewritten on
    /// release, and it is destroyed with this object.
    /// </summary>
    private GameObject parentGO;
    private GameObject childGO;
    /// <summary>
    /// Screen position of the piece. Its z gives the depth at which the mouse is projected back
    /// into the world.
    /// </summary>
    private Vector3 screenSpace;
    private Vector3 pointVect;
    /// <summary>
    /// Offset from the piece to the grab point, so dragging does not make the piece jump to the
    /// cursor.
    /// </summary>
    private Vector3 offsetVect;
    /// <summary>
    /// Last position a connecting piece accepted while dragging. It is restored when both casters
    /// are blocked.
    /// </summary>
    private Vector3 prevPos;
    /// <summary>
    /// Starts true so a newly created piece (isCreated) can be dragged at once.
    /// </summary>
    private bool isSelected = true;
    private Transform innerCube;
    private Transform innerAnchor;
    /// <summary>
    /// Set by the column loops in Awake to the last ColumnN found. AddRotation, Resize and
    /// MoveObject rotate or scale this single column.
    /// </summary>
    private Transform innerBase;
    /// <summary>
    /// Rest pose. Update writes it back to the transform on editing frames, and ReleaseObject and
    /// AddRotation change it.
    /// </summary>
    private Vector3 origPos;
    private Quaternion origRot;
    private bool isMoving = false;
    private bool canRotate = false;
    /// <summary>
    /// Given a yaw of 90 degrees in Awake for pieces that are not forever dynamic. Columns are
    /// reset to this world rotation whatever the piece's own rotation is.
    /// </summary>
    private Quaternion anchorRotations;
    private GameObject iterGameOb;
    private bool isInList = false;
    private bool isOnAir = false;
    private Collider[] nearColliders;
    private Transform nearestTransform;
    private Collider closeCollider;
    private bool firstChosen = false;
    /// <summary>
    /// Stays false for about a second after a grab, so a plain click selects without moving.
    /// MoveObject sets it once the delay has passed.
    /// </summary>
    private bool canMove = false;
    private float timer = 0;
    private float offsetTime = 0f;
    /// <summary>
    /// Obstacle mass read in Awake. Resize and Awake set the mass to this value or to eight times
    /// it.
    /// </summary>
    private float myWeight = 0;
    private Transform myObstacle;
    private Vector3 obstacleOrigPos;
    private Quaternion obstacleOrigRot;
    private Transform myTransform;
    private bool isInGame;
    /// <summary>
    /// Cleared after the first release of a connecting piece, so the partner child is detached and
    /// the name coordinates are appended only once.
    /// </summary>
    private bool isFirstRelease = true;
    /// <summary>
    /// Name of parentGO with its "*" fields removed, cached on the first release so later releases
    /// overwrite the coordinates instead of appending more.
    /// </summary>
    private string parentOrigName = "";
    /// <summary>
    /// Offset from the partner end to this piece. Start derives it from the stored name, and
    /// MoveObject uses its length as the caster range.
    /// </summary>
    private Vector3 vectDist;
    /// <summary>
    /// Length of one segment of a connecting piece. MoveObject snaps the span to 26.6 plus a whole
    /// number of these.
    /// </summary>
    private float step = 52f;
    private float steps;
    /// <summary>
    /// Layer 10 is used for the bridge caster raycasts, and layer 8 (nearPieceLayerMask) for finding a
    /// nearby piece to parent to.
    /// </summary>
    private int layerMask = 1 << 10;
    private int nearPieceLayerMask = 1 << 8;
    /// <summary>
    /// Fields of a name split on '*': base name, x, y, z and the isDown flag as "1" or "0".
    /// </summary>
    private string[] nameFields;
    /// <summary>
    /// True between a touch that began on this piece and the end of that touch, so only the grabbed
    /// piece follows later touch phases.
    /// </summary>
    private bool isGrabbing = false;
    public virtual void Awake() {
        // True only in the scene named "Game". There Update always restores the rest pose and, at
        // play start, destroys the editing helpers instead of hiding them.
        isInGame = Application.loadedLevelName.Equals ("Game");
        myTransform = transform;
        canRotate = true;
        innerCube = myTransform.Find ("CubeSelect");
        innerAnchor = myTransform.Find ("Anchor");
        origRot = myTransform.rotation;
        origPos = myTransform.position;
        myObstacle = myTransform.Find ("Obstacle");
        // The obstacle returns to this local pose in Update and MoveObject, so the random z jitter
        // of up to 0.01, picked once here, lasts for the piece's life.
        obstacleOrigPos = myObstacle.localPosition;
        obstacleOrigPos.z +=  UnityEngine.Random.Range(-0.01f,0.01f);
        obstacleOrigRot = myObstacle.localRotation;
        
        // Three cases. Ordinary pieces give the terrain material to the obstacle and its texture
        // to each column. Names with "Bridge" also texture "Base". Rock, Bus, Car and Checkpoint
        // pieces keep their own obstacle material, and only their columns take the terrain
        // texture.
        if (gameObject.name.IndexOf ("Rock") == -1 && gameObject.name.IndexOf ("Bus") == -1 && gameObject.name.IndexOf ("Car") == -1 && !gameObject.name.Contains ("Bridge") && !gameObject.name.Contains ("Checkpoint")) {
            myObstacle.GetComponent<Renderer>().material = (UnityEngine.GameObject.Find ("Terrains").GetComponent (typeof(TerrainControl)) as TerrainControl).GetMaterial ();
            if(!isForeverDynamic){
                // Expects the anchor's children to be named Column1 to ColumnN, each with an inner
                // "Column" child. A missing name makes Find return null and the renderer access
                // throw.
                for (int i = 1; i <= innerAnchor.childCount; i++) {
                innerBase = innerAnchor.Find ("Column" + i);
                innerBase.GetComponent<Renderer>().material.mainTexture = myObstacle.GetComponent<Renderer>().material.mainTexture;
                innerBase.Find ("Column").GetComponent<Renderer>().material.mainTexture = myObstacle.GetComponent<Renderer>().material.mainTexture;
                }
            }
                
        } else if (gameObject.name.Contains ("Bridge")) {
            myObstacle.GetComponent<Renderer>().material = (UnityEngine.GameObject.Find ("Terrains").GetComponent (typeof(TerrainControl)) as TerrainControl).GetMaterial ();
            for (int i = 1; i <= innerAnchor.childCount; i++) {
                innerAnchor.Find ("Column" + i).GetComponent<Renderer>().material.mainTexture = myObstacle.GetComponent<Renderer>().material.mainTexture;
                myTransform.Find ("Base").GetComponent<Renderer>().material.mainTexture = myObstacle.GetComponent<Renderer>().material.mainTexture;
            }

        }
        else{
        if (!isForeverDynamic) {
            for (int i = 1; i <= innerAnchor.childCount; i++) {
                innerBase = innerAnchor.Find ("Column" + i);
                innerBase.GetComponent<Renderer>().material.mainTexture = (UnityEngine.GameObject.Find ("Terrains").GetComponent (typeof(TerrainControl)) as TerrainControl).GetMaterial ().mainTexture;
                innerBase.Find ("Column").GetComponent<Renderer>().material.mainTexture = (UnityEngine.GameObject.Find ("Terrains").GetComponent (typeof(TerrainControl)) as TerrainControl).GetMaterial ().mainTexture;
            }
          }
        }

        if (myObstacle.Find ("SubObstacle") != null) {
            myObstacle.Find ("SubObstacle").GetComponent<Renderer>().material = (UnityEngine.GameObject.Find ("Terrains").GetComponent (typeof(TerrainControl)) as TerrainControl).GetMaterial ();
        }
        // The anchor takes the terrain material but starts hidden. ChangeBehavior shows it again
        // when the piece becomes static.
        if (!isForeverDynamic){
            if(innerAnchor.GetComponent<Renderer>() != null){
            innerAnchor.GetComponent<Renderer>().material = (UnityEngine.GameObject.Find ("Terrains").GetComponent (typeof(TerrainControl)) as TerrainControl).GetMaterial ();
            innerAnchor.GetComponent<Renderer> ().enabled = false;
            anchorRotations.eulerAngles = new Vector3 (0, 90, 0);
            }
            else{
                anchorRotations.eulerAngles = new Vector3 (0, 90, 0);
            }
        }

        // ChangeBehavior inverts isDynamic, so with the default isDynamic of true, a
        // forever-static piece starts static with its columns shown and stretched.
        if (isForeverStatic) {
            ChangeBehavior ();
        }
        // A piece that Awake finds already at a scale above 90 (the size-100 state of Resize) gets
        // eight times its original mass, matching what Resize sets.
        if (myObstacle.GetComponent<Rigidbody>()) {
            myWeight = myObstacle.GetComponent<Rigidbody>().mass;
            if (myTransform.localScale.x > 90) {
                myObstacle.GetComponent<Rigidbody>().mass = myWeight * 8.0f;
            } else {
                myObstacle.GetComponent<Rigidbody>().mass = myWeight;
            }
        }
        GUISettingss.currentTotalWeight += obstacleWeight;
        if (isConnecting) {
            // Example for the unparented end: at x = 10 with circleDistanceMin 60, the child is
            // placed at x = 70, the nearest allowed span.
            if (myTransform.parent == null) {
                childGO = myTransform.Find ("Ex-Bridge_Out").gameObject;
                Vector3 childPos = childGO.transform.position;
                childPos.x = myTransform.position.x + circleDistanceMin;
                childGO.transform.position = childPos;
            } else {
                parentGO = myTransform.parent.gameObject;
                isSelected = false;
                isFirstRelease = false;
                if (innerCube) {
                    Color cubeColor = innerCube.GetComponent<Renderer>().material.color;
                    cubeColor.a = 0;
                    innerCube.GetComponent<Renderer>().material.color = cubeColor;
                }
            }
            // Each column is reparented to the piece itself, so the count is taken before the
            // anchor's childCount shrinks.
            for (int i = 1, columns = innerAnchor.childCount; i <= columns; i++) {
                innerAnchor.Find("Column" + i).parent = myTransform;
            }
        }
    }

	/// <summary>
	/// Waits two seconds, then restores a connecting piece from a name like "Piece*120*5*0*1": the
	/// far end goes to (120, 5, 0), and isDown comes from the fifth field. Any name containing '*'
	/// is expected to carry all five fields.
	/// </summary>
	public virtual IEnumerator Start() {
        yield return new WaitForSeconds (2);
        // "*"[0] is the '*' character. This local array hides the nameFields field.
        string[] nameFields = name.Split("*"[0]);
        if (isConnecting && nameFields.Length > 1) {
            Vector3 farEndPos = new Vector3(UnityScript.Lang.UnityBuiltins.parseFloat(nameFields[1]), UnityScript.Lang.UnityBuiltins.parseFloat(nameFields[2]), UnityScript.Lang.UnityBuiltins.parseFloat(nameFields[3]));
            vectDist = myTransform.position - farEndPos;
            builder.isDown = nameFields[4] == "1";
            // ReleaseObject runs first so the name and collider setup happen. The child is then
            // moved to the stored far end, detached, and the bridge is rebuilt from there.
            ReleaseObject();
            childGO.transform.position = farEndPos;
            childGO.transform.parent = null;
            builder.ForceBuild();
       }
    }

    public virtual void Update() {
        // This runs before the replay check. On editing frames the block at the end of Update
        // makes the body kinematic again in the same frame, so dynamic pieces only fall once play
        // has started.
        if (myObstacle.GetComponent<Rigidbody>() && myObstacle.GetComponent<Rigidbody>().isKinematic && isDynamic) {
            myObstacle.GetComponent<Rigidbody>().isKinematic = false;
            myObstacle.GetComponent<Rigidbody>().useGravity = true;
        }
        if (GUISettingss.isOnReplay) {
            return;
        }

        if (GUISettingss.isPlayStarted) {
            // In the game scene this runs once at play start: the selection cube, the piece's own
            // collider and, for dynamic pieces, the anchor are destroyed, and innerCube is set to
            // null. Elsewhere the cube is only made transparent.
            if (innerCube && isInGame) {
                Destroy (innerCube.gameObject);
                if (isDynamic && !isForeverDynamic) {
                    Destroy (innerAnchor.gameObject);
                }
                Destroy (GetComponent (typeof(Collider)) as Collider);
                innerCube = null;
            }
            if (innerCube) {
                Color cubeColor = innerCube.GetComponent<Renderer>().material.color;
                cubeColor.a = 0;
                innerCube.GetComponent<Renderer>().material.color = cubeColor;
            }
        } else {
            // Reads as (!isMoving && no parent) || isInGame. In the game scene, or for a free
            // piece not being dragged, non-connecting pieces snap back to their rest pose each
            // frame.
            if (!isMoving && myTransform.parent == null || isInGame) {
                if (!isConnecting) {
                    myTransform.rotation = origRot;
                    myTransform.position = origPos;
                    myObstacle.localPosition = obstacleOrigPos;
                    myObstacle.localRotation = obstacleOrigRot;
                }
            } else if (myTransform.parent != null && !isConnecting) {
                origPos = myTransform.position;
            }
            if (!isInGame && !GUISettingss.isPlayStarted) {
                screenSpace = Camera.main.WorldToScreenPoint (myTransform.position);
                if (isCreated) {
                    if (Input.GetKey (KeyCode.Mouse0)) {
                        MoveObject ();
                    } else {
                        ReleaseObject ();
                        isCreated = false;
                    }
                } else {
                    isInList = false;
                    // Deselects a piece that other code has removed from
                    // GUISettingss.selectedObjects. Entries are matched by name, so pieces sharing
                    // a name count as selected together.
                    if (isSelected) {
                        foreach (GameObject selectedObject in GUISettingss.selectedObjects) {
                            if (selectedObject != null) {
                                if (selectedObject.name == gameObject.name) {
                                    isInList = true;
                                    break;
                                }
                            }
                        }
                        if (!isInList) {
                            isSelected = false;
                            // Detaching here drops any parent picked by snapping to a nearby
                            // piece.
                            myTransform.parent = null;

                            if (innerCube != null) {
                                Color cubeColor = innerCube.GetComponent<Renderer>().material.color;
                                cubeColor.a = 0;
                                innerCube.GetComponent<Renderer>().material.color = cubeColor;
                            }
                        }
                    }
                }
            }
            if (myObstacle.GetComponent<Rigidbody>()) {
                myObstacle.GetComponent<Rigidbody>().isKinematic = true;
                myObstacle.GetComponent<Rigidbody>().useGravity = false;
            }
        }
    }
    public virtual void AddRotation(float deltaAngle) {
        // With only45, rotation stops within 5 degrees of either limit. Because newZ is z minus
        // deltaAngle, a negative delta raises z, so z = 43 with delta -5 is refused, and z = 317
        // with delta +3 is refused.
        if (only45) {
            if ((deltaAngle < 0 && myTransform.rotation.eulerAngles.z < 180 && Mathf.Abs(myTransform.rotation.eulerAngles.z - 45) < 5)
                || (deltaAngle > 0 && myTransform.rotation.eulerAngles.z > 180 && Mathf.Abs(myTransform.rotation.eulerAngles.z - 315) < 5))
                return;
        }
        // canRotate is false after MoveObject aligns the piece to the track slope, and true again
        // once it is in the air.
        if (canRotatePiece && canRotate) {
            // Changes origRot rather than only the transform, so Update's rest-pose restore keeps
            // the new angle.
            float newZ = origRot.eulerAngles.z - deltaAngle;
            Vector3 eulerAngles = origRot.eulerAngles;
            eulerAngles.z = newZ;
            origRot.eulerAngles = eulerAngles;
            myTransform.rotation = origRot;
            innerBase.rotation = anchorRotations;

        }
    }

    /// <summary>
    /// Toggles between scale 50 and 100, using 90 as the dividing line. The column is scaled by the
    /// inverse factor, so its world size stays the same. With needsReadjust it shifts 0.4 local
    /// units in x, in opposite directions for the two sizes.
    /// </summary>
    public virtual void Resize() {
        if (myTransform.localScale.x < 90) {
            myTransform.localScale = Vector3.one * 100;
            if (!isForeverDynamic) {
                innerBase.localScale = innerBase.localScale * 0.5f;
                if (needsReadjust) {
                    float x = innerBase.localPosition.x - 0.4f;
                    Vector3 newVect = innerBase.localPosition;
                    newVect.x = x;
                    innerBase.localPosition = newVect;
                }
            }

            if (!isForeverStatic) {
                if (myObstacle.GetComponent<Rigidbody>()) {
                    // Eight is the cube of the scale ratio 100/50. Returning to size 50 restores
                    // myWeight.
                    myObstacle.GetComponent<Rigidbody>().mass = myWeight * 8.0f;
                }
            }
        } else {
            myTransform.localScale = Vector3.one * 50;

            if (!isForeverDynamic) {
                innerBase.localScale = innerBase.localScale * 2.0f;
                if (needsReadjust) {
                    float x = innerBase.localPosition.x + 0.4f;
                    Vector3 newVect = innerBase.localPosition;
                    newVect.x = x;
                    innerBase.localPosition = newVect;
                }
            }

            if (!isForeverStatic) {
                if (myObstacle.GetComponent<Rigidbody>()) {
                    myObstacle.GetComponent<Rigidbody>().mass = myWeight;
                }
            }
        }
    }
    /// <summary>
    /// Flips isDynamic. A static piece shows its anchor and columns and stretches them to y scale
    /// 200, and a dynamic one hides them and flattens them to 0.1. Bridge columns are scaled
    /// directly. Other pieces scale each column's inner "Column" child and reset the column to
    /// anchorRotations.
    /// </summary>
    public virtual void ChangeBehavior() {
        isDynamic = !isDynamic;
        Transform childCol = null;
        if(innerAnchor.GetComponent<Renderer>() != null){
        innerAnchor.GetComponent<Renderer>().enabled = !isDynamic;
        }
        for (int i = 1; i <= innerAnchor.childCount; i++) {
            childCol = innerAnchor.Find("Column" + i);
            childCol.GetComponent<Renderer>().enabled = !isDynamic;
            if (gameObject.name.Contains ("Bridge")) {
				Vector3 colScale = childCol.localScale;
				if (isDynamic) {
                    colScale.y = 0.1f;
                }
                else {
                    colScale.y = 200f;
                }
                childCol.localScale = colScale;
            }
            else {
                childCol.Find ("Column").GetComponent<Renderer>().enabled = !isDynamic;
                childCol.rotation = anchorRotations;

                Vector3 columnScale = childCol.Find ("Column").localScale;
                if (isDynamic) {
                    columnScale.y = 0.1f;
                }
                else {
                    columnScale.y = 200f;
                }
                childCol.Find ("Column").localScale = columnScale;
            }
        }
	}

    /// <summary>
    /// Maps a single touch onto the mouse handlers. A touch that begins with a raycast hit on this
    /// piece runs OnMouseDown and an immediate OnMouseDrag. Moved touches drag, and Ended or
    /// Canceled releases. A grab whose touches all vanish is released as well.
    /// CameraControl.selectingObjects stays true for the whole grab.
    /// </summary>
    public virtual void LateUpdate() {
        if (Input.touchCount == 1)
        {
            Ray touchRay = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
            RaycastHit touchResult;
            if (Input.GetTouch(0).phase == TouchPhase.Began && Physics.Raycast(touchRay, out touchResult, 10000f) && touchResult.transform == this.transform)
            {
                this.OnMouseDown();
                isGrabbing = true;
                CameraControl.selectingObjects = true;
                this.OnMouseDrag();
            }
            if (Input.GetTouch(0).phase == TouchPhase.Moved && isGrabbing)
            {
                this.OnMouseDrag();
            }
            if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
                if (isGrabbing)
                {
                    this.OnMouseUp();
                    isGrabbing = false;
                    CameraControl.selectingObjects = false;
                }
            }
        }

        if (Input.touchCount == 0 && isGrabbing)
        {
            this.OnMouseUp();
            isGrabbing = false;
            CameraControl.selectingObjects = false;
        }
    }
    public virtual void OnMouseDown() {
        if (GUISettingss.isCameraReady) return;
        // For an unselected piece, a click selects it and records the grab offset, so the piece
        // does not jump to the cursor. Without Shift, the click also replaces the selection. Shift
        // on a piece that is already selected removes it from the list, and listIndex is its index
        // there.
        if (!isSelected) {
            screenSpace = Camera.main.WorldToScreenPoint (myTransform.position);
            offsetVect = Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, screenSpace.z)) - myTransform.position;
            isSelected = true;
            canMove = false;
            // Starts the drag delay that MoveObject measures against Time.time.
            offsetTime = Time.time;
            Color cubeColor = innerCube.GetComponent<Renderer>().material.color;
            cubeColor.a = 0.7f;
            innerCube.GetComponent<Renderer>().material.color = cubeColor;
            if (!Input.GetKey (KeyCode.LeftShift) && !Input.GetKey (KeyCode.RightShift))
                GUISettingss.selectedObjects.Clear ();
            GUISettingss.selectedObjects.Add (gameObject);
        } else if (Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift)) {
            int listIndex = 0;
            bool isListed = false;
            foreach (GameObject selectedObject in GUISettingss.selectedObjects) {
                if (selectedObject.name == gameObject.name) {
                    isListed = true;
                    break;
                }
                listIndex++;
            }
            // isSelected stays true here, so the next Update finds the piece missing from the list
            // and completes the deselection by clearing isSelected and the parent.
            if (isListed) {
                isSelected = true;
                Color cubeColor = innerCube.GetComponent<Renderer>().material.color;
                cubeColor.a = 0;
                innerCube.GetComponent<Renderer>().material.color = cubeColor;
                GUISettingss.selectedObjects.RemoveAt (listIndex);
            }
        } else {
            // Already selected without Shift: records a new grab offset, restarts the drag delay
            // and makes this the only selected piece.
            screenSpace = Camera.main.WorldToScreenPoint (myTransform.position);
            offsetVect = Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, screenSpace.z)) - myTransform.position;
            canMove = false;
            offsetTime = Time.time;
            GUISettingss.selectedObjects.Clear ();
            GUISettingss.selectedObjects.Add (gameObject);
        }
    }
    public virtual void OnMouseDrag() {
        if (GUISettingss.isCameraReady) return;
        MoveObject ();
    }
    public virtual void OnMouseUp() {
        if (GUISettingss.isCameraReady) return;
        ReleaseObject ();
    }
    

    public virtual void MoveObject() {
        // No movement until more than one second after the grab. Example: grabbed at t = 10, a
        // drag at t = 10.5 gives 0.5 and waits, and at t = 11.2 gives 1.2 and enables movement.
        // Because of the modulo, an elapsed time of 60.5 counts as 0.5.
        if (!canMove) {
            timer = Time.time - offsetTime;
            if (timer % 60 > 1) {
                canMove = true;
            }
        } else {
            if (isSelected) {
                isMoving = true;
                float slope = 0;
                float angle = 0;
                // The target is the cursor projected at the piece's own screen depth, minus the
                // grab offset, flattened onto z = 0.
                pointVect = Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, screenSpace.z)) - offsetVect;
                pointVect.z = 0;
                // Clamps y to the range -maxCubeHeight to maxCubeHeight and clamps pointVect too,
                // so the air test below uses the clamped height. With a limit of 100, a cursor at
                // y = 130 gives 100.
                if ((pointVect.y <= GUISettingss.maxCubeHeight && pointVect.y >= 0) || (pointVect.y >= -GUISettingss.maxCubeHeight && pointVect.y < 0)) {
                    Vector3 newPos = myTransform.position;
                    newPos.y = pointVect.y;
                    myTransform.position = newPos;
                } else if (pointVect.y > GUISettingss.maxCubeHeight && pointVect.y >= 0) {
                    Vector3 newPos = myTransform.position;
                    newPos.y = GUISettingss.maxCubeHeight;
                    myTransform.position = newPos;
                    pointVect.y = GUISettingss.maxCubeHeight;
                } else if (pointVect.y < -GUISettingss.maxCubeHeight && pointVect.y < 0) {
                    Vector3 newPos = myTransform.position;
                    newPos.y = -GUISettingss.maxCubeHeight;
                    myTransform.position = newPos;
                    pointVect.y = -GUISettingss.maxCubeHeight;
                }
                // Clamps x to one unit inside the camera limit on each side. With limCamPosX 500,
                // x runs from -499 to 499.
                if ((pointVect.x <= GUISettingss.limCamPosX - 1 && pointVect.x >= 0) || (pointVect.x >= -GUISettingss.limCamPosX + 1 && pointVect.x < 0)) {
                    Vector3 newPos = myTransform.position;
                    newPos.x = pointVect.x;
                    myTransform.position = newPos;
                } else if (pointVect.x > GUISettingss.limCamPosX - 1 && pointVect.x >= 0) {
                    Vector3 newPos = myTransform.position;
                    newPos.x = GUISettingss.limCamPosX - 1;
                    myTransform.position = newPos;
                    pointVect.x = GUISettingss.limCamPosX - 1;
                } else if (pointVect.x < -GUISettingss.limCamPosX + 1 && pointVect.x < 0) {
                    Vector3 newPos = myTransform.position;
                    newPos.x = -GUISettingss.limCamPosX + 1;
                    myTransform.position = newPos;
                    pointVect.x = -GUISettingss.limCamPosX + 1;
                }
                isOnAir = false;
                // The bottom 90 pixels of the screen are the delete strip checked in
                // ReleaseObject, so no snapping happens there.
                if (Input.mousePosition.y > 90) {
                    Transform iterCol = null;
                    // Skips the first and last track points so that both neighbours exist for the
                    // slope. The first point within deltaObjectPos in x wins. If the cursor is
                    // above the track there, the piece floats at the cursor (isOnAir). Otherwise
                    // it sits on the point.
                    for (int i = 1; i < GUISettingss.currentTrackPoints.Length - 1; i++) {
                        if (Mathf.Abs(myTransform.position.x - GUISettingss.currentTrackPoints[i].x) <= GUISettingss.deltaObjectPos) {
                            myTransform.position = GUISettingss.currentTrackPoints[i];
                            if (myTransform.position.y < pointVect.y) {
                                Vector3 airPos = myTransform.position;
                                airPos.y = pointVect.y;
                                airPos.x = pointVect.x;
                                myTransform.position = airPos;
                                myTransform.rotation = origRot;
                                isOnAir = true;
                                break;
                            } else {
                                if (!isConnecting) {
                                    myTransform.parent = null;
                                    // Slope from the two neighbours. Example: (0, 0) and (10, 10)
                                    // give slope 1 and angle -45, so z is set to 45 and the piece
                                    // lies along the rise.
                                    slope = (GUISettingss.currentTrackPoints[i + 1].y - GUISettingss.currentTrackPoints[i - 1].y) / (GUISettingss.currentTrackPoints[i + 1].x - GUISettingss.currentTrackPoints[i - 1].x);
                                    angle = 180 / Mathf.PI * Mathf.Atan(-slope);
                                    Vector3 newAngles = myTransform.eulerAngles;
                                    newAngles.z = -angle;
                                    myTransform.eulerAngles = newAngles;
                                    canRotate = false;
                                }
                                if (!isConnecting && !isForeverDynamic) {
                                    innerBase.rotation = anchorRotations;
                                }
                                break;
                            }
                        }
                    }
                    // Caster 0 blocked and caster 1 clear sets isDown false, and caster 0 clear
                    // sets it true. If both are blocked, the piece returns to prevPos after the
                    // first release and the frame ends early, skipping the obstacle reset at the
                    // bottom.
                    if (isConnecting) {
                        if (vectDist != null && vectDist.magnitude > 0) {
                            if (Physics.Raycast(casters[0].position, casters[0].right, vectDist.magnitude, layerMask)) {
                                if (!Physics.Raycast(casters[1].position, casters[1].right, vectDist.magnitude, layerMask)) {
                                    builder.isDown = false;
                                } else {
                                    if (!isFirstRelease) { 
                                        myTransform.position = prevPos;
                                    }
                                    return;
                                }
                            } else {
                                builder.isDown = true;
                            }
                        }
                        // The near end measures from its own detached child, and the far end from
                        // its parent. The distance is clamped to the range from circleDistanceMin
                        // to circleDistanceMax, then snapped to 26.6 plus k steps of 52. The snap
                        // comes after the clamp, so it decides the final length.
                        if (childGO) {
                            vectDist = myTransform.position - childGO.transform.position;
                            if (vectDist.magnitude < circleDistanceMin) {
                                myTransform.position = childGO.transform.position + vectDist.normalized * circleDistanceMin;
                            } else if (vectDist.magnitude > circleDistanceMax) {
                                myTransform.position = childGO.transform.position + vectDist.normalized * circleDistanceMax;
                            }
                            vectDist = myTransform.position - childGO.transform.position;
                            // Rounds up unless the length is at most 0.5 past a step. Example: 120
                            // gives steps = floor(93.4 / 52) = 1 and a remainder of 41.4, so the
                            // span becomes 26.6 + 104 = 130.6, while 79 leaves a remainder of 0.4
                            // and becomes 78.6.
                            steps = Mathf.Floor((vectDist.magnitude - 26.6f) / step);
                            if (vectDist.magnitude - 26.6f - steps * step <= 0.5f) {
                                myTransform.position = childGO.transform.position + vectDist.normalized * steps * step + vectDist.normalized*26.6f;
                            } else {
                                myTransform.position = childGO.transform.position + vectDist.normalized * (steps + 1) * step + vectDist.normalized * 26.6f;
                            }
                        } else {
                            vectDist = myTransform.position - parentGO.transform.position;
                            if (vectDist.magnitude < circleDistanceMin) {
                                myTransform.position = parentGO.transform.position + vectDist.normalized * circleDistanceMin;
                            } else if (vectDist.magnitude > circleDistanceMax) {
                                myTransform.position = parentGO.transform.position + vectDist.normalized * circleDistanceMax;
                            }
                            vectDist = myTransform.position - parentGO.transform.position;
                            steps = Mathf.Floor((vectDist.magnitude - 26.6f) / step);
                            if (vectDist.magnitude - 26.6f - steps * step <= 0.5f) {
                                myTransform.position = parentGO.transform.position + vectDist.normalized * steps * step + vectDist.normalized * 26.6f;
                            } else {
                                myTransform.position = parentGO.transform.position + vectDist.normalized * (steps + 1) * step + vectDist.normalized * 26.6f;
                            }
                        }
                        prevPos = myTransform.position;
                    }
                    else if (isOnAir) {
                        canRotate = true;
                        // Keeps only45 pieces between 315 and 45 degrees, clamping anything in
                        // 46–180 down to 45 and anything in 180–314 up to 315.
                        if (only45) {
                            if (myTransform.rotation.eulerAngles.z <= 180 && myTransform.rotation.eulerAngles.z > 46) {
                                Quaternion newRot = myTransform.rotation;
                                Vector3 rotAngles = newRot.eulerAngles;
                                rotAngles.z = 45f;
                                newRot.eulerAngles = rotAngles;
                                myTransform.rotation = newRot;
                                innerBase.rotation = anchorRotations;
                            } else if (myTransform.rotation.eulerAngles.z > 180 && myTransform.rotation.eulerAngles.z < 314) {
                                Quaternion newRot = myTransform.rotation;
                                Vector3 rotAngles = newRot.eulerAngles;
                                rotAngles.z = 315f;
                                newRot.eulerAngles = rotAngles;
                                myTransform.rotation = newRot;
                                innerBase.rotation = anchorRotations;
                            }
                        }
                        
                        // Picks the nearest collider on layer 8 within 40 units whose object is
                        // not named like this piece, and parents the piece to it, so the piece
                        // moves with that one until release.
                        nearColliders = Physics.OverlapSphere (myTransform.position, 40f, nearPieceLayerMask);
                        firstChosen = false;
                        if (nearColliders.Length > 0) {
                            nearestTransform = null;
                            foreach (Collider closeCollider in nearColliders) {
                                if (!firstChosen) {
                                    if (closeCollider.gameObject.name != gameObject.name) {
                                        nearestTransform = closeCollider.transform;
                                        firstChosen = true;
                                    }
                                } else if (closeCollider.gameObject.name != gameObject.name && Vector3.Distance (nearestTransform.position, myTransform.position) > Vector3.Distance (closeCollider.transform.position, myTransform.position)) {
                                    nearestTransform = closeCollider.transform;
                                }
                            }
                            if (nearestTransform != null) {
                                myTransform.parent = nearestTransform;
                            }
                        }
                        // A free piece rounds its rest angle to a multiple of 22.5 degrees,
                        // rounding down when the remainder is below 11. Example: 30 leaves 7.5 and
                        // becomes 22.5, and 35 leaves 12.5 and becomes 45.
                        if (myTransform.parent == null) {
                            float zRest = (origRot.eulerAngles.z) % 22.5f;
                            if (zRest > 0f) {
                                if (zRest < 11f) {
                                    float newZ = origRot.eulerAngles.z - zRest;
                                    Vector3 rotEulerAngles = origRot.eulerAngles;
                                    rotEulerAngles.z = newZ;
                                    origRot.eulerAngles = rotEulerAngles;
                                } else {
                                    float newZ = origRot.eulerAngles.z + (22.5f - zRest);
                                    Vector3 rotEulerAngles = origRot.eulerAngles;
                                    rotEulerAngles.z = newZ;
                                    origRot.eulerAngles = rotEulerAngles;
                                }
                                myTransform.rotation = origRot;
                            }
                            RotateAndFixIntoGrid ();
                        } else if (!isConnecting) {
                            if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl) || Input.GetKey (KeyCode.LeftCommand) || Input.GetKey (KeyCode.RightCommand)) {
                                FixObjectIntoGrid (1);
                            }
                        }
                        if (!isForeverDynamic) {
                            for (int i = 1; i <= innerAnchor.childCount; i++) {
                                iterCol = innerAnchor.Find ("Column" + i);
                                iterCol.rotation = anchorRotations;
                            }
                        }
                    }
                }
                // Undoes any physics drift of the obstacle while it is being dragged.
                myObstacle.localPosition = obstacleOrigPos;
                myObstacle.localRotation = obstacleOrigRot;
            }
        }
    }
    public virtual void ReleaseObject() {
        if (isSelected) {
            // First release of the near end. In the editor, the piece's box collider and selection
            // cube take the child's box bounds and the builder is enabled. The child is then
            // detached and its world position is appended to the name as "*x*y*z".
            if (isConnecting && childGO && isFirstRelease) {
                isFirstRelease = false;
                if (!isInGame) {
                    (GetComponent (typeof(BoxCollider)) as BoxCollider).center = (childGO.GetComponent (typeof(BoxCollider)) as BoxCollider).center;
                    (GetComponent (typeof(BoxCollider)) as BoxCollider).size = (childGO.GetComponent (typeof(BoxCollider)) as BoxCollider).size;
                    if (innerCube) {
                        innerCube.localPosition = (childGO.GetComponent (typeof(BoxCollider)) as BoxCollider).center;
                        innerCube.localScale = (childGO.GetComponent (typeof(BoxCollider)) as BoxCollider).size;
                        builder.enabled = true;
                    }
                }
                childGO.transform.parent = null;
                name += "*" + childGO.transform.position.x + "*" + childGO.transform.position.y + "*" + childGO.transform.position.z;
            }
            // For the far end, writes this end's position and the isDown flag onto the partner,
            // giving a name such as "Piece*120*5*0*1".
            if (isConnecting && parentGO) {
                if (string.IsNullOrEmpty (parentOrigName)) {
                    nameFields = parentGO.name.Split ("*"[0]);
                    parentOrigName = nameFields [0];
                    parentGO.name = parentOrigName + "*" + myTransform.position.x + "*" + myTransform.position.y + "*" + myTransform.position.z + "*" + (builder.isDown ? "1" : "0");
                } else {
                    parentGO.name = parentOrigName + "*" + myTransform.position.x + "*" + myTransform.position.y + "*" + myTransform.position.z + "*" + (builder.isDown ? "1" : "0");
                }
            } else if (isConnecting){
                nameFields = gameObject.name.Split("*"[0]);
                gameObject.name = nameFields[0] + "*" + nameFields[1] + "*" + nameFields[2] + "*" + nameFields[3] + "*" + (builder.isDown ? "1" : "0");
            }
            // Releasing over the bottom 90 pixels deletes the piece, but DestroyMe only acts if
            // the piece is in the selection list.
            if (Input.mousePosition.y < 90) {
                DestroyMe ();
            }
            // Commits the rest pose that Update restores on later frames. Clearing the parent ends
            // any snap to a nearby piece made during the drag.
            origRot = myTransform.rotation;
            GUISettingss.isObjectInstanced = false;
            origPos = myTransform.position;
            isMoving = false;
            myTransform.parent = null;
        }
    }
    /// <summary>
    /// Finds the first selection entry with this name, removes that entry and destroys the object.
    /// Nothing happens if no entry matches.
    /// </summary>
    public virtual void DestroyMe() {
        int listIndex = 0;
        bool isListed = false;
        foreach (GameObject selectedObject in GUISettingss.selectedObjects) {
            if (selectedObject.name == gameObject.name) {
                isListed = true;
                break;
            }
            listIndex++;
        }
        

        if (isListed) {
            GUISettingss.selectedObjects.RemoveAt (listIndex);
            Destroy (gameObject);
        }
    }
    /// <summary>
    /// Destroying either end of a connecting piece also destroys its partner object, if one is
    /// still present.
    /// </summary>
    public virtual void OnDestroy() {
        if (isConnecting && parentGO) {
            Destroy (parentGO);
        }
        if (isConnecting && childGO) {
            Destroy (childGO);
        }
    }
    /// <summary>
    /// Snaps a free piece to a 25-unit grid aligned with its own rotated axes. The position is
    /// rotated into the piece's frame, snapped while Ctrl or Cmd is held, and rotated back. It
    /// relies on the parent being null, so local and world positions are the same.
    /// </summary>
    public virtual void RotateAndFixIntoGrid() {
        myTransform.localPosition = RotateVector (myTransform.localPosition, origRot.eulerAngles.z);
        if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl) || Input.GetKey (KeyCode.LeftCommand) || Input.GetKey (KeyCode.RightCommand)) {
            FixObjectIntoGrid (25);
        }
        myTransform.localPosition = RotateVector (myTransform.localPosition, -origRot.eulerAngles.z);
    }
    /// <summary>
    /// Rounds each local axis to the nearest multiple of scale. C# % keeps the sign of the
    /// dividend. With scale 25: 30 becomes 25, 40 becomes 50, -30 becomes -25 and -40 becomes -50
    /// (diff -15, so x -= 25 - 15).
    /// </summary>
    public virtual void FixObjectIntoGrid(int scale) {
        float diffPosX = myTransform.localPosition.x % scale;
        float diffPosY = myTransform.localPosition.y % scale;
        if (diffPosX != 0) {
            Vector3 newLocalPos = myTransform.localPosition;
            if (Mathf.Abs (diffPosX) < scale * 0.5f) {
                if (myTransform.localPosition.x >= 0) {
                    newLocalPos.x -= diffPosX;
                } else {
                    newLocalPos.x -= diffPosX;
                }
            } else {
                if (myTransform.localPosition.x >= 0) {
                    newLocalPos.x += scale - diffPosX;
                } else {
                    newLocalPos.x -= scale + diffPosX;
                }
            }
            myTransform.localPosition = newLocalPos;
        }
        if (diffPosY != 0) {
            Vector3 newLocalPos = myTransform.localPosition;
            if (Mathf.Abs (diffPosY) < scale * 0.5f) {
                if (myTransform.localPosition.y >= 0) {
                    newLocalPos.y -= diffPosY;
                } else {
                    newLocalPos.y -= diffPosY;
                }
            } else {
                if (myTransform.localPosition.y >= 0) {
                    newLocalPos.y += scale - diffPosY;
                } else {
                    newLocalPos.y -= scale + diffPosY;
                }
            }
            myTransform.localPosition = newLocalPos;
        }
    }
    /// <summary>
    /// Rotates the xy part by -angle degrees and sets z to 0. Example: (1, 0) with 90 gives (0,
    /// -1). Applying +a and then -a returns the original xy, apart from rounding.
    /// </summary>
    public virtual Vector3 RotateVector(Vector3 vect, float angle) {
        return new Vector3 (vect.x * Mathf.Cos (Mathf.PI / 180 * angle) + vect.y * Mathf.Sin (Mathf.PI / 180 * angle), -vect.x * Mathf.Sin (Mathf.PI / 180 * angle) + vect.y * Mathf.Cos (Mathf.PI / 180 * angle), 0);
    }
}
