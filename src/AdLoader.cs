using UnityEngine;
using System.Collections;
using System.Linq;
using System.IO;

[System.Serializable]
public class AdLoader : MonoBehaviour
{
	string adurl;

	string adDirectory;
	string separator;
	Texture2D offTexture;


#if UNITY_ANDROID
	void  Start (){
	    if(Application.platform == RuntimePlatform.OSXEditor){
		    adDirectory = Application.dataPath.Substring(0 , Application.dataPath.Length - 7) + "/Ads";
		    if(!Directory.Exists(adDirectory))
		    {
		        Directory.CreateDirectory(adDirectory);
		    }
		}

	    if(Application.platform == RuntimePlatform.WindowsEditor){
		    adDirectory = Application.dataPath + "/Ads";
		    if(!Directory.Exists(adDirectory))
		    {
		        Directory.CreateDirectory(adDirectory);
		    }
		}
    	
	 	separator = "/";
	 	       	
	    if(Application.platform == RuntimePlatform.OSXPlayer)
	    {
		    adDirectory = Application.dataPath + "/Ads";
		    if(!Directory.Exists(adDirectory))
		    {
		        Directory.CreateDirectory(adDirectory);
		    }
		}
	    if(Application.platform==RuntimePlatform.IPhonePlayer)
	    {
		    adDirectory = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),"Documents") + "/Motorbike/Ads";
		    if(!Directory.Exists(adDirectory))
		    {
		        Directory.CreateDirectory(adDirectory);
		    }
		}
	    if(Application.platform==RuntimePlatform.WindowsPlayer)
	    {
		    adDirectory = Application.dataPath + "/Ads";
		    if(!Directory.Exists(adDirectory))
		    {
		        Directory.CreateDirectory(adDirectory);
		        File.SetAttributes (adDirectory, File.GetAttributes (adDirectory) | FileAttributes.Hidden);
		    }
		}

	    if(Application.platform==RuntimePlatform.Android)
	    {
		    adDirectory = Application.persistentDataPath + "/Ads";
		    if(!Directory.Exists(adDirectory))
		    {
		        Directory.CreateDirectory(adDirectory);
		    }
		}
		
		StartCoroutine(LoadAd());
	}

	public IEnumerator LoadAd () {
	    WWW request = new WWW("http://www.studiogames.example/Motorbike/Ads/adsurl.txt");
	    
	    string adsDir = null;
	    yield return request;
	    if (!string.IsNullOrEmpty(request.error) || request.text.Contains("</")) {
	        StartCoroutine(LoadLocalImage());
	    	yield break;
	    }
	    
	    adsDir = request.text;
	    
	    request = new WWW(adsDir + "ads.txt");
	 
	    yield return request;

	    if (!string.IsNullOrEmpty(request.error) || request.text.Contains("</")) {
	        StartCoroutine(LoadLocalImage());
	    	yield break;
	    }

	    if(Application.platform!=RuntimePlatform.OSXDashboardPlayer)
	    {
	    	File.WriteAllBytes(adDirectory + separator + "ads.txt",request.bytes);
		    if (Application.platform == RuntimePlatform.IPhonePlayer)
		    	FileModifier.AddNoBackup(adDirectory + separator + "ads.txt");
	    }
	    
	    string adstext = request.text;
	    
	    string[] adsEntries = adstext.Split("\n"[0]);
	    string aLine = adsEntries[UnityEngine.Random.Range(0,adsEntries.Length)];
	    string[] adValues = aLine.Split("|"[0]);
	    if (adValues.Length < 2) {
	        StartCoroutine(LoadLocalImage());
	    	yield break;
	    }
	    string AdImage = adValues[0];
	    if (string.IsNullOrEmpty(AdImage) || AdImage.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || AdImage != Path.GetFileName(AdImage) || AdImage == "." || AdImage == "..") {
	        StartCoroutine(LoadLocalImage());
	    	yield break;
	    }
	    adurl = adValues[1];
	    
	    	
	    if(File.Exists((adDirectory + separator + AdImage)))
	    {
	        request = new WWW("file://"+adDirectory + separator + AdImage);
		 
		    yield return request;
		 
		    if (!string.IsNullOrEmpty(request.error)){
		        yield break;
		    }
		
		    renderer.materials[1].mainTexture = request.texture;
	    }
	    else
	    {
		    request = new WWW("http://www.studiogames.example/Motorbike/Ads/"+ AdImage);

		    yield return request;
		 
		    if (!string.IsNullOrEmpty(request.error) || request.text.Contains("<HEAD>") || request.text.Contains("<head>")) {
		        StartCoroutine(LoadLocalImage());
		    	yield break;
		    }
		    
		    File.WriteAllBytes(adDirectory + separator + AdImage,request.bytes);
		    if (Application.platform == RuntimePlatform.IPhonePlayer)
		    	FileModifier.AddNoBackup(adDirectory + separator + AdImage);
		    
		    renderer.materials[1].mainTexture = request.texture;
	    }
	}
	
	public IEnumerator LoadLocalImage()
	{
		string[] files = Directory.GetFiles(adDirectory,"*.jpg");
		if (files.Length < 1)
			yield break;
		    
		for(var i=0;i<files.Length;i++)
		{
			files[i] = files[i].Replace("\\","/");
			files[i] = files[i].Substring(files[i].LastIndexOf("/")+1);
		}    
		string AdImage = files[UnityEngine.Random.Range(0,files.Length)];
		if(File.Exists((adDirectory + separator + AdImage)))
	    {
	        WWW request = new WWW("file://" + adDirectory + separator + AdImage);

		    yield return request;

		    if (!string.IsNullOrEmpty(request.error)){
		        yield break;
		    }
		
		    renderer.materials[1].mainTexture = request.texture;
	    }
	}
#endif
}
