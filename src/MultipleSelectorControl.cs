/*
 * Lets several selected objects be dragged as one: while more than one object is selected, this
 * object gets a BoxCollider, becomes the parent of each selected object and follows the mouse,
 * carrying them with it. When the selection count changes it recentres itself on the mean x and y
 * of the selection and resizes the box to cover them. When the selection drops to one or none the
 * box is removed. Drags start only after the button has been held over a second and stay inside
 * height and width limits from GUISettingss.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class MultipleSelectorControl : MonoBehaviour
{
	private bool canMove;
	private bool hasCollider;
	private BoxCollider myCollider;
	private float farX;
	private float farY;
	private GameObject subObject;
	private int prevSize;
	private bool canMoveMe;
	private float timer;
	private float offsetTime;
	private Vector3 screenSpace;
	private Vector3 pointVect;
	private Vector3 positionSum;
	private Vector3 offsetVect;
	private Transform myTransform;
	
	public virtual void Start ()
	{
		myTransform = transform;
	}	
	
	public virtual void Update ()
	{
		canMove = GUISettingss.selectedObjects.length > 1;
		if(canMove){
			if(!hasCollider){
				hasCollider = true;
				myCollider = (BoxCollider)gameObject.AddComponent(typeof(BoxCollider));
			}
			foreach(object selectedItem in GUISettingss.selectedObjects)
				(selectedItem as GameObject).transform.parent = myTransform;
			if(GUISettingss.selectedObjects.length != prevSize){
				farX = (GUISettingss.selectedObjects[0] as GameObject).transform.position.x;
				farY = (GUISettingss.selectedObjects[0] as GameObject).transform.position.y;
				// farX and farY first take the largest x and y, minX and minY the smallest.
				float minX = farX;
				float minY = farY;
				positionSum = Vector3.zero;
				foreach(object selectedItem in GUISettingss.selectedObjects){
					GameObject selectedObject = selectedItem as GameObject;
					// Children are released before the centre moves so the move does not carry
					// them; the next frame parents them again.
					selectedObject.transform.parent = null;
					if(farX < selectedObject.transform.position.x)
						farX = selectedObject.transform.position.x;
					if(minX > selectedObject.transform.position.x)
						minX = selectedObject.transform.position.x;
					if(farY < selectedObject.transform.position.y)
						farY = selectedObject.transform.position.y;
					if(minY > selectedObject.transform.position.y)
						minY = selectedObject.transform.position.y;
					positionSum.x += selectedObject.transform.position.x;
					positionSum.y += selectedObject.transform.position.y;
				}
				Vector3 centerPos = myTransform.position;
				centerPos.x = positionSum.x / GUISettingss.selectedObjects.length;
				centerPos.y = positionSum.y / GUISettingss.selectedObjects.length;
				myTransform.position = centerPos;
				Vector3 boxSize = myCollider.size;
				// The box covers the farther extreme on each axis, mirrored: x at 0, 100 and 400
				// gives a centre of 166.7, the far side is 233.3 away against 166.7, so the width
				// is 466.7, then raised to the 600 minimum.
				if(transform.position.x - minX > farX - transform.position.x)
					farX = minX;
				if(transform.position.y - minY > farY - transform.position.y)
					farY = minY;
				boxSize.x = Mathf.Abs(farX - transform.position.x) * 2;
				boxSize.y = Mathf.Abs(farY - transform.position.y) * 2;
				myCollider.size = boxSize;
				subObject = null;
				boxSize = myCollider.size;
				if(boxSize.x < 600)
					boxSize.x = 600;
				if(boxSize.y < 600)
					boxSize.y = 600;
				myCollider.size = boxSize;
				prevSize = GUISettingss.selectedObjects.length;
			}
			Vector3 depthSize = myCollider.size;
			// The depth is set again every frame, so pressing or releasing Shift takes effect
			// mid-selection.
			if(Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
				depthSize.z = 1;
			else
				depthSize.z = 300;
			myCollider.size = depthSize;
		}else{
			if(hasCollider){
				hasCollider = false;
				Destroy(myCollider);
				prevSize = 0;
			}
		}
	}

	public virtual void OnMouseDown ()
	{
		screenSpace = Camera.main.WorldToScreenPoint(myTransform.position);
		// The grab offset is kept so the group moves with the cursor without its centre jumping to
		// it.
		offsetVect = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z)) - myTransform.position;
		canMoveMe = false;
		offsetTime = Time.time;
	}

	public virtual void OnMouseDrag ()
	{
		if(!canMoveMe){
			timer = Time.time - offsetTime;
			// With the button held 1.5 s, 1.5 % 60 is over 1 and moving starts; once set,
			// canMoveMe stays true until the next press.
			if(timer % 60 > 1)
				canMoveMe = true;
		}else{
			pointVect = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z)) - offsetVect;
			pointVect.z = 0f;
			Vector3 dragPos = myTransform.position;
			if(((pointVect.y <= GUISettingss.maxCubeHeight) && pointVect.y >= 0) || ((pointVect.y >= -GUISettingss.maxCubeHeight) && pointVect.y < 0))
				dragPos.y = pointVect.y;
			else if(pointVect.y > GUISettingss.maxCubeHeight && pointVect.y >= 0){
				dragPos.y = GUISettingss.maxCubeHeight;
				pointVect.y = GUISettingss.maxCubeHeight;
			}else if(pointVect.y < -GUISettingss.maxCubeHeight && pointVect.y < 0){
				dragPos.y = -GUISettingss.maxCubeHeight;
				pointVect.y = -GUISettingss.maxCubeHeight;
			}
			// x is held within limCamPosX - 500 of zero, so with limCamPosX 3000 a drag to 2800
			// stops at 2500; y is held to maxCubeHeight the same way, and z never changes.
			if(((pointVect.x <= GUISettingss.limCamPosX - 500) && pointVect.x >= 0) || ((pointVect.x >= -GUISettingss.limCamPosX + 500) && pointVect.x < 0))
				dragPos.x = pointVect.x;
			else if(pointVect.x > GUISettingss.limCamPosX - 500 && pointVect.x >= 0){
				dragPos.x = GUISettingss.limCamPosX - 500;
				pointVect.x = GUISettingss.limCamPosX - 500;
			}else if(pointVect.x < -GUISettingss.limCamPosX + 500 && pointVect.x < 0){
				dragPos.x = -GUISettingss.limCamPosX + 500;
				pointVect.x = -GUISettingss.limCamPosX + 500;
			}
			myTransform.position = dragPos;
		}
	}

	public virtual void OnMouseUp ()
	{
	}

	public virtual void Main ()
	{
	}
}
