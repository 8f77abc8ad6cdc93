using UnityEngine;
using System;
using LitJson;
using DG.Tweening;
using System.Runtime.InteropServices;

/// <summary>
/// Unity与App互发消息
/// </summary>
public class MessageFromIOS : MonoBehaviour {


	//声明ios接口
	[DllImport("__Internal")]
	private static extern void sendMessageToIOS(string banner);

	public static MessageFromIOS instance;
	// Use this for initialization
	void Start () {
		instance = this;
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	/// <summary>
	/// 给App发消息（Android或iOS）
	/// </summary>
	/// <param name="message">Message.</param>
	public static void SendMessageToAPP(string message)
	{
#if UNITY_IPHONE
		sendMessageToIOS(message);
#else
		try
		{
			AndroidJavaClass jc =  new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>( "currentActivity" );
			jo.Call("sendMessageToAndroid",message);
		}
		catch (Exception)
		{
			Debug.Log("与App交互异常");
		}
#endif
	}



	/// <summary>
	///   挑选定制图
	/// </summary>
	private static PickCustomLogoCallback _pickCustomLogoCallback;
	public static void PickCustomLogo(PickCustomLogoCallback callback)
	{
		SendMessageToAPP("pickCustomLogo");
		_pickCustomLogoCallback = callback;
	}

	/// <summary>
	///   规格值、货号发生改变
	/// </summary>
	/// <param name="valid"></param>
	public static void SendValidToPhone(string valid)
	{
		SendMessageToAPP("specValChanged:"+valid);
	}

	/// <summary>
	///   打开产品时首页让位（false），回首页时恢复（true）
	/// </summary>
	/// <param name="show"></param>
	public static void ShowHomePage(bool show)
	{
		TestHome.homeInstance.homePanal.SetActive(show);
		if (!show)
			TestHome.homeInstance.hideModel();
		else if (TestHome.homeInstance.modelObject.Count > 0 && !TestHome.homeInstance.modelObject.ContainsValue(null))
			TestHome.homeInstance.showModel(); // 模型未加载完时由LoadHomeGood显示
	}

	/// <summary>
	/// 接收来自ios的消息
	/// </summary>
	/// <param name="s">Message.</param>
	public void IOStoUnity(string s)
	{
		GetMessageFromAPP (s);
	}


	/// <summary>
	/// 接收来自android的消息
	/// </summary>
	/// <param name="s">Message.</param>
	public void AndroidToUnity(string s)
	{
		GetMessageFromAPP (s);
	}

	/// <summary>
	/// 处理来自App的消息
	/// </summary>
	/// <param name="s">Message.</param>
	private void GetMessageFromAPP(string s)
	{
		if (s.Contains ("userToken"))
		{
			int length = s.Length;
			int index = s.LastIndexOf (":");
			string now = s.Substring (index + 1, length - index - 1);
			ModelType.goodsInstance.talken = now;
			TestHome.homeInstance.talken = now;
		}

		if(s=="goHome"){
			ModelType.goodsInstance.routerBack ();
			Controller.cmd.mcoHorizontal = 0f;
			CustomType.cusInstance.routerBack ();
			ShowHomePage(true);
		}
		if(s=="fullScreen"){
			ModelType.goodsInstance.FullScreen ();
			Controller.cmd.mcoHorizontal = 0f;
			CustomType.cusInstance.FullScreen ();
		}

		if(s=="exitFullScreen"){
			ModelType.goodsInstance.ExitFull ();
			Controller.cmd.mcoHorizontal = 0f;
			CustomType.cusInstance.ExitFull ();
		}

		if(s.Contains("customDetail")){
			int length = s.Length;
			int index = s.LastIndexOf (":");
			int index1 = s.LastIndexOf (",");
			string s1 = s.Substring (index + 1, index1 - index - 1);
			string s2 = s.Substring (index1 + 1, length - index1 - 1);
			Controller.cmd.mcoHorizontal = 0f;
			ShowHomePage(false);
			CustomType.cusInstance.routerToGoods(s1,s2);
		}
			
		if(s.Contains("backgroundState:")){
			string[] strs=s.Split(':');
			CustomType.cusInstance.ResumeCustomDetail (strs[1]);
		}

		if(s.Contains("clearUnityCache"))
		{
			ModelType.goodsInstance.DeleteFile();
		}

		if (s.Contains ("detail"))
		{
			//从产品详情进单品
			int length = s.Length;
			int index = s.LastIndexOf (":");
			int index1 = s.LastIndexOf (",");
			string fbxid = s.Substring (index + 1, index1 - index - 1);
			string detailid = s.Substring (index1 + 1, length - index1 - 1);
			if (detailid == "0")
			{
				Controller.cmd.mcoHorizontal = 0f;
			}else{
				ShowHomePage(false);
				ModelType.goodsInstance.routerToGoods (fbxid, detailid);
				Controller.cmd.mcoHorizontal = 0f;
			}	
		}


		if (s.Contains ("specValChanged"))
		{
			string[] strs = s.Split(':');
			CustomType.cusInstance.TransmitValID (strs[1]);

		}

		if (s.Contains ("customLogoPicked"))
		{
			string[] strs = s.Split(':');
            if(_pickCustomLogoCallback != null)
            {
                _pickCustomLogoCallback(strs[1]);
            }
		}

		if (s.Contains ("readonlyCustomDetail"))
		{
			int index = s.IndexOf(":");
            string content = s.Substring (index + 1,s.Length - index - 1);
            string[] args = content.Split(';');

			string fid = args[0];
            string[] valsidsArr= args[1].Split(',');
			string logoUrl = args[2];
			CustomType.cusInstance.logoUrl = logoUrl;
			CustomType.cusInstance.readOnlyValsids.Clear();
            for(int i=0;i<valsidsArr.Length;i++)
            {
                CustomType.cusInstance.readOnlyValsids.Add(valsidsArr[i]);
            }

			CustomType.cusInstance.isReadOnlyCus = true;
			CustomType.cusInstance.isOrderinter = args[3]=="1";
			ShowHomePage(false);

            CustomType.cusInstance.ReadOnlyRouterToGoods(fid);
		}
	}

}
