/*
 * Drives a product customization screen in Unity: it fetches product data over HTTP, builds a list
 * of product buttons with cached thumbnails, and opens one product as a 3D model for customizing.
 * Product JSON lands in a shared field, and CreateGoodsItem and LoadGoodsByType read it, while
 * TestCusGoods and the button listeners spawn the model and hand it to CusGoods. Camera placement
 * and input limits depend on the full-screen flag, the mannequin flag and two type ids, and all of
 * it is pushed into the static Controller.cmd. routerBack tears everything down in a set order and
 * clears the remembered ids so the next entry loads again. The small MonoBehaviour classes at the
 * end copy nested product JSON into lists of entries that must already exist.
 */
using DG.Tweening;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Scene controller for the customization panel; Start publishes it through cusInstance, so callers
/// of that static field get null until Start has run.
/// </summary>
public class Customized : MonoBehaviour {

    private DownLoad store;                                  //下载工具
    public GameObject cusdetail;                             //定制详情UI
    public GameObject startBtn;                              //定制的开始按钮
    public GameObject cusBtn;
    public GameObject exitfullBtn;
    public GameObject left;
    private GameObject GoodsObj;                             //展示出来的商品
    public static Customized cusInstance;                    //当前脚本实例
    public GameObject cusPanal;                              //定制界面
    public Transform modelmanage;                            //全局模型管理
    public GameObject cube;                                  //动态旋转的cube
    public Transform trCam;                                  //相机
    public GameObject parentObject;                          //生成模型的总体代码
    public ScrollRect shoeRect;                             //滑动列表
    public GameObject textBtnPrefabs;                        //材料名的预制体
    public GameObject mat_container;                         //部件介绍容器
    public GameObject mainItem_container;                    //商品部件容器
    public GameObject secItem_container;                     //部件材质容器
    public GameObject Fig_container;                         //印花容器
    public GameObject materials_containerpfb;                //单个部件材料容器预制体
    public GameObject Figure_containerpfb;                   //单个印花预制体
    public GameObject mainItem_wrappfb;                      //商品部件容器预制体
    public GameObject materials_wrappfb;                     //商品部件预制体
    public GameObject secItem_wrappfb;                       //借款管部件预制体
    public GameObject Figure_wrappfb;                        //印花预制体
    public ToggleGroup btnToggle_MainItem;                   //主部件组
    public ToggleGroup btnToggle_SecItem;                    //部件材质组
    public ToggleGroup btnToggle_materialItem;               //部件材料组
    public ToggleGroup ToggleGrouppfb;                       //预制体
    public List<GameObject> legs = new List<GameObject>();
    public List<GameObject> btn_legs = new List<GameObject>();
    public List<GameObject> clothes_containers = new List<GameObject>();
    public List<GameObject> shoes_containers = new List<GameObject>();
    public List<GameObject> clothesPartbtn = new List<GameObject>();      //衣服按钮组
    public List<GameObject> shoePartbtn = new List<GameObject>();         //鞋子按钮组
    public GameObject shoeLoading;                           //鞋子角标
    public GameObject clothesLoading;                        //衣服角标
    public GameObject shoePart;                              //鞋的定制选项
    public GameObject ClothesPart;                           //衣服的定制选项
    private GameObject leftArrow;                            //左箭头
    private GameObject rightArrow;                           //右箭头
    public GameObject female;                                //女性模特
    public GameObject male;                                  //男性模特
    public GameObject female_legs_container;                //腿部按钮容器
    /// <summary>
    /// Together with lastID, this lets Inter and InterByID skip a reload when asked for the same
    /// value twice in a row; routerBack empties all three so the next entry reloads.
    /// </summary>
    private string lastGoodsID = string.Empty;               //最后选中的商品ID
    /// <summary>
    /// resetCam, FullScreen, FullScreenSet and ExitFull treat the value "3" as a separate case with
    /// its own camera spots, shoe shadow and vertical rotation.
    /// </summary>
    private string lastTypeID = string.Empty;                //这个是整个衣服还是鞋还是袜子
    private string lastID = string.Empty;                    //最后选中的详情ID
    /// <summary>
    /// Chooses the camera position in resetCam and FullScreenSet when lastTypeID is not "3"; "1"
    /// and "3" have their own spots and any other value uses the "2" spot.
    /// </summary>
    public string typeID = string.Empty;                     //自定义每个类别ID
    public string tryitID = string.Empty;                    //每个商品唯一ID
    /// <summary>
    /// toggleCharactor reads its product_class_id and sex fields, so it must hold a product before
    /// the try-on button works.
    /// </summary>
    public JsonData detialJson;
    public GameObject shadow;                                //衣服阴影
    public GameObject shoeShadow;                                //鞋子阴影
    public GameObject shichuan;                              //试穿按钮
    public GameObject returnBtn;                             //回退按钮
    /// <summary>
    /// Sent with both product API requests; the thumbnail downloads in LoadGoodsBtnImage go out
    /// without it.
    /// </summary>
    private Dictionary<string, string> headers = new Dictionary<string, string>();
    public GameObject Goods_wrap;                            //所有商品列表容器
    public GameObject GoodsBtnPrefabs;                       //单个商品按钮
    public ToggleGroup goodsToggle;                          //所有商品按钮组合
    public GameObject materialBtnPrefabs;                    //材料介绍容器不用了
    public ToggleGroup materialToggle;                       //材料介绍组合不用了
    public GameObject Goods_container;                       //商品容器--------
    private Dictionary<string, GameObject> GoodsModel = new Dictionary<string, GameObject>();
    private List<GameObject> btnArr_Goods = new List<GameObject>();
    public Texture transparentImage;
    public GameObject maskImage;
    /// <summary>
    /// Sprite cache keyed by product id, so rebuilding the list for a type shown before reuses the
    /// sprites and makes no new downloads.
    /// </summary>
    private Dictionary<string, Sprite> thumbImage = new Dictionary<string, Sprite>();
    /// <summary>
    /// Column-shaped list response: jsons["id"][i] and jsons["thumb_small_file_id"][i] describe the
    /// same product i; InterGoodsByID also stores its single-product reply here.
    /// </summary>
    private JsonData jsons;                                    //全局商品数据   
    public bool isShowPerson;                                 //是不是显示模特
    public bool isFullScreen;                                 //是否全屏
    /// <summary>
    /// Set when a product list or product opens and cleared by routerBack; ExitFull does nothing
    /// while it is false.
    /// </summary>
    private bool isCusPanal;                                  //是否打开定制界面
    public bool canTry;                                       //是否可试衣
    /// <summary>
    /// "__Internal" binds the call to native code linked into the app build, which is how Unity
    /// reaches iOS plugin functions.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void sendMessageToIOS(string banner);//ios传值
    #region 函数

    /// <summary>
    /// Registers the instance and fixes the client header once; it is added here rather than per
    /// request, so Start must not run twice on the same component or Dictionary.Add would throw on
    /// the duplicate key.
    /// </summary>
    void Start() {
        cusInstance = this;
        store = DownLoad.store;
        headers.Add("client", "ANDROID");
    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// Public wrapper so other scripts can send a string to the native iOS side through the extern
    /// function.
    /// </summary>
    public void _sendMessageToIOS(string message) {
        sendMessageToIOS(message);
    }

    private string _banner = string.Empty;

    /// <summary>
    /// 拿到typeid，显示所有商品数据
    /// </summary>
    /// <param name="typeid"></param>
    public void Inter(string typeid) {
        // The camera is reset even when the type is unchanged; resetCam runs before lastTypeID is
        // updated, so its choice uses the type stored from the previous call.
        resetCam();
        if(typeid == lastTypeID) {
            return;
        }
        lastTypeID = typeid;
        // Old buttons are removed before the panel opens so the coroutine's new list does not add
        // to the previous one.
        DestroyGoodsBtns();
        cusPanal.SetActive(true);
        MessageFromIOS.ShowHomePage(false);



        StartCoroutine(InterGoodsByType());
    }

    /// <summary>
    /// 拿到ID，显示单个商品数据
    /// </summary>
    /// <param name="id"></param>
    public void InterByID(string id) {
        // Same flow as Inter but for one product id; a repeated id only resets the camera.
        resetCam();
        if(lastID == id) {
            return;
        }
        lastID = id;

        DestroyGoodsBtns();

        cusPanal.SetActive(true);
        MessageFromIOS.ShowHomePage(false);
        StartCoroutine(InterGoodsByID(id));
    }

    /// <summary>
    /// Unity's Destroy is deferred to the end of the frame, so childCount stays the same during the
    /// loop and indexing by i reaches every child.
    /// </summary>
    private void DestroyGoodsBtns() {
        if(Goods_wrap.transform.childCount == 0)
            return;
        for(int i = 0; i < Goods_wrap.transform.childCount; i++) {
            Destroy(Goods_wrap.transform.GetChild(i).gameObject);
        }
        btnArr_Goods.Clear();
    }

    /// <summary>
    /// 显示全部商品（数量多时）
    /// </summary>
    /// <returns></returns>
    IEnumerator InterGoodsByType() {

        // On any network error the coroutine just stops, which leaves the panel open with no
        // buttons.
        string url = 
         "http://app.shopdemo.example/api/custom/products/" + lastTypeID;
        WWW www = new WWW(url, null, headers);
        yield return www;
        if(www.error != null)
            yield break;

        JsonData jarr = JsonMapper.ToObject(www.text);
        jsons = jarr;
        // One button is made per entry in the "id" array, so the button count follows the
        // response.
        CreateGoodsItem(jarr["id"].Count);
    }

    /// <summary>
    /// 显示单个商品（数量少时）
    /// </summary>
    /// <returns></returns>
    IEnumerator InterGoodsByID(string id) {

        // The reply is kept in jsons and the product opens straight away with no list step.
        string url = 
             "http://app.shopdemo.example/api/product/" + id;
        WWW www = new WWW(url, null, headers);
        yield return www;
        if(www.error != null)
            yield break;

        JsonData jarr = JsonMapper.ToObject(www.text);
        jsons = jarr;
        TestCusGoods(id);
    }

    /// <summary>
    /// 生成单个定制商品
    /// </summary>
    /// <param name="name"></param>
    public void TestCusGoods(string name) {
        // A product still shown is closed first, with its model and menus.
        if(GoodsObj != null)
            ExitCusDetail();
        // Locks vertical camera movement but keeps zoom and horizontal movement free while the
        // product is shown on the cube.
        setDisableControl(false, true, false);
        isCusPanal = true;
        Goods_container.SetActive(false);
        cusdetail.SetActive(true);
        DestroyLoading();
        // Stops any leftover horizontal motion so the new model does not start spinning.
        Controller.cmd.mcoHorizontal = 0;
        lastGoodsID = name;
        // The model root is parented to modelmanage with worldPositionStays false, so it keeps the
        // prefab's local pose under the shared transform.
        GoodsObj = Instantiate(parentObject);
        GoodsObj.transform.SetParent(modelmanage, false);
        GoodsObj.AddComponent<CusGoods>();
        GoodsObj.name = name;
        Debug.Log("第一次创建");
        GoodsObj.transform.GetChild(0).gameObject.SetActive(true);
        GoodsObj.GetComponent<CusGoods>().initGoodCanvas(name);
    }

    /// <summary>
    /// 生成商品列表
    /// </summary>
    /// <param name="num"></param>
    public void CreateGoodsItem(int num) {
        // Buttons are appended to btnArr_Goods, which DestroyGoodsBtns clears, so calling this
        // again without that cleanup would add a second set.
        for(int i = 0; i < num; i++) {
            GameObject btnobj = Instantiate<GameObject>(GoodsBtnPrefabs);
            btnobj.transform.SetParent(Goods_wrap.transform);
            btnobj.transform.localScale = Vector3.one;
            Text text = btnobj.transform.GetChild(1).GetChild(0).GetComponent<Text>();
            text.color = Color.white;
            text.fontSize = 25;
            btnArr_Goods.Add(btnobj);
        }
        LoadGoodsByType();
    }

    /// <summary>
    /// 定制生成器
    /// </summary>
    private void LoadGoodsByType() {
        // Each button gets its own thumbnail coroutine, so all thumbnails download in parallel,
        // one request per product.
        setDisableControl(false, true, false);
        isCusPanal = true;
        for(int i = 0; i < btnArr_Goods.Count; i++) {
            // The loop variable is copied into index and name so each listener closure keeps its
            // own product rather than the last one.
            int index = i;
            if(index >= btnArr_Goods.Count) {
                btnArr_Goods[index].SetActive(false);
                continue;
            }
            string name = jsons["id"][index].ToString();
            StartCoroutine(LoadGoodsBtnImage((string)jsons["thumb_small_file_id"][index], btnArr_Goods[index], name));
            btnArr_Goods[index].SetActive(true);
            Toggle tg = btnArr_Goods[index].transform.GetChild(0).GetComponent<Toggle>();
            tg.group = goodsToggle;
            // Listeners are cleared first so a reused button fires only one handler.
            tg.onValueChanged.RemoveAllListeners();
            tg.onValueChanged.AddListener((bool isOn) => {
                if(isOn) {
                    _banner = "detail:" + name;
                    // The selected product is sent to the host app as "detail:" followed by the id.
                    MessageFromIOS.SendMessageToAPP(_banner);

                    // Opening from the list repeats the TestCusGoods steps inline, without calling
                    // ExitCusDetail first.
                    Goods_container.SetActive(false);
                    cusdetail.SetActive(true);
                    DestroyLoading();
                    Controller.cmd.mcoHorizontal = 0;
                    lastGoodsID = name;
                    GoodsObj = Instantiate(parentObject);
                    GoodsObj.transform.SetParent(modelmanage, false);
                    GoodsObj.AddComponent<CusGoods>();
                    GoodsObj.name = name;
                    Debug.Log("第一次创建");
                    GoodsObj.transform.GetChild(0).gameObject.SetActive(true);
                    GoodsObj.GetComponent<CusGoods>().initGoodCanvas(name);
                    btnArr_Goods[index].transform.GetChild(1).gameObject.SetActive(true);
                    // The toggle is turned back off after the product opens; the else branch hides
                    // the same marker child whenever a toggle goes off.
                    tg.isOn = false;
                } else {
                    btnArr_Goods[index].transform.GetChild(1).gameObject.SetActive(false);
                }
            });
        }
    }

    /// <summary>
    /// 生成商品列表按钮
    /// </summary>
    /// <param name="thumbID"></param>
    /// <param name="mobj"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    IEnumerator LoadGoodsBtnImage(string thumbID, GameObject mobj, string name) {
        // The button is renamed from the product id first, before any download, so it can be found
        // by name even if the image fails.
        mobj.name = name + "btn";
        // A cached sprite is used at once; otherwise the image is fetched through getUrlToLocal,
        // and on error the prefab's own image stays.
        if(thumbImage.ContainsKey(name)) {
            mobj.transform.GetChild(0).GetComponent<Image>().sprite = thumbImage[name];
        } else {
            string url = getUrlToLocal(thumbID);
            WWW www = new WWW(url);
            yield return www;
            if(www.error == null) {
                Image img = mobj.transform.GetChild(0).GetComponent<Image>();
                // The sprite covers the whole downloaded texture with a center pivot (0.5, 0.5).
                img.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.one * 0.5f);
                thumbImage[name] = img.sprite;
                www = null;
                // Runs once per successful download, so it runs as many times as thumbnails had to
                // be fetched.
                Resources.UnloadUnusedAssets();
            }
        }
    }

    /// <summary>
    /// 如果有缓存就调用缓存，否则调用网址
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public string getUrlToLocal(string url) {
        // Keeps only the last path segment as the file name: for "a/b/c.png" the last "/" is at 3
        // and the last "." at 5, giving "c" and "png", so the local check is for
        // persistentDataPath/c.png.
        string tempurl = null;
        int length = url.Length;
        int dian = url.LastIndexOf(".");
        int gang = url.LastIndexOf("/");
        string q = url.Substring(gang + 1, dian - gang - 1);
        string h = url.Substring(dian + 1, length - dian - 1);
        string filename = q + "." + h;
        if(System.IO.File.Exists(Application.persistentDataPath + "/" + filename)) {
            tempurl = "file:///"
                + Application.persistentDataPath + "/" + filename;
        } else {
            tempurl = 
                "http://app.shopdemo.example/api/image/" + url;
        }
        return tempurl;
    }

    /// <summary>
    /// 返回购买商品界面
    /// </summary>
    public void routerBack() {
        // Does nothing unless the panel is visible in the hierarchy.
        if(cusPanal.activeInHierarchy) {
            if(isFullScreen) {
                // ExitFull returns early when isCusPanal is false, so it has to run before that
                // flag is cleared just below.
                ExitFull();
            }
            isCusPanal = false;

            ExitCusDetail();
            shichuan.SetActive(false);
            isFullScreen = false;
            DestroyLoading();
            // Return puts modelmanage back under the cube and hides any mannequin before the
            // camera is reset.
            Return();
            // Clearing the ids means a later Inter or InterByID with the same value reloads
            // instead of only moving the camera.
            lastTypeID = string.Empty;
            lastGoodsID = string.Empty;
            lastID = string.Empty;
            Controller.cmd.mcoHorizontal = 0;
            trCam.DOLocalMove(new Vector3(-0.002631576f, 0.01999998f, -1), 0);
            cusPanal.SetActive(false);
            DestroyGoodsBtns();
            // With lastTypeID now empty and no mannequin, resetCam picks its position from typeID.
            resetCam(0);
            MessageFromIOS.ShowHomePage(true);

        }
    }

    /// <summary>
    /// 开启或关闭模特
    /// </summary>
    public void toggleCharactor() {
        Debug.Log("1111");

        // Try-on only works while canTry is set and the product's product_class_id is not "3".
        if(!canTry)
            return;
        if(detialJson["product_class_id"].ToString() == "3") {
            return;
        }        
        shichuan.SetActive(false);
        returnBtn.SetActive(true);
        Controller.cmd.mcoHorizontal = 0;
        // Sex "2" uses the female mannequin and "1" the male one; any other value changes only the
        // two buttons and the motion reset above.
        switch((string)detialJson["sex"]) {
            case "2":   //女性
                if(!female.activeInHierarchy) {
                    // modelmanage is reparented onto the mannequin keeping its local values, then
                    // raised one unit in world Y.
                    modelmanage.SetParent(female.transform, false);
                    modelmanage.transform.position = new Vector3(modelmanage.transform.position.x, modelmanage.transform.position.y + 1, modelmanage.transform.position.z);
                    female.SetActive(true);
                    isShowPerson = true;
                    setDisableControl(true, true, false);
                    female_legs_container.SetActive(true);
                    returnBtn.SetActive(true);
                    // The female mannequin also shows the leg selector and starts on the first leg
                    // option.
                    LegSetActive(0);

                }
                // Runs even when the mannequin was already shown, moving the camera to the far
                // mannequin view at once.
                resetCam(0);
                break;
            case "1":   //男性
                if(!male.activeInHierarchy) {
                    modelmanage.SetParent(male.transform, false);
                    modelmanage.transform.position = new Vector3(modelmanage.transform.position.x, modelmanage.transform.position.y + 1, modelmanage.transform.position.z);
                    male.SetActive(true);
                    isShowPerson = true;
                    setDisableControl(true, true, false);
                    returnBtn.SetActive(true);

                }
                resetCam(0);
                break;
        }
    }
    /// <summary>
    /// 关闭模特
    /// </summary>
    public void Return() {
        // Undoes toggleCharactor: the model goes back under the cube at local origin and controls
        // return to the cube setting; nothing happens if no mannequin is shown.
        if(isShowPerson) {

            shichuan.SetActive(true);
            modelmanage.SetParent(cube.transform, false);
            modelmanage.transform.localPosition = new Vector3(0, 0, 0);
            female.SetActive(false);
            male.SetActive(false);
            isShowPerson = false;
            setDisableControl(false, true, false);
            female_legs_container.SetActive(false);
            returnBtn.SetActive(false);
            resetCam(0);
        }
    }

    /// <summary>
    /// 相机位置宣称角度复位
    /// </summary>
    /// <param name="during"></param>
    public void resetCam(float during = 0.3f) {
        // The cube turns back to zero rotation over the given duration while the camera moves to a
        // spot picked by mode: the mannequin view at z -4.8, type "3" at z -1.3, or typeID's spot,
        // e.g. "1" at y -0.46, z -2.3.
        Controller.cmd.mcoHorizontal = 0;
        cube.transform.DORotate(new Vector3(0, 0, 0), during);
        if(!isShowPerson) {

            if(lastTypeID == "3") {
                trCam.DOLocalMove(new Vector3(-0.002631576f, -0.05f, -1.3f), during);
            } else {
                switch(typeID) {
                    case "1":
                        trCam.DOLocalMove(new Vector3(-0.002631576f, -0.46f, -2.3f), during);
                        break;
                    case "2":
                        trCam.DOLocalMove(new Vector3(-0.002631576f, -0.06f, -1.3f), during);
                        break;
                    case "3":
                        trCam.DOLocalMove(new Vector3(-0.002631576f, -0.81f, -1.3f), during);
                        break;
                    default:
                        trCam.DOLocalMove(new Vector3(-0.002631576f, -0.06f, -1.3f), during);
                        break;
                }
            }
        } else {
            trCam.DOLocalMove(new Vector3(-0.002631576f, -0.44f, -4.8f), during);
        }
    }

    /// <summary>
    /// Shows only the leg at index i and the marker child of its button; an i outside the list
    /// hides all of them. legs needs at least as many entries as btn_legs.
    /// </summary>
    public void LegSetActive(int i) {
        for(int j = 0; j < btn_legs.Count; j++) {
            if(i == j) {
                legs[j].SetActive(true);
                btn_legs[j].transform.GetChild(0).gameObject.SetActive(true);
            } else {
                legs[j].SetActive(false);
                btn_legs[j].transform.GetChild(0).gameObject.SetActive(false);
            }
        }
    }
    

    /// <summary>
    /// 进入全屏
    /// </summary>
    public void FullScreen() {
        // Only acts while the panel is visible; it hides the panel and resets motion and cube
        // rotation before FullScreenSet moves the camera.
        if(cusPanal.activeInHierarchy) {
            isFullScreen = true;
            cusPanal.SetActive(false);
            // For type "3" with try-on allowed, vertical rotation is enabled and the shoe shadow
            // hidden; ExitFull reverses both.
            if(lastTypeID == "3" && canTry) {
                Controller.cmd.rotVertical = true;
                shoeShadow.SetActive(false);
            }
            Controller.cmd.mcoHorizontal = 0;
            Controller.cmd.mcoY = 0;
            cube.transform.DORotate(new Vector3(0, 0, 0), 0.3f);
            FullScreenSet();
        }
    }

    /// <summary>
    /// 全屏后的相机设置
    /// </summary>
    public void FullScreenSet() {
        // Without a mannequin the zoom range becomes -0.9 to 1.5; ExitFull later restores a
        // maximum of 1.8.
        if(!isShowPerson) {


            Controller.cmd.J_MIN_CAM_Z = -0.9f;
            Controller.cmd.J_MAX_CAM_Z = 1.5f;
            if(lastTypeID == "3") {

                trCam.DOLocalMove(new Vector3(-0.002631576f, 0.11f, -0.7f), 0.3f);
                // Type "3" keeps vertical movement locked; other types unlock every control.
                setDisableControl(false, true, false);
            } else {
                setDisableControl(false, false, false);
                switch(typeID) {
                    case "1":
                        trCam.DOLocalMove(new Vector3(-0.002631576f, -0.3f, -1.6f), 0.3f);
                        // The vertical range is a band of 0.7 either side of the camera's local y
                        // as read at this point; for y -0.46 it is -1.16 to 0.24.
                        Controller.cmd.curMinY = trCam.localPosition.y - 0.7f;
                        Controller.cmd.curMaxY = trCam.localPosition.y + 0.7f;
                        break;
                    case "2":
                        trCam.DOLocalMove(new Vector3(-0.002631576f, 0.1f, -0.7f), 0.3f);
                        Controller.cmd.curMinY = trCam.localPosition.y - 0.5f;
                        Controller.cmd.curMaxY = trCam.localPosition.y + 0.5f;
                        break;
                    case "3":
                        trCam.DOLocalMove(new Vector3(-0.002631576f, -0.65f, -0.7f), 0.3f);
                        Controller.cmd.curMinY = trCam.localPosition.y - 0.5f;
                        Controller.cmd.curMaxY = trCam.localPosition.y + 0.5f;
                        break;
                    default:
                        trCam.DOLocalMove(new Vector3(-0.002631576f, 0.1f, -0.7f), 0.3f);
                        Controller.cmd.curMinY = trCam.localPosition.y - 0.5f;
                        Controller.cmd.curMaxY = trCam.localPosition.y + 0.5f;
                        break;
                }
            }
        } else {
            // With a mannequin shown, only the camera moves; the zoom range and control flags stay
            // as they were.
            trCam.DOLocalMove(new Vector3(-0.002631576f, -0.03f, -3.4f), 0.3f);
        }
    }

    /// <summary>
    /// 退出全屏
    /// </summary>
    public void ExitFull() {
        // Needs both an open customization session and full-screen mode; otherwise nothing
        // changes.
        if(!isCusPanal)
            return;
        if(isFullScreen) {
            Controller.cmd.rotVertical = false;
            if(lastTypeID == "3" && canTry) {
                
                shoeShadow.SetActive(true);
            }
            if(!isShowPerson) {
                // With a mannequin, the controls set by toggleCharactor stay in place.
                setDisableControl(false, true, false);
            }
            Controller.cmd.J_MIN_CAM_Z = -0.9f;
            Controller.cmd.J_MAX_CAM_Z = 1.8f;
            isFullScreen = false;
            cusPanal.SetActive(true);
            Controller.cmd.mcoHorizontal = 0;
            Controller.cmd.mcoY = 0;
            cube.transform.DORotate(new Vector3(0, 0, 0), 0.3f);
            // The camera returns to the same spot resetCam picks after leaving full screen.
            resetCam(0.3f);
        }
    }

    /// <summary>
    /// 退出定制详情
    /// </summary>
    public void ExitCusDetail() {
        // GoodsObj is not set to null, but Unity's overloaded equality reports a destroyed object
        // as null, so TestCusGoods's check still sees it as gone.
        Destroy(GoodsObj);
        for(int i = 0; i < mat_container.transform.childCount; i++) {
            Destroy(mat_container.transform.GetChild(i).gameObject);
        }
        for(int i = 0; i < mainItem_container.transform.childCount; i++) {
            Destroy(mainItem_container.transform.GetChild(i).gameObject);
        }
        for(int i = 0; i < secItem_container.transform.childCount; i++) {
            Destroy(secItem_container.transform.GetChild(i).gameObject);
        }
        for(int i = 0; i < Fig_container.transform.childCount; i++) {
            Destroy(Fig_container.transform.GetChild(i).gameObject);
        }
        // Switches from the detail view back to the product list and hides the left panel.
        cusdetail.SetActive(false);
        left.SetActive(false);
        Goods_container.SetActive(true);
    }

    /// <summary>
    /// Hides the try-on button for id "3" and shows it for any other id.
    /// </summary>
    private void shichuanButton(string id) {
        if(id == "3")
            shichuan.SetActive(false);
        else {
            shichuan.SetActive(true);
        }
    }

    /// <summary>
    /// Destroys the current model but leaves the option containers and panels as they are.
    /// </summary>
    private void hideModel() {
        Destroy(GoodsObj);
    }

    /// <summary>
    /// 关闭角标
    /// </summary>
    private void DestroyLoading() {
        // Hides both the shoe and the clothes corner markers together.
        shoeLoading.SetActive(false);
        clothesLoading.SetActive(false);
    }    


    /// <summary>
    /// Writes three lock flags to Controller.cmd; the calls here use (false, true, false) on the
    /// cube, (true, true, false) with a mannequin and all false in full screen for types other than
    /// "3".
    /// </summary>
    public void setDisableControl(bool scale, bool y, bool x) {
        Controller.cmd.disabledScale = scale;
        Controller.cmd.disabledYMove = y;
        Controller.cmd.disabledXMove = x;
    }
    #endregion
}
/// <summary>
/// Holds one product's ids and the list of its customizable parts.
/// </summary>
public class ProductCusInfo : MonoBehaviour {
    public int id;
    public int tryitID;
    public int typeID;
    public string sexID;
    public string product_class_id;
    public List<ModelTypeCusInfo> modelTypeInfo = new List<ModelTypeCusInfo>();
    /// <summary>
    /// Fills entries already present in modelTypeInfo by index, so the list needs at least as many
    /// entries as the "fbx" array; the int casts expect JSON integers.
    /// </summary>
    public void GetProductCusInfo(JsonData json) {
        id = (int)json["id"];
        tryitID = (int)json["tryit"];
        typeID = (int)json["type"];
        sexID = json["sex"].ToString();
        product_class_id = json["product_class_id"].ToString();
        for(int i = 0; i < json["fbx"].Count; i++) {
            modelTypeInfo[i].GetModelTypeCusInfo(json["fbx"][i]);
        }
    }
}
/// <summary>
/// 商品i金下单个可定制部件
/// </summary>
public class ModelTypeCusInfo : MonoBehaviour {                           //商品下的单个资源
    /// <summary>
    /// Keeps the raw part JSON next to the fields taken out of it.
    /// </summary>
    public JsonData modelTypeInfo_json;                              //部件array             
    public int modelTypeID;                                          //部件id        
    public string modelTypeName;                                     //部件名称
    public List<ModelCusInfo> modelInfo = new List<ModelCusInfo>();
    /// <summary>
    /// Passes each "details" element to the matching existing modelInfo entry, with the same length
    /// rule as the parent.
    /// </summary>
    public void GetModelTypeCusInfo(JsonData json) {
        modelTypeInfo_json = json;
        modelTypeID = (int)json["id"];
        modelTypeName = json["name"].ToString();
        for(int i = 0; i < json["details"].Count; i++) {
            modelInfo[i].GetModelCusInfo(json["details"][i]);
        }
    }
}
/// <summary>
/// 部件里的模型
/// </summary>
public class ModelCusInfo : MonoBehaviour {                                     //部件资源模型
    /// <summary>
    /// Id of this model entry, read from the detail JSON's "id" field.
    /// </summary>
    public int modelid;                                              //部件模型ID        
    /// <summary>
    /// True only when a "material" → "2" array with at least one figure was read without error.
    /// </summary>
    public bool haveFig;                                            //部件是否有印花
    public JsonData modelInfo_json;                                 //部件模型Json数据 
    public string modelName;                                        //模型名称
    public string modelUrl;                                         //单个模型文件路径
    public GameObject modelObj;
    public List<MaterialsCusInfo> materialInfo = new List<MaterialsCusInfo>();
    public List<FigureCusInfo> figureInfo = new List<FigureCusInfo>();
    /// <summary>
    /// The "android_file_id" string is used as the model path, and "material" → "1" fills
    /// materialInfo by index.
    /// </summary>
    public void GetModelCusInfo(JsonData json) {
        modelUrl = (string)json["android_file_id"];
        modelInfo_json = json;
        modelid = (int)json["id"];
        modelName = json["name"].ToString();
        for(int i = 0; i < json["material"]["1"].Count; i++) {
            materialInfo[i].GetMaterialsCusInfo(json["material"]["1"][i]);
        }
        // A missing "2" key or a failing entry ends in the catch and sets haveFig false; an empty
        // "2" array leaves haveFig as it was.
        try {
            if(json["material"]["2"].Count > 0) {
                for(int i = 0; i < json["material"]["2"].Count; i++) {
                    figureInfo[i].GetFigureCusInfo(json["material"]["2"][i]);
                }
                haveFig = true;
            }
        } catch(System.Exception) {
            haveFig = false;
        }
    }
}

/// <summary>
/// 部件材质
/// </summary>
public class MaterialsCusInfo : MonoBehaviour {
    /// <summary>
    /// Id of this material option, read from the "id" field.
    /// </summary>
    public int materialid;                                         //部件材料ID
    public string material_file_id_url;                                   //部件材料缩略图
    public string materialName;                                     //部件材料名称
    public string materialUrl;                                      //部件材料路径URL
    public Texture materialImage;
    public Texture materialTex;
    /// <summary>
    /// Reads id, name, the thumbnail URL and the "uv1_file_id" nested under "materials"; the two
    /// Texture fields are not set here.
    /// </summary>
    public void GetMaterialsCusInfo(JsonData json) {
        materialid = (int)json["id"];
        material_file_id_url = (string)json["thumb_file_id_url"];
        materialName = (string)json["name"];
        materialUrl = (string)json["materials"]["uv1_file_id"];
    }
}
/// <summary>
/// 部件印花
/// <para> 一级分类下包含种类</para>
/// </summary>
public class FigureCusInfo : MonoBehaviour {                                  //部件印花
    /// <summary>
    /// Id of this figure, read from the "id" field.
    /// </summary>
    public int figureid;                                          //印花ID
    public string figure_file_id_url;                                    //印花缩略图
    public string figureName;                                    //印花名字
    public string figureUrl;                                     //印花图片路径URL
    public Texture thumbImage;
    public Texture figureTex;

    /// <summary>
    /// Same field layout as a material entry: thumbnail URL, name and the "materials" →
    /// "uv1_file_id" path.
    /// </summary>
    public void GetFigureCusInfo(JsonData json) {
        figureid = (int)json["id"];
        figure_file_id_url = (string)json["thumb_file_id_url"];
        figureName = (string)json["name"];
        figureUrl = (string)json["materials"]["uv1_file_id"];
    }
}
