/*
 * Runs a product detail view. routerToGoods is the entry point: it calls routerBack and Return so
 * the view starts closed, then LoadGoodsImage builds or reuses the model object for the goods ID,
 * replaces the fabric list and hands loading to a Goods component. Camera moves, full-screen
 * viewing and dressing a male or female figure all write shared settings on Controller.cmd and
 * CameraController.cmd. They also move modelmanage between cube and the figure objects. routerBack
 * tears the view down and destroys every cached model. Update keeps the fabric scroll arrows in
 * step with the scroll position each frame.
 */
using DG.Tweening;
using LitJson;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class ModelType : MonoBehaviour {

    /// <summary>
    /// "__Internal" binds the function to native code linked into the same app binary, as on iOS
    /// builds.
    /// </summary>
    [DllImport("__Internal")]

    private static extern void sendMessageToIOS(string banner);

    /// <summary>
    /// Taken from DownLoad.store in Start and used only by DeleteFile.
    /// </summary>
    DownLoad store;
    JsonData jsons;

    /// <summary>
    /// Set in Start, so it points at the most recently started instance.
    /// </summary>
    public static ModelType goodsInstance;

    public JsonData detialJson;

    public List<GameObject> legs = new List<GameObject>();
    public List<GameObject> btn_legs = new List<GameObject>();

    private List<GameObject> btnArr_Goods = new List<GameObject>();

    public GameObject parentObject;

    public Transform cube;

    public Transform modelmanage;

    public GameObject detailPanal;

    public Transform trCam;

    public Sprite loadoverTex;

    public GameObject clothesLoading;

    public GameObject shichuan;

    public GameObject returnBtn;

    public GameObject female;

    public GameObject male;

    public GameObject female_legs_container;

    public GameObject shadow;

    public GameObject materials_prefab;

    GameObject materials_container;

    public GameObject materialBtnPrefabs;

    public GameObject materials_wrap;

    public ToggleGroup materialToggle;

    /// <summary>
    /// Model objects keyed by goods ID. Each object is also named with its ID, which DelayDestroy
    /// compares against. hideModel destroys all of them and clears the map.
    /// </summary>
    private Dictionary<string, GameObject> GoodsModel = new Dictionary<string, GameObject>();

    public GameObject GoodsBtnPrefabs;
    public GameObject Goods_wrap;
    public ToggleGroup goodsToggle;

    public GameObject leftUI;
    public GameObject lastButton;
    public GameObject nextButton;

    public GameObject lastImage;
    public GameObject nextImage;

    GameObject currentBtn;

    public bool isShowPerson = false;//选择人体
    public bool isPersonChange = false;//换装

    public bool isFullScreen = false;//大图模式判断

    public string talken = string.Empty;

    public bool canTry = false;//是否可以试衣

    public int materialNum;//面料个数

    public string lastGoodsID = string.Empty;//判断款式

    private string lastTypeID = string.Empty;//判断大类是否相同

    public bool canRefresh = false;//判断是否从辅料列表跳转到试衣间
    int lastReID = int.MaxValue;
    /// <summary>
    /// Recorded by routerToGoods for each goods request that passes its early return.
    /// </summary>
    private string refreshTypeID = string.Empty;
    private string refreshGoodID = string.Empty;
    public string typeID = string.Empty;

    private string _banner = string.Empty;

    private string lastMessage = string.Empty;

    Dictionary<string, Sprite> thumbImage = new Dictionary<string, Sprite>();

    /// <summary>
    /// Authorization is copied from talken in Start and again on every routerToGoods, so a new
    /// token takes effect when the next product opens.
    /// </summary>
    private Dictionary<string, string> headers = new Dictionary<string, string>();
    private bool isRefresh = false;
    /// <summary>
    /// True from LoadGoodsImage until routerBack. ExitFull does nothing while it is false.
    /// </summary>
    private bool isdetailPanal = false;
    // Use this for initialization
    void Start()
    {
        store = DownLoad.store;

        goodsInstance = this;

        // Add throws on an existing key, so this relies on Start running once. Later updates use
        // the indexer instead.
        headers.Add("client", "ANDROID");

        headers.Add("Authorization", talken);
    }

    void Update() {
        // Three or fewer fabrics fit without scrolling, so both arrows are hidden and their
        // placeholder images shown.
        if (materialNum <= 3) {
            nextButton.SetActive(false);
            lastImage.SetActive(true);
            lastButton.SetActive(false);
            nextImage.SetActive(true);
        } else {
            // verticalNormalizedPosition runs from 1 at the top to 0 at the bottom. The next arrow
            // shows above 0.1 and the last arrow below 0.9. Each branch also checks the current
            // state, so SetActive runs only on a change.
            if (!nextButton.activeInHierarchy && materials_container.GetComponent<ScrollRect>().verticalNormalizedPosition > 0.1f) {
                nextButton.SetActive(true);
                nextImage.SetActive(false);
            } else if (nextButton.activeInHierarchy && materials_container.GetComponent<ScrollRect>().verticalNormalizedPosition <= 0.1f) {
                nextButton.SetActive(false);
                nextImage.SetActive(true);
            }
            if (!lastButton.activeInHierarchy && materials_container.GetComponent<ScrollRect>().verticalNormalizedPosition < 0.9f) {
                lastButton.SetActive(true);
                lastImage.SetActive(false);
            } else if (lastButton.activeInHierarchy && materials_container.GetComponent<ScrollRect>().verticalNormalizedPosition >= 0.9f) {
                lastButton.SetActive(false);
                lastImage.SetActive(true);
            }
        }
    }

    public void _sendMessageToIOS(string message) {
        sendMessageToIOS(message);
    }

    /// <summary>
    /// Both routerBack calls run first. When the panel was open, routerBack empties lastGoodsID, so
    /// reopening the same goods still loads. In full screen the panel is hidden, routerBack does
    /// nothing, and a request for the same goods returns early with the view kept.
    /// </summary>
    public void routerToGoods(string typeID, string goodsID) {
        CameraController.cmd.canMove = true;
        CustomType.cusInstance.routerBack();
        routerBack();
        if (lastGoodsID == goodsID)
        {
            return;
        }
        lastGoodsID = goodsID;
        headers["Authorization"] = talken;
        leftUI.SetActive(false);
        refreshTypeID = typeID;
        refreshGoodID = goodsID;
        // Hides the visible first child of every cached model. After routerBack has run with the
        // panel open, the cache is already empty.
        foreach (GameObject model in GoodsModel.Values)
        {
            model.transform.GetChild(0).gameObject.SetActive(false);
        }
        //设置当前大类
        lastTypeID = typeID;
        detailPanal.SetActive(true);
        // Clears the old fabric buttons before LoadGoodsImage swaps in a new container.
        destroyMaterialItem();
        this.Return();
        LoadGoodsImage();
    }

    /// <summary>
    /// 消除之前面料列表
    /// </summary>
    public void destroyMaterialItem()
    {
        if (!materials_wrap || materials_wrap.transform.childCount == 0)
        {
            return;
        }
        for(int i = 0; i < materials_wrap.transform.childCount; i++)
        {
            Destroy(materials_wrap.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// 动态加载缩略图
    /// </summary>
    void LoadGoodsImage()
    {
        isdetailPanal = true;
        _banner = "detail:" + this.name;
        // The message takes the form "detail:" plus this object's name.
        MessageFromIOS.SendMessageToAPP(_banner);
        // The old fabric container is destroyed and a fresh one is built from the prefab.
        // materials_wrap is re-pointed to its first child, so the destroyMaterialItem call below
        // acts on the new container.
        if(materials_container != null)
        {
            Destroy(materials_container);
        }
        shichuan.SetActive(false);
        DestroyLoading();
        materials_container = Instantiate(materials_prefab);
        materials_container.transform.SetParent(leftUI.transform, false);

        materials_wrap = materials_container.transform.GetChild(0).gameObject;
        leftUI.SetActive(false);
        Controller.cmd.mcoHorizontal = 0;
        // A model is created once per goods ID and reused afterwards. Its name is set to the ID so
        // DelayDestroy can match it.
        if (!GoodsModel.ContainsKey(lastGoodsID))
        {
            GameObject model = Instantiate(parentObject);
            model.transform.SetParent(modelmanage, false);
            model.AddComponent<Goods>();
            model.name = lastGoodsID;
            GoodsModel.Add(lastGoodsID, model);
        }
        // Cleared for each load. While false, toggleCharactor, DelayDestroy's hiding and the
        // scroll buttons stay blocked or active as their checks require.
        this.canTry = false;
        destroyMaterialItem();
        foreach (GameObject model in GoodsModel.Values)
        {
            model.transform.GetChild(0).gameObject.SetActive(false);
        }
        // Loading of the chosen goods is handed to the Goods component on its model.
        GoodsModel[lastGoodsID].GetComponent<Goods>().initGoodCanvas(lastGoodsID);
    }


    /// <summary>
    /// 在试穿毁掉3秒后或者切换尺码下载器下载下来后销毁不是callbackID的物体
    /// </summary>
    /// <param name="callbackID">试穿回调后得到的款式ID</param>
    public void DelayDestroy(string callbackID)
    {
        // Hides rather than destroys: the first child of every model not named callbackID is
        // deactivated. Does nothing while canTry is true.
        if (canTry)
        {
            return;
        }
        foreach (GameObject obj in GoodsModel.Values)
        {
            if (obj.name != callbackID)
            {
                obj.transform.GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    public string getUrlToLocal(string url) {
        string curstr = null;
        int sum = url.Length;
        int index = url.LastIndexOf(".");
        int index2 = url.LastIndexOf("/");
        string str1 = url.Substring(index2+1, index - index2 - 1);//提取文件名
        string str2 = url.Substring(index + 1, sum - index - 1);//截取后缀名
        string str = str1 + "." + str2;
        if (File.Exists(Application.persistentDataPath + "/" + str)) {
            curstr = "file:///" + Application.persistentDataPath + "/" + str;
        } else {
            curstr = HttpConfig.BASE_IMAGE_URL + url;
        }
        return curstr;
    }

    public void routerBack () {
        // Acts only while the panel is visible. ExitFull runs before isdetailPanal is cleared
        // because it returns early when that flag is false. ExitFull re-shows the panel, which is
        // hidden again below.
        if (detailPanal.activeInHierarchy)
        {
            if (isFullScreen)
            {
                ExitFull();
            }
            isdetailPanal = false;
            isFullScreen = false;
            Return();
            returnBtn.SetActive(false);
            female_legs_container.SetActive(false);
            shichuan.SetActive(false);
            DestroyLoading();
            lastTypeID = string.Empty;
            lastGoodsID = string.Empty;
            Controller.cmd.mcoHorizontal = 0;
            detailPanal.SetActive(false);
            if (isPersonChange)
            {
                // While the figure swap mode is on, cube is put back at a fixed position.
                cube.transform.position = new Vector3(0f, 1.06f, 0.6f);
            }
            // Every cached model is destroyed, so the next product opens from scratch.
            hideModel();
        }
    }

    public void toggleCharactor()
    {
        // Needs canTry, and product class "3" is never dressed. Sex "2" uses the female figure and
        // "1" the male; any other value does nothing.
        if (!this.canTry)
        {
            return;
        }
        if (detialJson["product_class_id"].ToString() == "3")
        {
            return;
        }
        CameraController.cmd.canMove = false;
        shichuan.SetActive(false);
        Controller.cmd.mcoHorizontal = 0;
        switch ((string)detialJson["sex"])
        {
            case "2":
                if (!female.activeInHierarchy)
                {
                    modelmanage.SetParent(female.transform, false);
                    modelmanage.transform.localPosition = new Vector3(0, 1, 0);
                    // isShowPerson is set before resetCam so the camera takes the far figure
                    // position. Only the female figure gets the legs container, with leg 0
                    // selected.
                    isShowPerson = true;
                    resetCam(0f);
                    setDisableControl(true, true, false);
                    female_legs_container.SetActive(true);
                    returnBtn.SetActive(true);
                    LegSetActive(0);
                    female.SetActive(true);
                }
                break;
            case "1":
                if (!male.activeInHierarchy)
                {
                    modelmanage.SetParent(male.transform, false);
                    modelmanage.transform.localPosition = new Vector3(0, 1, 0);
                    isShowPerson = true;
                    resetCam(0f);
                    setDisableControl(true, true, false);
                    returnBtn.SetActive(true);
                    male.SetActive(true);
                }
                break;
        }
    }

    public void Return()
    {
        // Undoes toggleCharactor and does nothing unless a figure is shown. modelmanage goes back
        // under cube at the origin, and isShowPerson is cleared before resetCam so the product
        // camera positions apply.
        if (isShowPerson)
        {
            CameraController.cmd.canMove = true;
            shichuan.SetActive(true);
            modelmanage.SetParent(cube.transform, false);
            modelmanage.transform.localPosition = new Vector3(0, 0, 0);
            //男女模特切换
            female.SetActive(false);
            male.SetActive(false);
            isShowPerson = false;
            setDisableControl(false, true, false);
            female_legs_container.SetActive(false);
            returnBtn.SetActive(false);
            resetCam(0f);
        }
    }

    /// <summary>
    /// Scrolls the fabric list up one page, and is ignored until canTry.
    /// </summary>
    public void LastButtonClick() {
        if (!canTry)
        {
            return;
        }
        if (materials_container.GetComponent<ScrollRect>().verticalNormalizedPosition < 1.0f) {
            // One page of three fabrics: the scroll range covers count - 3 fabrics, so with 9
            // fabrics each click moves 0.5.
            materials_container.GetComponent<ScrollRect>().verticalNormalizedPosition += 3.0f / (this.detialJson["materials"].Count - 3);
        }
    }

    public void NextButtonClick() {
        if (!canTry)
        {
            return;
        }
        if (materials_container.GetComponent<ScrollRect>().verticalNormalizedPosition > 0.0f) {
            // Same step as LastButtonClick.
            materials_container.GetComponent<ScrollRect>().verticalNormalizedPosition -= 3.0f / (this.detialJson["materials"].Count - 3);
        }
    }

    /// <summary>
    /// during defaults to 0.3 seconds; callers passing 0 get an instant jump. With a figure shown,
    /// one fixed far position is used. Otherwise lastTypeID "3" wins, then the field typeID picks
    /// the position, and unmatched values match case "2". routerToGoods's parameter of the same
    /// name goes to lastTypeID, not to this field.
    /// </summary>
    public void resetCam(float during = 0.3f)
    {
        Controller.cmd.mcoHorizontal = 0;
        cube.transform.DORotate(new Vector3(0, 0, 0), during, RotateMode.Fast);
        if (!isShowPerson)
        {
            if (lastTypeID == "3")
            {
                trCam.DOLocalMove(new Vector3(-0.002631576f, 0.11f, -1f), during, false);
            }
            else
            {
                switch (typeID)
                {
                    case "1":
                        trCam.DOLocalMove(new Vector3(-0.002631576f, -0.3f, -2f), during, false);
                        break;
                    case "2":
                        trCam.DOLocalMove(new Vector3(-0.002631576f, 0.1f, -1f), during, false);
                        break;
                    case "3":
                        trCam.DOLocalMove(new Vector3(-0.002631576f, -0.65f, -1f), during, false);
                        break;
                    default:
                        trCam.DOLocalMove(new Vector3(-0.002631576f, 0.1f, -1f), during, false);
                        break;
                }
            }
        }
        else
        {
            trCam.DOLocalMove(new Vector3(-0.002631576f, -0.03f, -3.4f), during, false);
        }
    }

    /// <summary>
    /// Shows only leg i and its button marker; an i out of range hides all of them. The loop runs
    /// over btn_legs.Count, so legs needs at least as many entries.
    /// </summary>
    public void LegSetActive(int i)
    {
        for (int j = 0; j < btn_legs.Count; j++)
        {
            if (i == j)
            {
                legs[j].SetActive(true);
                btn_legs[j].transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                legs[j].SetActive(false);
                btn_legs[j].transform.GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    public void FullScreen()
    {
        // Works only from the open detail panel. For class "3" with canTry, vertical rotation is
        // enabled and a child three levels down in the current model is hidden; ExitFull shows it
        // again.
        if (detailPanal.activeInHierarchy)
        {
            isFullScreen = true;
            detailPanal.SetActive(false);
            if (lastTypeID == "3")
            {
                if (canTry)
                {
                    Controller.cmd.rotVertical = true;
                    GoodsModel[lastGoodsID].transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(false);
                }
            }
            Controller.cmd.mcoHorizontal = 0;
            Controller.cmd.mcoY = 0;
            cube.transform.DORotate(new Vector3(0, 0, 0), 0.3f, RotateMode.Fast);
            FullScreenSet();
        }

    }

    public void FullScreenSet()
    {
        if (!isShowPerson)
        {
            CameraController.cmd.canMove = true;
            // Zoom range in full screen is -0.9 to 1.5.
            Controller.cmd.J_MIN_CAM_Z = -0.9f;
            Controller.cmd.J_MAX_CAM_Z = 1.5f;
            if (lastTypeID == "3")
            {
                trCam.DOLocalMove(new Vector3(-0.002631576f, 0.11f, -0.7f), 0.3f, false);
                setDisableControl(false, true, false);
            }
            else
            {
                setDisableControl(false, true, false);
                switch (typeID)
                {
                    case "1":
                        trCam.DOLocalMove(new Vector3(-0.002631576f, -0.3f, -1.6f), 0.3f, false);
                        // DOLocalMove only starts a tween, so these limits are taken from the
                        // camera's position before the move. For example, a camera at y 0.1 in
                        // case "1" gets -0.6 to 0.8 rather than a range around -0.3.
                        Controller.cmd.curMinY = trCam.localPosition.y - 0.7f;
                        Controller.cmd.curMaxY = trCam.localPosition.y + 0.7f;
                        break;
                    case "2":
                        trCam.DOLocalMove(new Vector3(-0.002631576f, 0.1f, -0.7f), 0.3f, false);
                        Controller.cmd.curMinY = trCam.localPosition.y - 0.5f;
                        Controller.cmd.curMaxY = trCam.localPosition.y + 0.5f;
                        break;
                    case "3":
                        trCam.DOLocalMove(new Vector3(-0.002631576f, -0.65f, -0.7f), 0.3f, false);
                        Controller.cmd.curMinY = trCam.localPosition.y - 0.5f;
                        Controller.cmd.curMaxY = trCam.localPosition.y + 0.5f;
                        break;
                    default:
                        trCam.DOLocalMove(new Vector3(-0.002631576f, 0.1f, -0.7f), 0.3f, false);
                        Controller.cmd.curMinY = trCam.localPosition.y - 0.5f;
                        Controller.cmd.curMaxY = trCam.localPosition.y + 0.5f;
                        break;
                }
            }
        }
        else
        {
            CameraController.cmd.canMove = false;
            trCam.DOLocalMove(new Vector3(-0.002631576f, -0.03f, -3.4f), 0.3f, false);
        }
    }

    public void ExitFull()
    {
        // Does nothing unless a detail view was opened by LoadGoodsImage and not yet closed by
        // routerBack.
        if (!isdetailPanal)
        {
            return;
        }
        Controller.cmd.rotVertical = false;
        isFullScreen = false;
        if (lastTypeID == "3" && canTry)
        {
            if (GoodsModel[lastGoodsID].transform.GetChild(0).GetChild(0).GetChild(0).gameObject != null)
            {
                GoodsModel[lastGoodsID].transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(true);
            }
        }
        if (!isShowPerson)
        {
            setDisableControl(false, true, false);
            CameraController.cmd.canMove = true;
        }
        else
        {
            CameraController.cmd.canMove = false;
        }
        // The maximum zoom goes back to 1.8 from the full-screen 1.5.
        Controller.cmd.J_MIN_CAM_Z = -0.9f;
        Controller.cmd.J_MAX_CAM_Z = 1.8f;
        detailPanal.SetActive(true);
        Controller.cmd.mcoHorizontal = 0;
        Controller.cmd.mcoY = 0;
        cube.transform.DORotate(new Vector3(0, 0, 0), 0.3f, RotateMode.Fast);
        // resetCam runs with its default 0.3-second tween after the cube rotation reset.
        resetCam();
    }

    public void DeleteFile()
    {
        // Passes persistentDataPath, the folder getUrlToLocal checks for local copies, to
        // store.deleteDirs.
        DirectoryInfo directoryInfo = new DirectoryInfo(Application.persistentDataPath);
        store.deleteDirs(directoryInfo);
        directoryInfo = null;
    }

    public void hideModel()
    {
        foreach (KeyValuePair<string, GameObject> item in GoodsModel)
        {
            // Unity's bool check skips entries whose object is already destroyed.
            if (item.Value)
            {
                Destroy(item.Value);
            }
        }
        GoodsModel.Clear();

        // Lets Unity free assets the destroyed models no longer reference.
        Resources.UnloadUnusedAssets();
    }

    private void DestroyLoading()
    {
        clothesLoading.SetActive(false);
    }

    /// <summary>
    /// true disables the matching control. The argument order is scale, vertical, horizontal, and
    /// most calls here pass false, true, false, which keeps vertical movement disabled.
    /// </summary>
    public void setDisableControl(bool scale,bool y,bool x)
    {
        Controller.cmd.disabledScale = scale;
        Controller.cmd.disabledYMove = y;
        Controller.cmd.disabledXMove = x;
    }
}
