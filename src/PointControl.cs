/*
 * Controls a draggable point handle that moves only vertically. On grab it records its screen
 * position and depth. Dragging keeps that screen x and depth and follows the pointer's y, clamped
 * to ±maxCubeHeight. Grabbing clears GUISettingss.isLineEdit and release sets it again, so the
 * line-drawing pencil stops while a point is held. Touch input is routed into the same mouse
 * handlers: one touch that begins on this collider grabs, moving drags, and ending or cancelling
 * releases. Nothing changes once the line has ended.
 */
using UnityEngine;

[System.Serializable]
public class PointControl : MonoBehaviour {

	private Vector3 screenSpace;
	private Vector3 pointVect;
	
	private Transform closedGlove;
	
	private bool isGrabbing=false;
	private Vector3 origSize;
	private BoxCollider myCollider;
	
	private Transform myTransform;	
	private	Camera mainCamera;
	
	// Use this for initialization
	public void Start () {
		mainCamera = Camera.main;
		myTransform=transform;
		
		closedGlove = myTransform.Find("Glove_Closed");
		
		myCollider = (GetComponent(typeof(BoxCollider))) as BoxCollider;
		origSize = myCollider.size;
		
	}
	
	// Update is called once per frame
	public void Update () {
		if (GUISettingss.lineEnded)  closedGlove.renderer.enabled=false;
		
		// The box collider becomes a unit cube whenever a skybox is set, and its original size
		// otherwise.
		myCollider.size = (RenderSettings.skybox!=null)? Vector3.one : origSize;
		
		if (Input.touchCount ==1)
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
	        RaycastHit hit = new RaycastHit();
		
		
		
		
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				// The ray reaches 10000 units and must hit this object's own transform; the drag
				// call places the point at once on touch-down.
				if (Physics.Raycast (ray, out hit, 10000) && hit.transform == transform)
				{
					OnMouseDown();
					OnMouseDrag();
				}
			}
		
			if (Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				if (isGrabbing) OnMouseDrag();
			}
		
		
			if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
			{
				if (isGrabbing)
					OnMouseUp();
			}
		
		}
		
		// With no touches active, any grab still in progress is released here.
		if (Input.touchCount ==0)
			if (isGrabbing)
				OnMouseUp();
	}
	
	
	public void OnMouseOver()
	{
		
		if (!isGrabbing && !GUISettingss.lineEnded) closedGlove.renderer.enabled =false;
	}
	public void OnMouseExit()
	{
		if (!isGrabbing && !GUISettingss.lineEnded) closedGlove.renderer.enabled =false;
	}
	
	public void OnMouseDown()
	{
		if (!GUISettingss.lineEnded)
		{
			// The captured screen x and z stay fixed for the whole drag.
			screenSpace = mainCamera.WorldToScreenPoint(myTransform.position);
			GUISettingss.isLineEdit=false;
			
			closedGlove.renderer.enabled =true;
			isGrabbing=true;
			
		}
	}
	
	public void OnMouseDrag(){
		
		if (!GUISettingss.lineEnded)
		{
			
			pointVect =  mainCamera.ScreenToWorldPoint(new Vector3(screenSpace.x, Input.mousePosition.y, screenSpace.z));
			// With maxCubeHeight 50, y 30 moves the point fully, y 70 becomes 50 and y -70 becomes
			// -50. Clamped cases keep the current x and z rather than the new ones.
			if((pointVect.y<=GUISettingss.maxCubeHeight &&  pointVect.y>=0)  || (pointVect.y>=-GUISettingss.maxCubeHeight &&  pointVect.y < 0))
		 		transform.position=pointVect;
		 	else if(pointVect.y>GUISettingss.maxCubeHeight &&  pointVect.y>=0)
		 	{
				transform.position =  new Vector3(transform.position.x, GUISettingss.maxCubeHeight, transform.position.z);
		 	}else if(pointVect.y<-GUISettingss.maxCubeHeight &&  pointVect.y<0)
		 	{
		 		transform.position =  new Vector3(transform.position.x, -GUISettingss.maxCubeHeight, transform.position.z);
		 	}
			
			
		}
	}
	
	public void OnMouseUp(){
		if (!GUISettingss.lineEnded)
		{
			isGrabbing=false;
			GUISettingss.isLineEdit=true;
			closedGlove.renderer.enabled =false;
		}
	}

}
