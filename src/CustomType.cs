/*
 * Runs a product customization view in which each good gets a container object that holds its own
 * CustomizedMade component, cached in a dictionary keyed by good ID. The two router methods first
 * tear down the previous view state and then call LoadGoodsImage, which creates or reuses the
 * container for the current ID and asks it to load that good. The three private flags (custom
 * panel open, fullscreen, mannequin shown) decide what Return, ExitFull, resetCam and
 * FullScreenSet do, so the order in which these are called matters. Camera framing and input
 * limits are shared with the Controller.cmd and CameraController.cmd singletons and are written
 * here, with camera and cube moves run as DOTween tweens. routerBack destroys every cached
 * container, so the cache lasts only until the next teardown.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using LitJson;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CustomType : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so any script that reads it before this component's Start has run gets
    /// null.
    /// </summary>
    public static CustomType cusInstance = null;

    /// <summary>
    /// 自定义面板
    /// </summary>
    public GameObject cusPanal;
    /// <summary>
    /// 立方体本体
    /// </summary>
    public GameObject cube;
    /// <summary>
    /// 自定义管理面板
    /// </summary>
    public GameObject cusModelManage;
    /// <summary>
    /// 测定自定义
    /// </summary>
    public GameObject testCusPanal;
    /// <summary>
    /// 自定义背景
    /// </summary>
    public GameObject background;
    /// <summary>
    /// 女模特
    /// </summary>
    public GameObject female;
    /// <summary>
    /// 男模特
    /// </summary>
    public GameObject male;
    /// <summary>
    /// 摄像机
    /// </summary>
    public Transform trCam;

    /// <summary>
    /// 商品选项面板
    /// </summary>
    public GameObject shichuan;
    /// <summary>
    /// 返回按钮
    /// </summary>
    public GameObject returnBtn;
    /// <summary>
    /// 装腿面板
    /// </summary>
    public GameObject female_legs_container;
    /// <summary>
    /// 阴影
    /// </summary>
    public GameObject shoeShadow;

    /// <summary>
    /// 父级
    /// </summary>
    public GameObject parentObject;
    /// <summary>
    /// 规格父级
    /// </summary>
    public GameObject spec_container;
    /// <summary>
    /// 规格子面板
    /// </summary>
    public GameObject specMenuPfb;
    /// <summary>
    /// 缩略父级
    /// </summary>
    public GameObject thumbContainer;
    /// <summary>
    /// 缩略子面板
    /// </summary>
    public GameObject thumbMenupfb;
    /// <summary>
    /// 规格按钮预制件
    /// </summary>
    public GameObject specBtnpfb;
    /// <summary>
    /// 缩略图按钮预制件
    /// </summary>
    public GameObject thumbBtnpfb;
    /// <summary>
    /// 按钮组预制件
    /// </summary>
    public ToggleGroup toggleGroupPfb;
    /// <summary>
    /// 透明图片
    /// </summary>
    public Texture transparentImage;
    /// <summary>
    /// loading图
    /// </summary>
    public GameObject loading;
    /// <summary>
    /// 商品基本数据
    /// </summary>
    public JsonData detialJson;
    //是否是自定义面板
    private bool isCusPanal = false;
    //是否处在全屏状态
    private bool isFullScreen = false;
    //是否在看模特
    private bool isShowPerson = false;
    //记录图片是否加载完成 || 画布是否画完
    public bool loadover = false;
    //是否允许转动
    public bool canMove = false;
    //记录是否为只读
    public bool isReadOnlyCus = false;
    //记录是否为专柜订单
    public bool isOrderinter = false;
    //缓存模型
    public GameObject currentCus = null;
    //商品模型缓存
    private Dictionary<string, GameObject> GoodsModel = new Dictionary<string, GameObject>();
    //人物腿部模型
    public List<GameObject> legs = new List<GameObject>();
    //选择腿的按钮
    public List<GameObject> btn_legs = new List<GameObject>();
    //插图地址
    public string logoUrl = string.Empty;
    //当前产品id
    public string currentGoodID = string.Empty;
    //当前的模型id
    public string goodTypeID = string.Empty;
    //产品ID
    public string typeID = string.Empty;
    //只读属性区域
    public List<string> readOnlyValsids = new List<string>();

    private void Start()
    {
        cusInstance = this;
    }

    /// <summary>
    /// 重新开始自定义
    /// </summary>
    /// <param name="typeID">模型类型id</param>
    /// <param name="goodsID">商品id</param>
    public void routerToGoods(string typeID, string goodsID)
    {
        // routerBack clears currentGoodID and goodTypeID to empty, so the new IDs must be stored
        // only after the teardown calls.
        CameraController.cmd.canMove = true;
        ModelType.goodsInstance.routerBack();
        routerBack();
        goodTypeID = typeID;
        currentGoodID = goodsID;
        // A goodTypeID of "3" turns off the CameraController component on the main camera; every
        // other value turns it back on.
        if (goodTypeID == "3")
        {
            Camera.main.GetComponent<CameraController>().enabled = false;
        }
        else
        {
            Camera.main.GetComponent<CameraController>().enabled = true;
        }
        LoadGoodsImage();
    }

    /// <summary>
    /// 只读路由跳转到商品
    /// </summary>
    /// <param name="goodsID"></param>
    public void ReadOnlyRouterToGoods(string goodsID)
    {
        // Repeats most of routerBack's teardown, but leaves isOrderinter and isReadOnlyCus as they
        // were and leaves CameraController alone. goodTypeID ends up empty, so resetCam and the
        // fullscreen checks fall through to the typeID and product_class_id branches.
        ModelType.goodsInstance.routerBack();
        if (isFullScreen)
        {
            //退出全屏
            ExitFull();
        }
        //清除人物
        if (currentCus != null)
        {
            // The object is deactivated at once because Destroy only takes effect at the end of
            // the frame.
            currentCus.SetActive(false);
            Destroy(currentCus);
            currentCus = null;
        }
        isCusPanal = false;
        loading.SetActive(false);
        background.SetActive(false);
        loadover = false;
        isFullScreen = false;
        Return();
        currentGoodID = string.Empty;
        goodTypeID = string.Empty;
        returnBtn.SetActive(false);
        female_legs_container.SetActive(false);
        shichuan.SetActive(false);
        Controller.cmd.mcoHorizontal = 0;

        cusPanal.SetActive(false);
        hideModel();
        currentGoodID = goodsID;
        LoadGoodsImage();
    }

    void Update()
    {
        // Taps are handled only once loading is done and rotation is allowed. Both flags are set
        // from outside this class, and the teardown clears loadover.
        if (loadover && canMove)
        {
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
            {
                if (IsPointerOverUIObject())
                {
                    return;
                }
                else
                {
                    // A tap that hits no UI tells the current good's CustomizedMade to hide its
                    // secondary item with a 0.5 argument. This assumes LoadGoodsImage has already
                    // added an entry for currentGoodID.
                    GoodsModel[currentGoodID].GetComponent<CustomizedMade>().HideSecItem(0.5f);
                }
            }
        }
    }

    /// <summary>
    /// 判断点击区域
    /// </summary>
    /// <returns></returns>
    private bool IsPointerOverUIObject()
    {
        // Uses the mouse position for both mouse and touch input and raycasts it through every
        // raycaster registered with the current EventSystem. Any hit counts as being over UI.
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        return results.Count > 0;
    }

    /// <summary>
    /// 设置子菜单 
    /// </summary>
    public void TransmitValID(string valid)
    {
        // Passes the value ID on to the current good's component. It relies on the same dictionary
        // entry that LoadGoodsImage creates.
        GoodsModel[currentGoodID].GetComponent<CustomizedMade>().GetValidAndSetBtn(valid);
    }

    /// <summary>
    /// 加载选中的商品图片
    /// </summary>
    private void LoadGoodsImage()
    {
        background.SetActive(true);
        // Allows zoom and horizontal drag and blocks vertical drag, the same limits the cube view
        // uses elsewhere.
        setDisableControl(false, true, false);
        isCusPanal = true;
        shichuan.SetActive(false);
        Controller.cmd.mcoHorizontal = 0f;
        // A container is built only the first time an ID is seen. Returning to the same good
        // before a teardown reuses the existing object and component.
        if (!GoodsModel.ContainsKey(currentGoodID))
        {
            GameObject obj = GameObject.Instantiate(parentObject);
            // worldPositionStays is false, so the copy keeps the prefab's local transform under
            // cusModelManage.
            obj.transform.SetParent(cusModelManage.transform, false);
            obj.AddComponent<CustomizedMade>();
            obj.name = currentGoodID;
            GoodsModel.Add(currentGoodID, obj);
        }

        //遍历集合将子物体设为隐藏
        foreach (GameObject model in GoodsModel.Values)
        {
            // Hides child 0 of every cached container, the current one included, before
            // InterByGoodid runs on the current one. Each instance of parentObject must therefore
            // have at least one child.
            model.transform.GetChild(0).gameObject.SetActive(false);
        }
        cusPanal.SetActive(true);
        GoodsModel[currentGoodID].GetComponent<CustomizedMade>().InterByGoodid(currentGoodID);
    }


    /// <summary>
    /// 回复自定义详情
    /// </summary>
    /// <param name="str"></param>
    public void ResumeCustomDetail(string str)
    {
        // Works only while the custom panel is open and a model is held in currentCus. "1" shows
        // the background, "0" hides it, and any other string changes nothing.
        if (!isCusPanal) { return; }
        if (currentCus != null)
        {
            if (str == "1")
            {
                //显示
                background.SetActive(true);
            }
            else if (str == "0")
            {
                background.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 路由返回
    /// </summary>
    public void routerBack()
    {
        // ExitFull checks isCusPanal and isFullScreen, so it has to run before these flags are
        // cleared below.
        if (isFullScreen)
        {
            //退出全屏
            ExitFull();
        }
        //清除人物
        if (currentCus != null)
        {
            currentCus.SetActive(false);
            Destroy(currentCus);
            currentCus = null;
        }
        isOrderinter = false;
        isReadOnlyCus = false;
        isCusPanal = false;
        loading.SetActive(false);
        background.SetActive(false);
        loadover = false;
        // This is set again because ExitFull does nothing when isCusPanal is already false, and
        // that would otherwise leave the fullscreen flag set.
        isFullScreen = false;
        // Return checks isShowPerson, so a mannequin view is undone and cusModelManage is put back
        // on the cube before the panels are hidden.
        Return();
        currentGoodID = string.Empty;
        goodTypeID = string.Empty;
        returnBtn.SetActive(false);
        female_legs_container.SetActive(false);
        shichuan.SetActive(false);
        Controller.cmd.mcoHorizontal = 0;

        cusPanal.SetActive(false);
        // Destroys every cached container, so the next LoadGoodsImage call builds a fresh one.
        hideModel();
    }

    /// <summary>
    /// 切换人和立方体
    /// </summary>
    public void toggleCharactor()
    {
        // Goods whose product_class_id is "3" never switch to a mannequin. detialJson must be
        // filled in before this is called.
        if (detialJson["product_class_id"].ToString() == "3")
        {
            return;
        }

        shichuan.SetActive(false);
        CameraController.cmd.canMove = false;

        // Only "2" (female) and "1" (male) do anything. For any other value the method has already
        // hidden shichuan and locked the camera but shows no mannequin.
        switch ((string)detialJson["sex"])
        {
            //女
            case "2":
                if (!female.activeInHierarchy)
                {
                    cusModelManage.transform.SetParent(female.transform, false);
                    cusModelManage.transform.localPosition = new Vector3(0, 1, 0);
                    // isShowPerson is set before resetCam(0), so resetCam picks the distant
                    // mannequin framing and jumps there without animation.
                    isShowPerson = true;
                    resetCam(0);
                    // Zooming and vertical drag are blocked while the mannequin is shown.
                    // Horizontal drag is still allowed.
                    setDisableControl(true, true, false);
                    if (typeID == "1")
                    {
                        //女款隐藏配饰
                        female_legs_container.SetActive(false);
                    }
                    else
                    {
                        //女款显示配饰
                        female_legs_container.SetActive(true);
                    }
                    returnBtn.SetActive(true);

                    // Starts the female mannequin with the first leg model and its button marker
                    // shown.
                    LegSetActive(0);

                    female.SetActive(true);
                }
                break;
            //男
            case "1":
                if (!male.activeInHierarchy)
                {
                    cusModelManage.transform.SetParent(male.transform, false);
                    cusModelManage.transform.localPosition = new Vector3(0, 1, 0);
                    isShowPerson = true;
                    resetCam(0);
                    setDisableControl(true, true, false);
                    returnBtn.SetActive(true);
                    male.SetActive(true);
                }
                break;
        }
    }

    /// <summary>
    /// 隐藏腿
    /// </summary>
    /// <param name="i">当前腿下标</param>
    public void LegSetActive(int i)
    {
        // Loops over btn_legs and indexes legs at the same positions, so legs needs at least as
        // many entries. For example, i = 1 with three buttons shows legs[1] and the marker on
        // button 1 and hides the other two. Any i outside the range hides them all.
        for (int index = 0; index < btn_legs.Count; index++)
        {
            if (i == index)
            {
                legs[index].SetActive(true);
                btn_legs[index].transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                legs[index].SetActive(false);
                btn_legs[index].transform.GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 模特还原立方体
    /// </summary>
    public void Return()
    {
        // Does nothing unless a mannequin is shown, so it can be called safely during every
        // teardown.
        if (isShowPerson)
        {
            CameraController.cmd.canMove = true;
            shichuan.SetActive(true);
            cusModelManage.transform.SetParent(cube.transform, false);
            cusModelManage.transform.localPosition = new Vector3(0, 0, 0);
            female.SetActive(false);
            male.SetActive(false);
            // The flag is cleared before resetCam(0) so that the cube framing is chosen in place
            // of the mannequin framing.
            isShowPerson = false;
            setDisableControl(false, true, false);
            female_legs_container.SetActive(false);
            returnBtn.SetActive(false);
            resetCam(0);
        }
    }

    /// <summary>
    /// 还原摄像机
    /// </summary>
    /// <param name="during">动画速度</param>
    public void resetCam(float during = 0.3f)
    {
        Controller.cmd.mcoHorizontal = 0;
        // The cube's rotation is reset on every call, whichever branch runs after it.
        cube.transform.DORotate(new Vector3(0, 0, 0), during);
        if (!isShowPerson)
        {
            // This branch moves the camera without touching J_MAX_CAM_Z, so the last value written
            // stays in effect.
            if (goodTypeID == "3")
            {
                trCam.DOLocalMove(new Vector3(-0.002631576f, 0.1f, -1f), during);
            }
            else
            {
                switch (typeID)
                {
                    case "1":
                        //裤子
                        trCam.DOLocalMove(new Vector3(-0.002631576f, -0.3f, -2f), during);
                        // The pants framing sits further back at z -2 and allows a zoom limit of
                        // 2. Every other typeID uses a limit of 1.
                        Controller.cmd.J_MAX_CAM_Z = 2f;
                        break;
                    case "2":
                        //上衣
                        trCam.DOLocalMove(new Vector3(-0.002631576f, 0.1f, -1f), during);
                        Controller.cmd.J_MAX_CAM_Z = 1f;
                        break;
                    case "3":
                        //鞋子
                        trCam.DOLocalMove(new Vector3(-0.002631576f, -0.65f, -1f), during);
                        Controller.cmd.J_MAX_CAM_Z = 1f;
                        break;
                    default:
                        trCam.DOLocalMove(new Vector3(-0.002631576f, 0.1f, -1f), during);
                        Controller.cmd.J_MAX_CAM_Z = 1f;
                        break;
                }
            }
        }
        else
        {
            // The mannequin framing changes only the position and leaves Controller's zoom limits
            // as they are.
            trCam.DOLocalMove(new Vector3(-0.002631576f, -0.03f, -3.4f), during);
        }
    }

    /// <summary>
    /// 开启全屏
    /// </summary>
    public void FullScreen()
    {
        // Has effect only while the custom panel is shown. It hides the panel and marks the view
        // as fullscreen.
        if (cusPanal.activeInHierarchy)
        {
            isFullScreen = true;
            cusPanal.SetActive(false);
            // The || stops early when goodTypeID is "3", so detialJson is read only for other
            // types.
            if (goodTypeID == "3" ||
                detialJson["product_class_id"].ToString() == "3")
            {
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
    /// 全屏设置
    /// </summary>
    public void FullScreenSet()
    {
        // Sets the zoom range to -0.9 to 1.5 for the cube view. The mannequin branch below leaves
        // the range unchanged.
        if (!isShowPerson)
        {
            CameraController.cmd.canMove = true;
            Controller.cmd.J_MIN_CAM_Z = -0.9f;
            Controller.cmd.J_MAX_CAM_Z = 1.5f;

            if (goodTypeID == "3" ||
                detialJson["product_class_id"].ToString() == "3")
            {
                //鞋子       
                trCam.DOLocalMove(new Vector3(-0.002631576f, 0.11f, -0.7f), 0.3f);
                setDisableControl(false, true, false);
            }
            else
            {
                //不是人时才设置
                setDisableControl(false, true, false);
                switch (typeID)
                {
                    case "1":

                        trCam.DOLocalMove(new Vector3(-0.002631576f, -0.3f, -1.6f), 0.3f);
                        // The bounds are taken from the camera height at the moment of the call,
                        // because the tween on the line above has not moved it yet. For example, a
                        // current y of 0.1 gives a vertical range of -0.6 to 0.8.
                        Controller.cmd.curMinY = trCam.localPosition.y - 0.7f;
                        Controller.cmd.curMaxY = trCam.localPosition.y + 0.7f;
                        break;
                    case "2":
                        //上衣
                        trCam.DOLocalMove(new Vector3(-0.002631576f, 0.1f, -0.7f), 0.3f);
                        // The tops, shoes and default cases all use a narrower window of ±0.5
                        // around the current height.
                        Controller.cmd.curMinY = trCam.localPosition.y - 0.5f;
                        Controller.cmd.curMaxY = trCam.localPosition.y + 0.5f;
                        break;
                    case "3":
                        //鞋子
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

        }
        else
        {
            CameraController.cmd.canMove = false;
            trCam.DOLocalMove(new Vector3(-0.002631576f, -0.03f, -3.4f), 0.3f);
        }
    }

    /// <summary>
    /// 立方体退出全屏
    /// </summary>
    public void ExitFull()
    {
        // Has effect only when the custom panel is open and the view is in fullscreen.
        if (isCusPanal)
        {
            if (isFullScreen)
            {
                CameraController.cmd.canMove = true;
                Controller.cmd.rotVertical = false;
                if (goodTypeID == "3" ||
                        detialJson["product_class_id"].ToString() == "3")
                {
                    // Brings back the shadow and the horizontal-only rotation that FullScreen
                    // changed for the same type check.
                    shoeShadow.SetActive(true);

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

                // The zoom range is reset here, but resetCam below may overwrite J_MAX_CAM_Z
                // again. With typeID "1" in the cube view, the limit ends up at 2.
                Controller.cmd.J_MIN_CAM_Z = -0.9f;
                Controller.cmd.J_MAX_CAM_Z = 1.5f;
                isFullScreen = false;
                cusPanal.SetActive(true);
                Controller.cmd.mcoHorizontal = 0f;
                Controller.cmd.mcoY = 0;
                cube.transform.DORotate(new Vector3(0, 0, 0), 0.3f);
                // Calls resetCam with its default 0.3 duration, so leaving fullscreen animates
                // back to the normal framing.
                resetCam();
            }
        }
    }

    /// <summary>
    /// 点击详情隐藏当前的模型
    /// </summary>
    public void hideModel()
    {
        foreach (var item in GoodsModel)
        {
            // Unity's bool conversion skips containers that have already been destroyed, so none
            // is destroyed twice.
            if (item.Value)
            {
                Destroy(item.Value);
            }
        }
        GoodsModel.Clear();
        // Runs after Clear so that the dictionary no longer holds the destroyed objects when
        // unused assets are released.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 设置是否允许操作
    /// </summary>
    /// <param name="scale">是否禁止缩放</param>
    /// <param name="y">是否禁止拖动-y</param>
    /// <param name="x">是否禁止拖动-x</param>
    public void setDisableControl(bool scale, bool y, bool x)
    {
        // Each argument set to true disables that input. For example, (false, true, false) allows
        // zoom and horizontal drag and blocks vertical drag.
        Controller.cmd.disabledScale = scale;
        Controller.cmd.disabledYMove = y;
        Controller.cmd.disabledXMove = x;
    }
}
