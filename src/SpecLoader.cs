/*
 * Loads a spec's thumbnail texture and stores it on the SpecInfo given at construction. A cached
 * copy in persistentDataPath is used when present, otherwise the remote image root.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System;
public class SpecLoader
{
	private SpecInfo getSpec;

	public SpecLoader(SpecInfo product)
	{
		this.getSpec = product;
	}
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
	/**
	 * thumb image  load
	 */
	public  IEnumerator loadSpecThumb(SpecInfo spec, ThumbLoaderDelegate callback)
	{
		string url = getUrlToLocal (getSpec.thumb_file_id);
		WWW www = new WWW(url);  
		yield return www;  
		if (www.isDone && www.error == null)
		{  
			getSpec.thumbImage = www.texture;

			www.Dispose();
			www = null;
			Resources.UnloadUnusedAssets ();   
			// The callback receives the spec argument, not the stored one, and runs only when the
			// load succeeds.
			callback (spec);
		}else{
			www.Dispose();
		}
	}

}
