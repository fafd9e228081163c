/*
 * Turns both collider sets off and then one back on: the new set for custom tracks, the old set
 * for original ones, and otherwise the new set when the number leading the track name is at least
 * numLimitOnline.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class ColliderSwitcher : MonoBehaviour
{
	public GameObject colliderOld;
	public GameObject colliderNew;
	public string childGenName;
	public int numLimitOnline;
	private int i;

	public virtual void Start ()
	{
		ChangeChildren(colliderOld.transform, false);
		ChangeChildren(colliderNew.transform, false);
		if(GUISettingss.trackType == Track.CUSTOM_TYPE)
			ChangeChildren(colliderNew.transform, true);
		else if(GUISettingss.trackType == Track.ORIGINAL_TYPE)
			ChangeChildren(colliderOld.transform, true);
		else{
			// A track name without a leading number throws, and the catch then takes the new set,
			// as for custom tracks.
			string[] nameWords = GUISettingss.trackName.Split(' ');
			try{
				int trackNumber = UnityBuiltins.parseInt(nameWords[0]);
				// With numLimitOnline 10, a track named "12 Hills" takes the new set and "3 Hills"
				// the old one.
				if(trackNumber >= numLimitOnline){
					ChangeChildren(colliderNew.transform, true);
				}else{
					ChangeChildren(colliderOld.transform, true);
				}
			}catch(Exception){
				ChangeChildren(colliderNew.transform, true);
			}
		}
	}

	public virtual void ChangeChildren (Transform trs, bool active)
	{
		trs.gameObject.active = active;
		i = 1;
		// Children are looked up by name as childGenName plus 1 up to childCount, so they must be
		// named that way.
		while(i <= trs.childCount){
			trs.Find(this.childGenName + i.ToString()).gameObject.active = active;
			i++;
		}
	}

	public virtual void Main ()
	{
	}
}
