/*
 * Loads images for the MaterialsInfo given at construction. getUrlToLocal picks a cached file
 * under persistentDataPath when one exists and the remote image root otherwise.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System;
public class MaterialsLoader
{
	private MaterialsInfo getMaterial;

	public MaterialsLoader(MaterialsInfo product)
	{
		this.getMaterial = product;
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

	public IEnumerator loadGoodMaterial(MaterialsLoaderDelegate callback)
	{
		yield return null;
		// Waits one frame, then sets an empty 0x0 texture instead of loading anything.
		getMaterial.materialImage = new Texture2D (0, 0);
		callback ();
	}

	/**
	 * thumb image  load
	 */
	public  IEnumerator loadGoodThumb(SpecInfo spec, ThumbLoaderDelegate callback)
	{
		string url = getUrlToLocal (getMaterial.thumb_file_id);
		WWW www = new WWW(url);  
		yield return www;  
		if (www.isDone && www.error == null)
		{  
			getMaterial.thumbImage = www.texture;

			www.Dispose();
			www = null;
			Resources.UnloadUnusedAssets ();   
			// The callback runs only after a successful load; on error it is never called.
			callback (spec);
		}else{
			www.Dispose();
			Debug.Log("error");
		}
	}
}
