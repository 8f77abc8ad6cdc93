/*
 * Loads the model asset bundle and thumbnail texture for the DetailsInfo given at construction.
 * Each comes from the local copy under persistentDataPath when one exists, otherwise from the
 * remote image root, and the result is stored on DetailsInfo before the callback runs.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;
public class ModelLoader :MonoBehaviour
{
	private DetailsInfo getDetail;

	public ModelLoader(DetailsInfo product)
	{
		this.getDetail = product;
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
	 * model  load
	 */
	public  IEnumerator loadGoodModel(ModelsLoaderDelegate callback)
	{

		string url = getUrlToLocal (getDetail.fbx_file_id);

		// Cached by URL with version 1, so a changed bundle at the same URL is not fetched again.
		WWW www = WWW.LoadFromCacheOrDownload (url,1);
		yield return www;  
		if (www.isDone && www.error == null)
		{  
			// The main asset is instantiated hidden, and Unload(false) frees the bundle while the
			// instance keeps its assets.
			GameObject goodModel = Instantiate (www.assetBundle.mainAsset) as GameObject;
			getDetail.model = goodModel;
			goodModel.SetActive (false);
			www.assetBundle.Unload (false);
			www.Dispose();
			www = null;

			callback ();
		}else{
			// 模型下载失败：以空物体占位，其余模型与材质照常加载
			getDetail.model = new GameObject (getDetail.fbx_file_id.Replace ("/","_"), typeof(MeshRenderer));
			getDetail.model.SetActive (false);
			www.Dispose();
			callback ();
		}

	}

	/**
	 * thumb image  load
	 */
	public  IEnumerator loadGoodThumb(SpecInfo spec, ThumbsLoaderDelegate callback)
	{
		string url = getUrlToLocal (getDetail.thumb_file_id);
		WWW www = new WWW(url);  
		yield return www;  
		if (www.isDone && www.error == null)
		{  
			getDetail.thumbImage = www.texture;

			www.Dispose();
			www = null;
			Resources.UnloadUnusedAssets ();   
			// Unlike the model callback, this callback runs only on success.
			callback (spec);
		}else{
			www.Dispose();
		}
	}

}
