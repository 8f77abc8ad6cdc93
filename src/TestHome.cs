using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TestHome : MonoBehaviour {

    public static TestHome homeInstance;

    private DownLoad store;

    public GameObject homePanal;      // 主场景
    public GameObject detailPanal;    // 产品详情
    public GameObject cusPanal;       // 定制
    public GameObject cube;           // 模型加载后存放的容器
    public GameObject yinying;        // 阴影
    public GameObject backGround;     // 背景
    public GameObject homeBtnPrefebs; // 首页按钮预设
    public GameObject home_wrap;      // 主页产品展示容器

    public ToggleGroup homePageToggle; // 圆圈按钮组（主页）

    private List<GameObject> btnArr_homeBtns = new List<GameObject>();//保存首页全部的按钮实例

    public string talken = string.Empty;

    private string fbx_file_id; // 模型
    private JsonData allGoodsJson; // 首页产品（所有）的json

    public bool canRefresh = true;

    public Dictionary<int, GameObject> modelObject = new Dictionary<int, GameObject>();
    private string _banner = string.Empty;

    Texture firstTex;

    Transform trCam;//主摄像机位置

    int sumload = 0; //总共要下载
    int cur_load = 0; //已经下载
    string currentId;//当前的产品id
    string typeId; //当前类型id

    int modelNumber = 0; // 首页产品数量

    private Vector2 startPos, endPos;

    Dictionary<string, string> headers = new Dictionary<string, string>();

    private JsonData hpJsons;//首页产品的数据

    private bool touchClick = false;
    private float touchTime = 0;

    [DllImport("__Internal")]
    static extern void sendMessageToIOS(string banner);

    /// <summary>
    /// This function is called when the script instance is being loaded.
    /// </summary>
    void Start()
    {
        //获取首页数据并加载模型
        headers.Add("client", "ANDROID");
        fbx_file_id = "android_file_id";
        headers.Add("Authorization", talken);
        homeInstance = this;
        store = DownLoad.store;
        trCam = Camera.main.transform;
        ShowHomepage();
        StartCoroutine(GetHomepageGoods());
    }

    /// <summary>
    /// 重新刷新首页
    /// </summary>
    public void Refresh()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            //如果网络中断的话就直接返回    
            return;
        }

        if (canRefresh)
        {
            headers["Authorization"] = talken;
            canRefresh = false;
            ShowHomepage();
            destroyHomePotItem();
            StartCoroutine(GetHomepageGoods());
        }
    }
    /// <summary>
    /// 更新首页之前先把当前的删除
    /// </summary>
    private void destroyHomePotItem()
    {
        if (home_wrap.transform.childCount == 0)
        {
            return;
        }
        for (int i = 0; i < home_wrap.transform.childCount; i++)
        {
            Destroy(home_wrap.transform.GetChild(i).gameObject);
        }
        btnArr_homeBtns.Clear();

        foreach (GameObject item in modelObject.Values)
        {
            Destroy(item);
        }

        modelObject.Clear();
        currentId = string.Empty;
    }


    private void Update()
    {
        ClickModel();
    }

    /// <summary>
    /// 触控模型
    /// </summary>
    private void ClickModel()
    {
        if (!homePanal.activeInHierarchy)
        {
            touchClick = false;
            touchTime = 0;
            return;
        }

        if (Input.touchCount != 1)
        {
            touchClick = false;
            touchTime = 0;
            return;
        }

        switch (Input.touches[0].phase)
        {
            case TouchPhase.Began:
                startPos = Input.touches[0].position;
                touchClick = true;
                touchTime = 0;
                break;
            case TouchPhase.Moved:
                Vector2 deltaPos = Input.touches[0].deltaPosition;
                if (deltaPos.x * deltaPos.x + deltaPos.y * deltaPos.y > 20)
                {
                    touchClick = false;
                }
                break;
            case TouchPhase.Ended:
                endPos = Input.touches[0].position;
                if (touchClick && touchTime < 0.5)
                {
                    //点击效果
                    Ray ray = Camera.main.ScreenPointToRay(new Vector3(Input.touches[0].position.x, Input.touches[0].position.y));
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {
                        if (hit.collider.gameObject.name == "Cube" && cube.transform.childCount > 2)
                        {
#if UNITY_IPHONE
                            _sendMessageToIOS(typeId + "," + currentId);
#endif
#if UNITY_ANDROID
                            _banner = "banner:" + typeId + "," + currentId;
                            AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");//调用Android的UnityPlayer类
                            AndroidJavaObject jo = ajc.GetStatic<AndroidJavaObject>("currentActivity");//获取安卓的Activity对象
                            jo.Call("sendMessageToAndroid", _banner);//调用Java方法
#endif
                        }
                    }
                }
                else
                {
                    //滑动效果
                    if (endPos.y - startPos.y > 20 && Mathf.Abs(endPos.y - startPos.y) > Mathf.Abs(endPos.x - startPos.x))
                    {
                        //进入主页面
#if UNITY_IPHONE
                        _sendMessageToIOS("TURN");
#endif
#if UNITY_ANDROID
                        AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");//调用Android的UnityPlayer类
                        AndroidJavaObject jo = ajc.GetStatic<AndroidJavaObject>("currentActivity");//获取安卓的Activity对象
                        jo.Call("sendMessageToAndroid", "turnPage");//调用Java方法
#endif
                    }
                }
                touchClick = false;
                break;
        }
        touchTime += Time.deltaTime;
    }


    // Unity native Communicate with Native IOS.
    /// <summary>
    ///  Send current position,fileID,material ID to native IOS.
    /// </summary>
    /// <param name="message">Message.</param>
    public void _sendMessageToIOS(string message)
    {
        sendMessageToIOS(message);
    }

    /// <summary>
    /// 首页展示
    /// </summary>
    private void ShowHomepage()
    {
        cube.transform.DORotate(new Vector3(0, 0, 0), 0, RotateMode.Fast);
        trCam.DOLocalMove(new Vector3(-0.002631576f, 0.02f, -1), 0);
    }

    //获取首页产品
    /// <summary>
    /// 获取首页产品（匹配数量的按钮）并加载所有模型
    /// </summary>
    IEnumerator GetHomepageGoods()
    {
        Debug.Log("hearers = " + headers["client"]);
        Debug.Log("开始加载首页");
        string url = "https://app.storefront.example/api/banner/products";
        WWW www = new WWW(url, null, headers);
        yield return www;
        if (www.error == null)
        {
            JsonData getData = JsonMapper.ToObject(www.text);
            hpJsons = getData;
            int num = getData["data"].Count;
            for (int i = 0; i < getData["data"].Count; i++)
            {
                if (getData["data"][i][fbx_file_id] == null)
                {
                    num--;
                }
            }

            CreateHomePotItem(num);
            store.jsonToLoadResourcesHome(hpJsons); //自动下载  但由于 需要严格控制下载顺序  首页部分暂时由这里下载
            initHomePage();
        }
        else
        {
            canRefresh = true;
        }
    }


    /// <summary>
    /// 创建首页小圆圈
    /// </summary>
    /// <param name="num">Number.</param>
    void CreateHomePotItem(int num)
    {
        if (num > 5)
        {
            num = 5;
        }
        for (int i = 0; i < num; i++)
        {
            GameObject btn_temp = Instantiate(homeBtnPrefebs);
            btn_temp.transform.SetParent(home_wrap.transform, true);
            btn_temp.transform.localScale = Vector3.one;
            Text btn_txt = btn_temp.transform.GetChild(2).GetComponent<Text>();
            btn_txt.color = Color.white;
            btn_txt.fontSize = 20;
            btn_txt.text = (i + 1).ToString();
            btnArr_homeBtns.Add(btn_temp);
            modelObject.Add(i, null);//占个位子
        }
    }


    /// <summary>
    /// 加载全部模型
    /// </summary>
    public void LoadAllModel()
    {
        cur_load = 0;
        sumload = hpJsons["data"].Count;
        for (int i = 0; i < hpJsons["data"].Count; i++)
        {
            if (hpJsons["data"][i][fbx_file_id] == null)
            {
                sumload--; //没有模型的产品不加载
                continue;
            }
            StartCoroutine(LoadHomeGood(hpJsons["data"][i][fbx_file_id].ToString(), i));
        }
    }

    // 加载单个模型
    /// <summary>
    /// 加载模型
    /// </summary>
    /// <param name="s">S.</param>
    ///  <param name="p">模型的索引</param>
    IEnumerator LoadHomeGood(string s, int p)
    {
        Debug.Log("开始加载模型" + s);
        string url = getUrlToLocal(s);

        WWW www = new WWW(url);//线程下载模型
        Debug.Log("url = " + url);
        yield return www;

        if (www.isDone && www.assetBundle != null)
        {
            Debug.Log("模型加载完毕");
            Debug.Log(www);
            modelObject[p] = Instantiate(www.assetBundle.mainAsset) as GameObject;
            Shader shader = Shader.Find("Unlit/Texture");         // 所有材质的shader（！！！有bug。首页模型颜色修改。手机上显示不正确。）
            modelObject[p].GetComponent<Renderer>().material.shader = shader;
            modelObject[p].transform.SetParent(cube.transform, false);
            modelObject[p].transform.localScale = Vector3.one;
            modelObject[p].transform.position = new Vector3(cube.transform.position.x, cube.transform.position.y - 1, cube.transform.position.z);
            modelObject[p].SetActive(false);
            cur_load++;
            www.assetBundle.Unload(false);
            www.Dispose();
            www = null;
            Debug.Log("sumload=" + sumload);
            Debug.Log("cur_load=" + cur_load);
            if (p == 0)
            {
                //更换材料
                StartCoroutine(changeMaterial(hpJsons["data"][0]["sku"]["material_file_id"].ToString(), 0));
            }
            setDisableControl(false, true, false); //旋转模型可以练习   进入主页后再改变这些
        }
        else
        {
            www.Dispose();
            sumload--; //加载失败的模型不计入
            canRefresh = true;
        }
        if (sumload == cur_load && modelObject[0] != null && !detailPanal.activeInHierarchy && !cusPanal.activeInHierarchy)
        {
            showModel(0);
        }
    }

    /// <summary>
    /// 处理首页
    /// </summary>
    private void initHomePage()
    {
        for (int i = 0; i < btnArr_homeBtns.Count; i++)
        {
            int t = i;
            if (t < hpJsons["data"].Count)
            {
                Toggle btnToggle = btnArr_homeBtns[t].GetComponent<Toggle>();

                // Unity 5.2 or later Toggles are allowed in Toggle Groups.
                btnToggle.group = homePageToggle;

                btnToggle.onValueChanged.RemoveAllListeners();
                btnToggle.onValueChanged.AddListener((bool isOn) =>
                    {
                        if (isOn == true)
                        {

                            if (hpJsons["data"][t]["id"].ToString() == currentId)
                            {
                                //如果重复的按一个按钮就不会出现抖动
                                return;
                            }
                            //把不一样的储存，与下载的其他产品Id不一样
                            currentId = hpJsons["data"][t]["id"].ToString();
                            typeId = hpJsons["data"][t]["product_class_id"].ToString();
                            cube.transform.eulerAngles = Vector3.zero;
                            modelNumber = t;
                            hideModel();
                            if (modelObject[modelNumber] != null)
                            {
                                Debug.Log(modelNumber);
                                modelObject[modelNumber].SetActive(true);
                                currentId = hpJsons["data"][modelNumber]["id"].ToString();
                                typeId = hpJsons["data"][modelNumber]["product_class_id"].ToString();
                                StartCoroutine(changeMaterial((string)hpJsons["data"][modelNumber]["sku"]["material_file_id"], t));
                            }
                            btnArr_homeBtns[t].transform.GetChild(1).gameObject.SetActive(true);
                        }
                        else
                        {
                            btnArr_homeBtns[t].transform.GetChild(1).gameObject.SetActive(false);
                        }
                    });


                if (t == 0)
                {
                    btnToggle.isOn = true;
                    btnToggle.isOn = false;
                }
                else
                {
                    btnToggle.isOn = false;
                }
            }
        }
    }

    /// <summary>
    /// 换肤
    /// </summary>
    /// <returns>The material.</returns>
    /// <param name="path">Path.</param>
    /// <param name="p">索引</param>
    IEnumerator changeMaterial(string path, int p)
    {
        Debug.Log("开始加载面料");
        string url = getUrlToLocal(path);
        Debug.Log(url);
        WWW www = new WWW(url);
        yield return www;
        Debug.Log("面料加载完毕");
        Texture2D tex = www.texture;
        www.Dispose();
        modelObject[p].GetComponent<Renderer>().material.mainTexture = tex;
        if ((int)hpJsons["data"][p]["product_class_id"] == 3)
        {
            yinying.SetActive(true);
        }
        if ((int)hpJsons["data"][p]["product_class_id"] == 3 && modelObject[p].transform.childCount == 0)
        {
            GameObject yinyingClone = Instantiate(yinying);
            yinyingClone.transform.SetParent(modelObject[p].transform, false);
            Vector3 tempPos = yinyingClone.transform.position;
            tempPos = new Vector3(tempPos.x - 0.086f, tempPos.y + 0.003f, tempPos.z + 0.03f);
            yinyingClone.transform.position = tempPos;
        }
        firstTex = tex;
        Debug.Log("detail = " + currentId);
        if (!homePanal.activeInHierarchy)
        {
            modelObject[p].SetActive(false);
        }
    }


    /// <summary>
    /// 隐藏所有的模型
    /// </summary>
    public void hideModel()
    {
        for (int i = 0; i < modelObject.Count; i++)
        {
            if (modelObject[i] != null)
            {
                modelObject[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// 获得本地加载的路径
    /// </summary>
    /// <returns>The to local.</returns>
    /// <param name="url">URL.</param>
    public string getUrlToLocal(string url)
    {
        string path = null;
        string str = url.Replace("/", "_");
        if (System.IO.File.Exists(Application.persistentDataPath + "/" + str))
        {
            path = "file:///" + Application.persistentDataPath + "/" + str;
            Debug.Log("本地加载");
        }
        else
        {
            path = "https://app.storefront.example/api/image/" + url;
        }
        return path;
    }


    /// <summary>
    /// 根据产品展示模型
    /// </summary>
    /// <param name="i">当前模型的数量</param>
    public void showModel(int i = -1)
    {
        canRefresh = true;
        //把当前返回的产品数量全部开启
        for (int a = 0; a < btnArr_homeBtns.Count; a++)
        {
            btnArr_homeBtns[a].SetActive(true);
        }
        if (i == -1)
        {
            Debug.Log("modelNumber ==" + modelNumber);
            modelObject[modelNumber].GetComponent<Renderer>().material.mainTexture = firstTex;
            modelObject[modelNumber].SetActive(true);
            currentId = hpJsons["data"][modelNumber]["id"].ToString();
            typeId = hpJsons["data"][modelNumber]["product_class_id"].ToString();
        }
        else
        {
            modelObject[i].SetActive(true);
        }
    }

    /// <summary>
    /// 设置控制器
    /// </summary>
    /// <param name="scale">If set to <c>true</c> scale.</param>
    /// <param name="y">If set to <c>true</c> y.</param>
    /// <param name="x">If set to <c>true</c> x.</param>
    public void setDisableControl(bool scale, bool y, bool x)
    {
        Controller.cmd.disabledScale = scale;
        Controller.cmd.disabledYMove = y;
        Controller.cmd.disabledXMove = x;
    }
}

public enum ControlType { MoveCam, RotateModel }
