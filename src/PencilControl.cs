/*
 * Moves a pencil cursor that follows the mouse while a line is being drawn. The pencil eases
 * toward the mouse at the screen depth it had at start. The blueprint is pinned to its original
 * position every frame. Within 100 units in x of the start or end marker, the pencil is swapped
 * for an open glove, which EvalOnPin places and turns. Whenever a load, save, help or new-version
 * flag is set, or the mouse is in the bottom 90 or top 30 pixels, both pencil and glove are
 * hidden. When line editing is off or the line is finished, the cursor is pushed far back in z and
 * hidden.
 */
using UnityEngine;

[System.Serializable]
public class PencilControl : MonoBehaviour {

	public float lerpFactor;
	public GameObject blueprint;
	
	
	private Vector3 screenSpace;
	private Vector3 newLoc;
	private Vector3 bluePrintOrigPos;
		
	
	private Transform openGlove;
	private Transform pencil;
	
	private Transform myTransform;	
	private Camera mainCamera;

	private GameObject startPoint;
	private GameObject endPoint;
	
	private float timer=0;
	private float offsetTime=0;
		
	// Use this for initialization
	public void Start () {
		mainCamera = Camera.main;
		myTransform= transform;
		// Only the z of this screen point is used, fixing the drawing depth at its starting value.
		screenSpace = mainCamera.WorldToScreenPoint(myTransform.position);
		
		bluePrintOrigPos=blueprint.transform.position;
		
		pencil = myTransform.Find("Pencil");
		
		pencil.renderer.enabled=true;
		
		
		openGlove=myTransform.Find("Glove_Open");
		openGlove.renderer.enabled=false;
		
		startPoint=GameObject.Find("StartPoint");
		endPoint = GameObject.Find("EndPoint");
		
	}
	
	// Update is called once per frame
	public void Update () {
		
		if (GUISettingss.isLineEdit && !GUISettingss.lineEnded)
		{
			
		
			newLoc =  mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z));
			// Covers lerpFactor*deltaTime of the remaining gap each frame: lerpFactor 10 at 60 fps
			// closes about a sixth. Lerp clamps the factor at 1, so a large value snaps.
			myTransform.position=Vector3.Lerp(myTransform.position, newLoc, lerpFactor*Time.deltaTime);
			
			blueprint.transform.position=bluePrintOrigPos;
			
			if (myTransform.position.x<startPoint.transform.position.x+100)
			{
				// Near the start marker the glove sits at +0.667 local x facing 180 degrees; near
				// the end marker it sits at -0.667 facing 220.
				EvalOnPin(0.6666667f, new Vector3(90,180,0));
			}else if (myTransform.position.x>endPoint.transform.position.x-100)
			{
				EvalOnPin(-0.6666667f, new Vector3(90,220,0));
			}else
			{
				if (GUISettingss.isLoading || GUISettingss.isSaving ||GUISettingss.isHelping ||GUISettingss.isTrackOfNewVersion || Input.mousePosition.y < 90 || Input.mousePosition.y > Screen.height-30)
				{
					pencil.renderer.enabled=false;
					openGlove.renderer.enabled=false;
				}else
				{
					pencil.renderer.enabled=true;
					openGlove.renderer.enabled=false;
				}
				
			}
			
		}else
		{
			// Keeps x and y but sends z to -50000, out of the drawing plane.
			myTransform.position=new Vector3(myTransform.position.x, myTransform.position.y, -50000);
			pencil.renderer.enabled=false;
			openGlove.renderer.enabled=false;
		}
		
		
		
	}
	
	
	public void EvalOnPin(float moveLocal, Vector3 rotate)
	{
		
		if (GUISettingss.isLoading || GUISettingss.isSaving ||GUISettingss.isHelping ||GUISettingss.isTrackOfNewVersion || Input.mousePosition.y < 90 || Input.mousePosition.y > Screen.height-30)
		{
			pencil.renderer.enabled=false;
			openGlove.renderer.enabled=false;
			return;
		}
			
		pencil.renderer.enabled=false;
		
		openGlove.renderer.enabled=true;
		
		// Sets only the glove's local x, then replaces its whole world rotation with the given
		// Euler angles.
		Vector3 vect= openGlove.localPosition;
		vect.x=moveLocal;
		openGlove.localPosition=vect;
		
		vect=rotate;
		Quaternion rot=openGlove.rotation;
		rot.eulerAngles=vect;
		openGlove.rotation=rot;
		
	}
	
}
