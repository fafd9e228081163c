/*
 * Spans a chain of plank copies between pointA and pointB while play has not started, hinging each
 * plank to the one before it and the two ends to the rigidbodies of the points' parents. Update
 * measures the span each frame, turns both parents to face along it and starts ReBuild when the
 * plank count or isDown changes. ReBuild removes the old planks, waits a frame and calls
 * BuildBridge, while ForceBuild does the same work at once. The planks array, canBuild and the
 * prev fields are the state these methods share.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class BridgeBuilder : MonoBehaviour
{
	public Transform pointA;
	public Transform pointB;
	public Transform anchorA;
	public Transform anchorB;
	public GameObject refPlank;
	public bool isDown = true;
	/// <summary>
	/// Holds the current planks; BuildBridge fills it and DestroyBridge empties it, so each build
	/// starts from an empty list.
	/// </summary>
	private UnityScript.Lang.Array planks;
	private HingeJoint hJoint;
	private GameObject intPlank;
	private Transform parentA;
	private Transform parentB;
	private Transform myTransform;
	private Vector3 dirVect;
	private Vector3 stepVect;
	private float bridgeWidth = 0.3f;
	private float maxBreakDistence;
	private float pAngle;
	private int bridgeDetail;
	private int prevDetail;
	private int i;
	private bool hasErasedBridge;
	private bool canBuild;
	private bool prevDown = true;
	
	public virtual void Start ()
	{
		Prepare();
	}

	public virtual void Prepare ()
	{
		myTransform = transform;
		planks = new UnityScript.Lang.Array();
		parentA = pointA.parent;
		parentB = pointB.parent;
		// The anchors go under the points' parents so they turn with them when Update rotates
		// those parents.
		anchorA.parent = parentA;
		anchorB.parent = parentB;
		canBuild = true;
	}

	public virtual void Update ()
	{
		if(GUISettingss.isPlayStarted){
			return;
		}
		dirVect = pointB.position - pointA.position;
		// One step per whole 51.5 units of span: a span of 206 gives 4 steps and BuildBridge then
		// places 5 planks, while a span under 51.5 gives 0 and nothing is built.
		bridgeDetail = Mathf.FloorToInt(dirVect.magnitude / 51.5f);
		if(canBuild)
			if(prevDetail != bridgeDetail || prevDown != isDown){
				StartCoroutine(ReBuild());
			}
		// Span angle in the x-y plane in degrees, as the Atan2(0,1) term is zero; a span of (100,
		// 100) gives 45, which tilts the two parents in opposite senses.
		pAngle = Mathf.Rad2Deg * (Mathf.Atan2(dirVect.y, dirVect.x) - Mathf.Atan2(0,1));
		parentA.rotation = Quaternion.Euler(-pAngle, 90, 0);
		parentB.rotation = Quaternion.Euler(pAngle, 270, 180);
	}
	
	public virtual IEnumerator ReBuild (){
		// canBuild stays false until the build ends so Update cannot start a second coroutine
		// meanwhile, and the prev values are stored first so the change that started this one is
		// not seen again.
		canBuild = false;
		prevDetail = bridgeDetail;
		prevDown = isDown;
		DestroyBridge();
		// Unity destroys objects at the end of the frame, so the wait lets the old planks go
		// before the new ones are made.
		yield return null;
		BuildBridge();
		canBuild = true;
	}

	/// <summary>
	/// Builds immediately without the one-frame wait, recomputing the span and parent rotations
	/// itself because Update may not have run. A bridge already built is taken away first.
	/// </summary>
	public virtual void ForceBuild ()
	{	
		if(planks != null)
			DestroyBridge();
		Prepare();
		dirVect = pointB.position - pointA.position;
		bridgeDetail = Mathf.FloorToInt(dirVect.magnitude / 51.5f);
		pAngle = Mathf.Rad2Deg * (Mathf.Atan2(dirVect.y, dirVect.x) - Mathf.Atan2(0,1));
		parentA.rotation = Quaternion.Euler(-pAngle, 90, 0);
		parentB.rotation = Quaternion.Euler(pAngle, 270, 180);
		
		BuildBridge();
	}

	public virtual void BuildBridge ()
	{
		if(bridgeDetail < 1)
			return;
		// Each plank is first set an equal step along the span from pointA, then parented to
		// pointA and aimed at pointB; its local pose is overwritten below.
		stepVect = dirVect / bridgeDetail;
		i = 0;
		while(i < (bridgeDetail+1)){
			planks[i] = (GameObject)Instantiate(refPlank, Vector3.zero, Quaternion.identity);
			((GameObject)planks[i]).transform.position = pointA.position + stepVect * i + new Vector3(0, 0.025f, 0);
			((GameObject)planks[i]).transform.parent = pointA;
			((GameObject)planks[i]).transform.LookAt(pointB);
			if(i == 0){
				Vector3 plankAngles = ((GameObject)planks[i]).transform.localRotation.eulerAngles;
				plankAngles.x = plankAngles.x + (60 * (!isDown? -1 : 1));
				((GameObject)planks[i]).transform.localRotation = Quaternion.Euler(plankAngles);
			}else{	
				Vector3 plankPos = ((GameObject)planks[i]).transform.localPosition;
				// Planks after the first sit 1.05 apart from local x 0.55, so plank 3 lands at
				// 0.55 + 1.05 * 2 = 2.65; isDown sets the sign of both the y offset and the first
				// plank's 60 degree tilt.
				if(i == 1)
					plankPos.x = 0.55f;
				else
					plankPos.x = 0.55f + 1.05f * (i - 1);
				plankPos.y = -0.866f * (!isDown? -1 : 1);
				((GameObject)planks[i]).transform.localPosition = plankPos;
				(((GameObject)planks[i])).transform.localRotation = Quaternion.Euler(0, 90, 0);
			}
			if(i == bridgeDetail)
				(((GameObject)planks[i])).transform.LookAt(pointB);
			hJoint = (HingeJoint)((GameObject)planks[i]).AddComponent(typeof(HingeJoint));
			hJoint.anchor = new Vector3(0, -0.025f, -0.025f);
			// Each hinge ties a plank to the one made before it, and the first to parentA's
			// rigidbody, so planks must be made in order.
			if(i == 0)
				hJoint.connectedBody = parentA.rigidbody;
			else
				hJoint.connectedBody = ((GameObject)planks[i - 1]).rigidbody;
			i++;
		}
		if(planks.length > 0){
			// The last plank gets a second hinge at its far end, tied to parentB, which closes the
			// chain.
			hJoint = (HingeJoint)((GameObject)planks[planks.length - 1]).AddComponent(typeof(HingeJoint));
			hJoint.anchor = new Vector3(0, -0.025f, 1);
			hJoint.connectedBody = parentB.rigidbody;
		}
	}

	public virtual void DestroyBridge ()
	{
		i = 0;
		while(i < planks.length){
			Destroy(planks[i] as GameObject);
			i++;
		}
		planks.Clear();
	}

	public virtual void Main ()
	{
	}
}
