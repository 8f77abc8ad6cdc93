/*
 * Downloads the files a page needs into Application.persistentDataPath, one at a time, and then
 * calls back to that page. Each jsonToLoadResources entry stores its JSON, sets a page flag and
 * fills the shared queue through its builder. reDoAsset then alternates with the downloadAsset
 * coroutine, advancing dicIndex until it passes quenes_length. finishLoad then notifies whichever
 * flagged page is waiting. All entries share one queue, index and length, so a new entry call
 * clears and replaces them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using LitJson;
using UnityEngine;

public class DownLoad : MonoBehaviour
{
	public static DownLoad store;
	private string webroot = "http://images.example/api/image/";
	private int count = 0;

	private JsonData home_jsons_copy;
	private JsonData detial_jsons_copy;
	private JsonData cus_jsons_copy;
	private JsonData thumbType_jsons_copy;
	/// <summary>
	/// Page flags: 1 means finishLoad must notify that page once the queue drains, and finishLoad
	/// resets each one to 0.
	/// </summary>
	private int home = 0;
	private int detial = 0;
	private int cus = 0;
	private int thumbType = 0;
	/// <summary>
	/// Key of the next queue entry; keys start at 1, so a value above quenes_length means done.
	/// </summary>
	public int dicIndex = 1;
	public int thumbDicIndex = 1;
	private int quenes_length = 0;
	private int thumbQuenes_length = 0;
	/// <summary>
	/// Index of each home data item that has a model id, appended on every home build without
	/// clearing.
	/// </summary>
	private List<int> lostNum = new List<int>();

	/// <summary>
	/// Builders increment n before each Add, so keys run 1..Count without gaps, which
	/// downloadAsset's lookup by dicIndex relies on.
	/// </summary>
	private Dictionary<int,string> quenes = new Dictionary<int, string> ();//下载队列
	private Dictionary<int,string> thumbQuenes = new Dictionary<int, string> ();//下载队列
	// Use this for initialization

	void Awake(){
		store = this;
	}
	void Start ()
	{


		// Both JSON keys are read by the queue builders, so those builders must not run before
		// Start.
		modelId = "android_file_id";
		cusModelId = "android_file_id";
	}

	// Update is called once per frame
	void Update ()
	{
		
	}

	/***********首页缓存*************/
	/**
	 * 解析json开始下载资源到服务器
	 */
	public void jsonToQueueOneMaterialHome(){
		try{
			// Example: items (A, missing M), (A), (B, material on disk) give {1:A, 2:M, 3:B}. The
			// repeated A is skipped, and model ids are queued even when on disk.
			quenes.Clear ();
			dicIndex = 1;
			int n = 0;
			for (int p = 0; p < home_jsons_copy ["data"].Count; p++) {
				if(home_jsons_copy ["data"] [p] [modelId] != null && !quenes.ContainsValue((string)home_jsons_copy ["data"] [p] [modelId])){
					n++;
					quenes.Add (n,(string)home_jsons_copy ["data"] [p] [modelId]);
					if ( !isExsits( (string)home_jsons_copy ["data"] [p] ["sku"] ["material_file_id"] )) {
						n++;
						quenes.Add (n, (string)home_jsons_copy["data"] [p]["sku"] ["material_file_id"]);
					}
				}
				if(home_jsons_copy ["data"] [p] [modelId] != null){
					lostNum.Add (p);
				}
			}
			quenes_length = quenes.Count;
		}catch{
			quenes_length = quenes.Count;
		}
	}

	/*****商品详情页面******/
	/**
	 * 解析json开始下载资源到服务器
	 */
	public void jsonToQueueOneMaterialDetial(){
		try{
			quenes.Clear ();
			dicIndex = 1;
			int n = 0;
			// The model id comes first, then each material id that is non-null, not queued yet and
			// not on disk.
			if(detial_jsons_copy [modelId] != null && !isExsits( (string)detial_jsons_copy [modelId])){
				n++;
				quenes.Add (n,(string)detial_jsons_copy [modelId]);
			}
			for (int p = 0; p < detial_jsons_copy ["materials"].Count; p++) {
				if(detial_jsons_copy ["materials"][p]["material_file_id"] != null
					&& !quenes.ContainsValue((string)detial_jsons_copy ["materials"][p]["material_file_id"])
					&&!isExsits((string)detial_jsons_copy ["materials"][p]["material_file_id"])){
					n++;
					quenes.Add (n,(string)detial_jsons_copy ["materials"][p]["material_file_id"]);
				}
			}
			quenes_length = quenes.Count;
		}catch{
			quenes_length = quenes.Count;
			// On failure the goods page is marked refreshable, and the partial queue still
			// downloads.
			ModelType.goodsInstance.canRefresh = true;
		}

	}

	/**************定制页面*************/
	public void jsonToQueueOneMaterialCus(){
		quenes.Clear ();
		dicIndex = 1;
		int n = 0;
		for (int p = 0; p < cus_jsons_copy ["fbx"]["details"].Count; p++) {
			// Details ids are not checked against the queue, so a repeated id is queued twice.
			if(!isExsits((string)cus_jsons_copy ["fbx"]["details"][p][cusModelId])){
				n++;
				quenes.Add (n,(string)cus_jsons_copy ["fbx"]["details"][p][cusModelId]);
			}

		}
		for (int p = 0; p < cus_jsons_copy ["fbx"]["material"].Count; p++) {
			if(!isExsits((string)cus_jsons_copy ["fbx"]["material"][p]["material_file_id"])&&(string)cus_jsons_copy ["fbx"]["material"][p]["material_file_id"] != string.Empty){
				n++;
				quenes.Add (n,(string)cus_jsons_copy ["fbx"]["material"][p]["material_file_id"]);
			}
		}
		quenes_length = quenes.Count;
	}

	/***********更多产品界面************/
	public void JsonToQueueThumbImage()
	{	
		thumbQuenes.Clear ();
		thumbDicIndex = 1;
		int n = 0;
		//下载缩略图
		for (int p = 0; p < thumbType_jsons_copy["data"].Count; p++)
		{
			if(!thumbQuenes.ContainsValue((string)thumbType_jsons_copy["data"][p]["thumb_small_file_id"])
				&& !isExsits( (string)thumbType_jsons_copy ["data"] [p] ["thumb_small_file_id"] )){
				n++;
				thumbQuenes.Add(n, (string)thumbType_jsons_copy["data"][p]["thumb_small_file_id"]);
			}
		}

		thumbQuenes_length = thumbQuenes.Count;
	}
	/************************************/
	public bool isExsits(string url){
		// Example: id "a/b.png" maps to persistentDataPath + "/a_b.png". The id is not unescaped
		// here, unlike in downloadAsset.
		string imgname = url.Replace ("/","_");
		string imgPath = Application.persistentDataPath+"/"+imgname; 
		if(System.IO.File.Exists(imgPath)){
			return true;
		}else{
			return false;
		}
	}

	/*********公共/商品详情/定制界面下载*******/
	public void jsonToLoadResourcesHome(JsonData jd)
	{
		home = 1;
		home_jsons_copy = jd;
		jsonToQueueOneMaterialHome ();
		reDoAsset ();
	}
	public void jsonToLoadResourcesThumb(JsonData jd)
	{
		thumbType = 1;
		thumbType_jsons_copy = jd;
		JsonToQueueThumbImage ();
		//缩略图队列交给公共下载
		quenes = new Dictionary<int, string> (thumbQuenes);
		dicIndex = thumbDicIndex;
		quenes_length = thumbQuenes_length;
		reDoAsset ();
	}
	private string modelId;
	private string modelName;
	public void jsonToLoadResourcesDetial(JsonData jd){
		detial = 1;
		detial_jsons_copy = jd;
		modelName = GetModelName (jd ["fbx_file_id"].ToString ());
		jsonToQueueOneMaterialDetial ();
		reDoAsset ();
	}
	private string cusModelId;
	public void jsonToLoadResourcesCus(JsonData jd){
		cus = 1;
		cus_jsons_copy = jd;
		jsonToQueueOneMaterialCus ();
		reDoAsset ();
	}
	private void reDoAsset()
	{
		// Each finished file calls back into this method, so downloads run sequentially as a chain
		// of coroutines.
		if(dicIndex<=quenes_length)
		{
			StartCoroutine(downloadAsset());
		}else{
			StartCoroutine (finishLoad());
		}
	}

	IEnumerator downloadAsset()
	{
		string url = quenes [dicIndex];
		url = WWW.UnEscapeURL (url);
		string filename= url.Replace("/","_");
		string localPath = Application.persistentDataPath+"//"+filename;

		Debug.Log("第"+dicIndex+"个路径："+localPath);
		FileInfo fileInfo = new FileInfo (localPath);
		if (!fileInfo.Exists)
		{  
			WWW w =new WWW (webroot+url);//下载文件；
			yield return w; //协同等待；

			// A failed request writes nothing, yet dicIndex still advances, so that file is
			// skipped this run.
			if (w.isDone) {  
				byte[] infoWWW = w.bytes;
				int infoLenth = infoWWW.Length;   

				if (w.error == null)
					CreateModelFile(Application.persistentDataPath, filename, infoWWW, infoLenth);

				Resources.UnloadUnusedAssets (); 
				w = null;
				dicIndex++;  
				Debug.Log ("下载完成"); 
				reDoAsset ();//迭代调用；
			}
		} else {
			dicIndex++;
			Debug.Log ("文件已存在");
			reDoAsset ();
		}
		count++;
	}


	/**
	 * 创建文件
	 */
	public void CreateFile(string path,string name,string info)
	{
		StreamWriter sw;
		FileInfo t = new FileInfo(path+"//"+name);
		if(!t.Exists)
		{
			sw = t.CreateText();
		}
		else
		{
			sw = t.AppendText();
		}
		sw.WriteLine(info);
		sw.Close();
		sw.Dispose();
	}

	/**
	 * 创建模型文件
	 */
	private void CreateModelFile(string path,string name, byte[] info,int length)
	{
		Stream sw;
		FileInfo t = new FileInfo(path+"//"+name);
		// An existing file is left untouched, so each file is written once and never overwritten.
		if(!t.Exists)
		{
			sw = t.Create();
		}
		else
		{
			return;
		}
		sw.Write(info,0,length);
		sw.Close();
		sw.Dispose();
	}

	/**
	 * 读取文本文件
	 */
	public ArrayList LoadFile(string path,string name)
	{
		StreamReader sr = null;
		try{
			// Returns null when the file cannot be opened, otherwise one list entry per line.
			sr = File.OpenText(path+"//"+name);
		}catch(Exception)
		{
			//path和name对应的文件不存在
			return null;
		}
		string line;
		ArrayList arrlist = new ArrayList ();
		while ((line = sr.ReadLine()) != null) 
		{
			//一行一行的读取；
			//将每一行的内容存入数组链表容器中；
			arrlist.Add(line);
		}
		//关闭流；
		sr.Close();
		//销毁流；
		sr.Dispose();
		//将数组链表容器返回；
		return arrlist;
	}



	/**
	 * 创建信息文件
	 */
	public void CreateJsonFile(JsonData jd)
	{
		JsonData itemData = new JsonData();
		itemData["alreadyDown"] = quenes_length;
		string info = itemData.ToJson ();
	}

	private IEnumerator finishLoad()
	{
		yield return new WaitForSeconds (0.8f);
		if (home == 1) {
			home = 0;
			TestHome.homeInstance.LoadAllModel ();
		}
		if (detial == 1) {
			detial = 0;
			// The detail and custom callbacks find the page object by using the payload's id as a
			// GameObject name.
			GameObject.Find (detial_jsons_copy ["id"].ToString ()).GetComponent<Goods> ().callbackLoadModel ();
		}
		if (cus == 1) {
			cus = 0;
			GameObject.Find (cus_jsons_copy ["id"].ToString ()).GetComponent<CustomizedMade> ().CallbackCus ();
		}
	}
		
	public string GetModelName(string s){
		// Example: "models/shoe.fbx" gives lastIndex 6 and suffixIndex 11, so Substring(7, 4)
		// returns "shoe".
		int lastIndex = s.LastIndexOf("/"); 
		int suffixIndex = s.LastIndexOf("."); 
		string modelName = s.Substring(lastIndex+1, suffixIndex-lastIndex-1);
		return modelName;
	}			

	public void deleteDirs(DirectoryInfo dirs)
	{
		if(dirs==null)
		{
			return;
		}
		if(!dirs.Exists)
		{
			return;
		}
		//获取文件夹中的子文件夹信息
		DirectoryInfo[] Dir= dirs.GetDirectories();
		if(Dir!=null)
		{
			//迭代调用自身删除子文件夹信息
			for(int i=0;i<Dir.Length ;i++)
			{
				if(Dir[i]!=null)
				{
					deleteDirs(Dir[i]);
				}
			}
			Dir=null;
		}
		//每次退出文件夹前都进行文件删除
		FileInfo[] files=dirs.GetFiles();
		if(files!=null)
		{
			for(int j=0;j<files.Length;j++)
			{
				if(files[j]!=null)
				{
					Debug.Log("删除文件:"+files[j].FullName+"__over");
					files[j].Delete();
					files[j]=null;
				}
			}

			files=null;
		}
		Debug.Log("删除文件夹:"+dirs.FullName+"__over");					

		dirs.Delete();
	}


}
