/*
 * Loads a logo texture for a model and sets it as the model's _UV2Tex material texture.
 * getUrlToLocal picks the cached copy under persistentDataPath when one exists and the remote
 * image root otherwise. A failed load leaves the material unchanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
public class LogoLoader
{
	public string getUrlToLocal(string url)
	{
		string urlTemp = null;
		string imgname = url.Replace ("/","_");
		string imgPath =  Application.persistentDataPath+"/"+imgname;
		if(System.IO.File.Exists(imgPath)){
			urlTemp = "file:///"+Application.persistentDataPath+"/"+imgname; 

		}else{
			urlTemp = "http://images.example/api/image/"+url;
		}
		return urlTemp;
	}
	public IEnumerator LoadLogoMaterial(string urls, GameObject model)
	{
		string url = getUrlToLocal (urls);
		WWW www = new WWW(url);  
		yield return www;
		if (www.isDone && www.error == null)
		{  
			Texture tex = www.texture;
			model.GetComponent<Renderer> ().material.SetTexture ("_UV2Tex", tex);
			www.Dispose();
			www = null;   
			Resources.UnloadUnusedAssets ();    
		}else{
			www.Dispose();
		}
	}
}
