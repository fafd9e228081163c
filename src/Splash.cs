/*
 * Installs the bundled tracks and then fills the track name lists in GUISettingss. Start writes
 * each missing track file into the track directory, yielding a frame after each write.
 * GetTrackLists then waits for the downloader's list and copies the online, custom and built-in
 * names; copyDone turns true only after all the lists are set.
 */
using UnityEngine;
using System.Collections;
using System.IO;

[System.Serializable]
public class Splash : MonoBehaviour
{
    public TextAsset[] tracks;
    [System.NonSerialized]
    public static bool copyDone;
	
    public IEnumerator Start ()
    {
        copyDone = false;
	    Track iTrack = new Track();
		if (!Directory.Exists(iTrack.GetDirectoryPath()))
		{
		    Directory.CreateDirectory(iTrack.GetDirectoryPath());   
		}else{
			string[] trackFiles = Directory.GetFiles(iTrack.GetDirectoryPath(),"*.trk");
			// Fewer .trk files than bundled assets means an incomplete install, so the whole
			// directory is wiped and recreated before copying.
			if(trackFiles.Length < tracks.Length)
	        {
	            //incompleted tracks
	            Directory.Delete(iTrack.GetDirectoryPath(),true);
		        Directory.CreateDirectory(iTrack.GetDirectoryPath());
		    }
		}
		for(var i=0; i < tracks.Length; i++)
		{
		    if(!File.Exists(iTrack.GetDirectoryPath() + "/" + tracks[i].name + ".trk"))
		    {
		        File.WriteAllBytes(iTrack.GetDirectoryPath() + "/" + tracks[i].name + ".trk",tracks [i].bytes);
		        if (Application.platform == RuntimePlatform.IPhonePlayer)
		        	FileModifier.AddNoBackup(iTrack.GetDirectoryPath() + "/" + tracks[i].name + ".trk");
		        yield return null;
		    }
		}
		StartCoroutine(GetTrackLists());
	}

    public IEnumerator GetTrackLists()
    {
    	while(!TrackDownloader.GetInstance().isListLoaded)
    	    yield return new WaitForSeconds(0.15f);
		GUISettingss.onlineTrackList = TrackRepository.Instance.TrackList;
		string[] trackList = TrackRepository.Instance.GetCustomTrackList();
		GUISettingss.customTrackList = new string[trackList.Length];
		for(var i=0; i < trackList.Length; i++)
		    GUISettingss.customTrackList[i] = trackList[i].Replace("_"," ");
		trackList = TrackRepository.Instance.GetTrackList();
		GUISettingss.trackList = new string[trackList.Length];
		for(var j=0; j < trackList.Length; j++)
		    GUISettingss.trackList[j] = trackList[j].Replace("_"," ");
    	copyDone = true;
    }
}
