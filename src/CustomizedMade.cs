/*
 * Builds a product customization view: it fetches one product's JSON, turns its specs, detail
 * models and materials into menus of toggles, and applies models or textures as values are picked.
 * Control runs InterByGoodid → LoadByGoodid → loadGoodInfo, which parses the JSON and hands it to
 * the store. CallbackCus then starts a chain: LoadAllModels → OnModelLoaded → LoadAllMaterials →
 * OnMaterialLoaded → RemoveSpecItem → CreateSpecMenu → BindingMainbtnAndSecItem, which finally
 * sets loadOver. Specs, details and materials are linked by id: a spec value id equals a detail's
 * or material's `valid`, and a material's fbx_detail_id keys the detail whose model receives its
 * texture. The toggle listeners share lastBtn, isMove and LingZiSpecIndex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// 存储details模型相关的信息，并创建实例。
/// </summary>
public class DetailsInfo
{
    /// <summary>
    /// Key of this detail in CustomizedMade.detailsInfo; materials point back to it through
    /// fbx_detail_id.
    /// </summary>
    public string id = string.Empty;
    public string fbx_file_id = string.Empty;
    /// <summary>
    /// The spec value id this model stands for; "0" marks a model that OnModelLoaded shows from the
    /// start and that DownloadMetrailThumb prefers.
    /// </summary>
    public string valid = string.Empty;
    public string thumb_file_id = string.Empty;
    /// <summary>
    /// thumbImage and model are empty after parsing and are filled by the loaders; OnModelLoaded
    /// waits until every model is non-null.
    /// </summary>
    public Texture thumbImage;
    public GameObject model;
    public DetailsInfo()
    {

    }

    public void GetdetailsInfo(JsonData json)
    {
        this.id = json["id"].ToString();
        // The model file id comes from android_file_id; the explicit (string) cast needs a JSON
        // string there, whereas the ToString calls below also accept numbers.
        this.fbx_file_id = (string)json["android_file_id"];
        this.valid = json["valid"].ToString();
        this.thumb_file_id = json["thumb_file_id"].ToString();
    }
}

/// <summary>
/// 存储materials材质相关的信息，并创建实例。
/// </summary>
public class MaterialsInfo
{
    public string id = string.Empty;
    public string thumb_file_id = string.Empty;
    public string material_file_id = string.Empty;
    public string valid = string.Empty;
    /// <summary>
    /// Key into detailsInfo for the model whose renderer gets this material's texture.
    /// </summary>
    public string fbx_detail_id = string.Empty;
    /// <summary>
    /// Spec value id that BaseChangeWithOther selects when this material is applied, only used when
    /// isBaseModel is true and the id is not "0".
    /// </summary>
    public string BaseLinkId = string.Empty;
    public bool isBaseModel;
    /// <summary>
    /// "1" puts the texture in the renderer's main texture; any other value puts it in the shader's
    /// _UV2Tex slot.
    /// </summary>
    public string uv = string.Empty;
    /// <summary>
    /// The name "upload" marks a user-picked logo material: it may have no texture yet and still
    /// does not hold back OnMaterialLoaded.
    /// </summary>
    public string name = string.Empty;
    public Texture thumbImage;
    /// <summary>
    /// Set by MaterialsLoader; OnMaterialLoaded treats a null here as still loading.
    /// </summary>
    public Texture materialImage;

    public MaterialsInfo()
    {

    }

    public void GetmaterialsInfo(JsonData json)
    {
        this.id = json["id"].ToString();
        this.valid = json["valid"].ToString();
        this.thumb_file_id = (string)json["thumb_file_id"];
        this.material_file_id = (string)json["material_file_id"];
        this.fbx_detail_id = json["fbx_detail_id"].ToString();
        this.uv = json["uv"].ToString();
        this.name = json["name"].ToString();
        // Any base_id other than the string "0" makes this a base material, so "0" gives false and
        // "12" gives true.
        this.isBaseModel = json["base_id"].ToString() == "0" ? false : true;
        this.BaseLinkId = json["link_id"].ToString();
    }
}

/// <summary>
/// A MonoBehaviour that owns one product's customization panel, its parsed data and all toggle
/// listeners built from it.
/// </summary>
public class CustomizedMade : MonoBehaviour
{
    DownLoad store; //读取json，并解析的资源文件的管理脚本
    GameObject cusPanal;//定制ui面板

    List<SpecInfo> matSpec = new List<SpecInfo>();//存储具有material表现的规格，用于router
    List<SpecInfo> DetSpec = new List<SpecInfo>();//存储具有model表现的规格，用于router
    /// <summary>
    /// Specs in menu order; RemoveSpecItem prunes it, its indices match the main buttons, and
    /// LingZiSpecIndex points into it.
    /// </summary>
    List<SpecInfo> specsInfo = new List<SpecInfo>();
    Dictionary<string, DetailsInfo> detailsInfo = new Dictionary<string, DetailsInfo>();//存储detail每个模型信息
    Dictionary<string, MaterialsInfo> materialsInfo = new Dictionary<string, MaterialsInfo>();//存储material每个材质信息
    Dictionary<MaterialsInfo, DetailsInfo> materialAndDetail = new Dictionary<MaterialsInfo, DetailsInfo>();//存储每个材质对应的模型
    private GameObject modelObject;//鞋面模型的载体节点
    private GameObject shichuan;
    private GameObject shoeShadow;//鞋脸和袜面影子的载体节点

    /// <summary>
    /// Remembered so BindingMainbtnAndSecItem shows the shoe model only if CustomType still has
    /// this product as current.
    /// </summary>
    string goodID = string.Empty;
    Dictionary<GameObject, SpecInfo> btnAndSpecInfo = new Dictionary<GameObject, SpecInfo>();//规格名称按钮，和规格的信息的一一对应关系

    //loadover为加载完成和初始化加载完成的标记，同时它也是开始界面在接收到事件完成后判断进入下一步的标记
    bool loadOver = false;

    private GameObject loading;
    private GameObject testCusPanal;
    private GameObject qingkong;
    private GameObject spec_container;
    private GameObject specMenu;
    private GameObject specMenuPfb;
    private GameObject thumbContainer;
    private GameObject thumbMenupfb;
    private GameObject specBtnpfb;
    private GameObject thumbBtnpfb;
    private ToggleGroup toggleGroupPfb;
    private ToggleGroup toggleGroupMain;
    private Texture transparentImage;
    private Shader newShader;

    /// <summary>
    /// Shared by every spec's value toggles, so re-picking the value picked last does nothing even
    /// across specs.
    /// </summary>
    private GameObject lastBtn; //记录上一个使用了的规格按钮
    /// <summary>
    /// Zero means "not yet captured"; the first main toggle stores the panel's X here before
    /// sliding it.
    /// </summary>
    private int specPanelPositionX; //规格面板的原始横坐标

    bool firstShow = true; //首次显示材质的标记

    /// <summary>
    /// Holds the first successfully parsed product JSON; while it is non-null loadGoodInfo ignores
    /// further responses.
    /// </summary>
    JsonData jsons; //详情信息
    private GameObject cusModel; //用于加载模型的节点

    /// <summary>
    /// Gathers shared references from CustomType.cusInstance and clones the panel prefab under
    /// cusPanal; the child indices assume the prefab layout of thumb container at 0, spec container
    /// at 1, and the clear button as child 0 of the spec container.
    /// </summary>
    private void Awake()
    {
        cusPanal = CustomType.cusInstance.cusPanal;
        store = DownLoad.store;
        specMenuPfb = CustomType.cusInstance.specMenuPfb;
        thumbMenupfb = CustomType.cusInstance.thumbMenupfb;
        thumbBtnpfb = CustomType.cusInstance.thumbBtnpfb;
        specBtnpfb = CustomType.cusInstance.specBtnpfb;
        toggleGroupPfb = CustomType.cusInstance.toggleGroupPfb;
        shichuan = CustomType.cusInstance.shichuan;
        loading = CustomType.cusInstance.loading;
        // The shoe model holder is expected as this object's first child; loaded detail models are
        // parented under it.
        modelObject = transform.GetChild(0).gameObject;
        transparentImage = CustomType.cusInstance.transparentImage;

        testCusPanal = Instantiate(CustomType.cusInstance.testCusPanal);
        testCusPanal.transform.SetParent(cusPanal.transform, false);
        spec_container = testCusPanal.transform.GetChild(1).gameObject;
        thumbContainer = testCusPanal.transform.GetChild(0).gameObject;
        qingkong = spec_container.transform.GetChild(0).gameObject;

        // The shader must expose a "_UV2Tex" property, which OnModelLoaded,
        // SetMaterialTextureByUrl and OnqingkongClick all write.
        newShader = Shader.Find("TextureForUV1");
    }

    /// <summary>
    /// Opens the panel for a product: if the menus were already built it resets and reselects them,
    /// otherwise it shows the loading indicator and starts the load chain.
    /// </summary>
    public void InterByGoodid(string goodid)
    {
        testCusPanal.SetActive(true);
        CustomType.cusInstance.currentCus = testCusPanal;

        //如果是展示模式，则cusPanel在屏幕之外，否则使用300的偏移量
        if (CustomType.cusInstance.isReadOnlyCus)
        {
            // With isMove false, HideSecItem below leaves the panel where it is, so the -1000
            // position set next stays in place.
            isMove = false; //先强行隐藏规格菜单栏
            testCusPanal.GetComponent<RectTransform>().localPosition = new Vector3(-1000f, 0f, 0f); //一次性将cusPanel移出屏幕
        }
        else
        {
            testCusPanal.GetComponent<RectTransform>().localPosition = new Vector3(-300f, 0f, 0f); //硬编码，将cusPanel置为偏移300的状态
        }

        // Reuse path: the menus, models and listeners from the earlier build are kept and only
        // their state is reset.
        if (loadOver)
        {
            // A zero duration makes the panel snap back to its captured X instead of animating.
            HideSecItem(0f); //0秒读取，隐藏规格菜单
            toggleGroupMain.SetAllTogglesOff();
            loading.SetActive(false);
            // For a tryit product this hides shichuan, and the check further down shows it again.
            shichuanSetup();
            CustomType.cusInstance.loadover = true; //标记经过初始化定制模式和商品详情
            modelObject.SetActive(true);           //将鞋面模型设为激活
            CustomType.cusInstance.detialJson = jsons;
            specMenu.SetActive(true);              //规格菜单设为激活
            if (CustomType.cusInstance.isReadOnlyCus)
            {
                ReadOnlyCus(); //将toggle被选中的状态默认设置好
            }
            else
            {
                // Each spec's first value is switched on, which fires the listeners bound in
                // BindingSecbtnAndDetail or BindingSecbtnAndMaterial and so updates models and
                // reports the id to the phone.
                for (int j = 0; j < specsInfo.Count; j++)
                {
                    specsInfo[j].valsinfo[0].btn.transform.GetChild(0).GetComponent<Toggle>().isOn = true;
                }
            }
            if (jsons["tryit"].ToString() == "1") //如果产品设置为显示logo层
            {
                shichuan.SetActive(true);//设置logo层的鞋
            }
            if (jsons["product_class_id"].ToString() == "3") //如果是鞋脸类型产品
            {
            }
        }
        else
        {
            // Only this path records goodID, which BindingMainbtnAndSecItem compares with the
            // current good id once the build ends.
            goodID = goodid;
            loading.SetActive(true);
            LoadByGoodid(goodid);
        }
    }

    private void LoadByGoodid(string goodid)
    {
        // loadOver stays false until BindingMainbtnAndSecItem finishes. Until then a new
        // InterByGoodid call starts another load instead of reusing the menus. Once the product
        // JSON is parsed its materials are kept, because a later response is ignored.
        loadOver = false;
        if (jsons == null)
            materialsInfo.Clear();
        StartCoroutine(loadGoodInfo(goodid));
    }

    /// <summary>
    /// Fetches the product JSON; read-only order mode uses an order endpoint instead of the product
    /// endpoint.
    /// </summary>
    IEnumerator loadGoodInfo(string id)
    {
        string url = "http://shop.example/api/product/" + id;
        if (CustomType.cusInstance.isReadOnlyCus && CustomType.cusInstance.isOrderinter)
        {
            url = "http://shop.example/api/order/product/show/" + id;
        }
        WWW www = new WWW(url);
        yield return www;

        if (www.error == null)
        {
            // Only the first successful response is parsed, so specsInfo, detailsInfo and
            // materialsInfo are filled once.
            if (jsons == null)
            {
                JsonData Jsons = JsonMapper.ToObject(www.text);
                // The "content" field is blanked before the JSON is stored and shared through
                // CustomType.
                Jsons["content"] = string.Empty;
                jsons = Jsons;
                CustomType.cusInstance.goodTypeID = Jsons["product_class_id"].ToString();
                CustomType.cusInstance.typeID = Jsons["type"].ToString();
                CustomType.cusInstance.detialJson = Jsons;
                if (CustomType.cusInstance.isReadOnlyCus && CustomType.cusInstance.isOrderinter)
                {
                    // Order mode builds one single-value spec per saved value id, named by its
                    // index, so two saved ids become specs "0" and "1" with one value each.
                    List<string> labelsValidList = CustomType.cusInstance.readOnlyValsids;
                    for (int i = 0; i < labelsValidList.Count; i++)
                    {
                        SpecInfo specInfo = new SpecInfo();
                        specInfo.name = string.Empty + i;

                        ValsInfo valInfo = new ValsInfo();
                        valInfo.id = labelsValidList[i];

                        specInfo.valsinfo.Add(valInfo);
                        specInfo.valCount = 1;
                        specsInfo.Add(specInfo);
                    }
                }
                else
                {
                    // LingZiSpecIndex ends at the last spec whose name contains "领型" or equals
                    // "拼色"; with such specs at 1 and 3 it becomes 3.
                    for (int i = 0; i < Jsons["spec"].Count; i++)
                    {
                        SpecInfo specInfo = new SpecInfo();
                        specInfo.GetSpecInfo(Jsons["spec"][i]);
                        if (specInfo.name.IndexOf("领型") != -1)
                        {
                            LingZiSpecIndex = i;
                        }
                        if (specInfo.name == "拼色")
                        {
                            LingZiSpecIndex = i;
                        }
                        specsInfo.Add(specInfo);
                    }
                }
                for (int i = 0; i < Jsons["fbx"]["details"].Count; i++)
                {
                    DetailsInfo detail = new DetailsInfo();
                    detail.GetdetailsInfo(Jsons["fbx"]["details"][i]);
                    // Dictionary.Add throws on a repeated id, which stops the parse.
                    detailsInfo.Add(detail.id, detail);
                }
                for (int i = 0; i < Jsons["fbx"]["material"].Count; i++)
                {
                    MaterialsInfo material = new MaterialsInfo();
                    material.GetmaterialsInfo(Jsons["fbx"]["material"][i]);
                    materialsInfo.Add(material.id, material);
                }
                // The store gets the parsed JSON; the load chain resumes when CallbackCus is
                // called.
                store.jsonToLoadResourcesCus(Jsons);
                shichuanSetup();
                CustomType.cusInstance.resetCam(0f);
            }
        }
        else
        {
            // On a failed request loadOver stays false, so the next InterByGoodid call requests
            // the product again.
            Debug.Log("error");
            loading.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the shichuan layer for products whose tryit flag is "1"; other products leave it
    /// untouched.
    /// </summary>
    private void shichuanSetup()
    {
        if (jsons["tryit"].ToString() == "1") //如果产品设置为显示logo层
        {
            shichuan.SetActive(false);//不显示尝鞋层
        }
    }

    //用于回调，组合后
    public void CallbackCus()
    {
        // Starts the model and material loading chain that ends with the menus built.
        LoadAllModels();
    }

    /// <summary>
    /// Starts one load per detail, each reporting to OnModelLoaded.
    /// </summary>
    private void LoadAllModels()
    {
        foreach (DetailsInfo p in detailsInfo.Values)
        {
            StartCoroutine(new ModelLoader(p).loadGoodModel(OnModelLoaded));
        }
    }

    //载入模型之后的操作：
    private void OnModelLoaded()
    {
        bool canLoad = true;
        foreach (DetailsInfo p in detailsInfo.Values)
        {
            if (p.model == null)
            {
                canLoad = false;
                break;
            }
            p.model.transform.SetParent(modelObject.transform, false);
            // Detail models sit one world unit below the holder.
            p.model.transform.position = new Vector3(modelObject.transform.position.x, modelObject.transform.position.y - 1, modelObject.transform.position.z);
            // Switching to the two-layer shader and filling _UV2Tex with the transparent image
            // keeps the second layer invisible until a non-uv1 material sets it.
            p.model.transform.GetComponent<Renderer>().material.shader = newShader;
            p.model.transform.GetComponent<Renderer>().material.SetTexture("_UV2Tex", transparentImage);
            // Models whose valid is "0" are shown at once; the others stay hidden until their spec
            // value is picked.
            if (p.valid == "0")
            {
                p.model.SetActive(true);
            }else
            {
                p.model.SetActive(false);
            }
        }
        if (canLoad)
        {
            LoadAllMaterials();
        }
    }

    private void LoadAllMaterials()
    {
        foreach (MaterialsInfo m in materialsInfo.Values)
        {
            StartCoroutine(new MaterialsLoader(m).loadGoodMaterial(OnMaterialLoaded));
        }
    }

    /// <summary>
    /// Waits until every non-upload material has its texture, then builds the menus once.
    /// </summary>
    private void OnMaterialLoaded()
    {
        bool canCreate = true;
        foreach (MaterialsInfo m in materialsInfo.Values)
        {
            if (m.materialImage == null)
            {
                if (m.name != "upload")
                {
                    canCreate = false;
                    break;
                }
            }
        }
        // specMenu is set once the menus are built, so a later callback (such as the upload
        // material's own) does not build them again.
        if (canCreate && specMenu == null)
        {
            RemoveSpecItem();
        }
    }

    //遍历所有规格信息，同时查询detail和material是否存在规格商品的信息，不存在则在规格列表中删除相应的规格数据，同时删除相应数量
    private void RemoveSpecItem()
    { 
        for (int i = specsInfo.Count - 1; i >= 0; i--)
        { 
            for (int n = specsInfo[i].valsinfo.Count - 1; n >= 0; n--)
            {
                specsInfo[i].valsinfo[n].isDetailAlone = SearchInDetails(specsInfo[i].valsinfo[n].id);
                if (specsInfo[i].valsinfo[n].isDetailAlone)
                {
                    specsInfo[i].isDetail = true;
                }
                if (!specsInfo[i].valsinfo[n].isDetailAlone)
                {
                    specsInfo[i].valsinfo[n].isMaterialAlone = SearchInMaterials(specsInfo[i].valsinfo[n].id);
                    if (specsInfo[i].valsinfo[n].isMaterialAlone)
                    {
                        specsInfo[i].isMaterial = true;
                    }
                    if (!specsInfo[i].valsinfo[n].isMaterialAlone && (specsInfo[i].valsinfo[n].name != "自定义"))
                    {
                        specsInfo[i].valsinfo.RemoveAt(n);
                        specsInfo[i].valCount--;
                    }
                }
            }
            // A spec left with no values is dropped entirely, so it gets no button or thumbnail
            // menu. LingZiSpecIndex moves with the specs after it.
            if (specsInfo[i].valCount == 0)
            {
                specsInfo.RemoveAt(i);
                // Removing a spec before the LingZi spec shifts it down, so an index of 3 becomes
                // 2 when spec 1 goes.
                if (i < LingZiSpecIndex)
                {
                    LingZiSpecIndex--;
                }
            }
        }
        CreateSpecMenu();
    }

    //搜索details中是否存在这个规格的信息
    private bool SearchInDetails(string id)
    {
        foreach (DetailsInfo d in detailsInfo.Values)
        {
            if (id == d.valid)
            {
                return true;
            }
        }
        return false;
    }

    //搜索materials中是否存在这个规格的信息
    private bool SearchInMaterials(string id)
    {
        foreach (MaterialsInfo m in materialsInfo.Values)
        {
            if (id == m.valid)
            {
                return true;
            }
        }
        return false;
    }

    //根据specsInfo中的数据，生成规格按钮栏，在勾选主按钮时，勾选tooglegroup并将thumb显示出来
    private void CreateSpecMenu()
    {
        specMenu = Instantiate(specMenuPfb);
        specMenu.transform.SetParent(spec_container.transform, false);

        // One group holds every main button, so only one spec's thumbnail menu is open at a time.
        toggleGroupMain = Instantiate(toggleGroupPfb);

        for (int i = 0; i < specsInfo.Count; i++)
        {
            specsInfo[i].mainBtn = Instantiate(specBtnpfb);
            specsInfo[i].mainBtn.transform.SetParent(specMenu.transform.GetChild(0), false);
            specsInfo[i].mainBtn.transform.localScale = Vector3.one;
            btnAndSpecInfo.Add(specsInfo[i].mainBtn, specsInfo[i]); //键值对存入dic中

            DownloadSpecThumb(specsInfo[i].mainBtn, specsInfo[i]);
            CreateThunbMenu(specsInfo[i]); //因为已经遍历specsInfo了，就顺便创建一下其他thumb菜单
        }

        BindingMainbtnAndSecItem();
        return;
    }

    /// <summary>
    /// Loads the spec's own thumbnail and, when it arrives, puts it in the RawImage two levels
    /// below the button.
    /// </summary>
    private void DownloadSpecThumb(GameObject btn, SpecInfo spec)
    {
        StartCoroutine(new SpecLoader(spec).loadSpecThumb(spec, delegate
        {
            btn.transform.GetChild(0).GetChild(0).GetComponent<RawImage>().texture = spec.thumbImage;
        }));
    }

    //遍历details和materials产品信息，分别下载模型，创建thumb菜单并将模型存储到相应按钮字典中
    private void CreateThunbMenu(SpecInfo spec)
    {
        spec.thumbMenu = Instantiate(thumbMenupfb);
        spec.thumbMenu.SetActive(true);
        spec.thumbMenu.transform.SetParent(thumbContainer.transform, false);
        spec.thumbMenu.transform.localPosition = new Vector3(-1000f, 0f, 0f);
        spec.ToggleGroupSpec = Instantiate(toggleGroupPfb);

        for (int i = 0; i < spec.valsinfo.Count; i++)
        {
            spec.valsinfo[i].btn = Instantiate(thumbBtnpfb);
            spec.valsinfo[i].btn.transform.SetParent(spec.thumbMenu.transform.GetChild(0), false);
            spec.valsinfo[i].btn.transform.localScale = Vector3.one;
            // isDetail is checked first, so a spec with both kinds of values gets model thumbnails
            // only.
            if (spec.isDetail)
            {
                DownloadModelThumb(spec.valsinfo[i], spec);
            }
            else if(spec.isMaterial)
            {
                DownloadMetrailThumb(spec.valsinfo[i], spec);
                
            }
        }
    }

    /// <summary>
    /// Takes the first detail whose valid equals the value id, records button → detail for
    /// BindingSecbtnAndDetail, and loads that detail's thumbnail into the RawImage one level below
    /// the button.
    /// </summary>
    private void DownloadModelThumb(ValsInfo valsInfo, SpecInfo spec)
    {
        foreach (DetailsInfo d in detailsInfo.Values)
        {
            if (d.valid == valsInfo.id)
            {
                spec.btnAndDetailsInfo.Add(valsInfo.btn, d); //键值对存入dic中
                StartCoroutine(new ModelLoader(d).loadGoodThumb(spec, delegate
                {
                    valsInfo.btn.transform.GetChild(0).GetComponent<RawImage>().texture = d.thumbImage;
                }));
                break; //找到了就立刻跳出该次循环
            }
        }
        return;
    }

    /// <summary>
    /// Picks the material to show for a value: one whose model has valid "0" wins, otherwise the
    /// first match. With materials for the same value on details A (valid "5") and B (valid "0"),
    /// B's material is chosen whatever the order.
    /// </summary>
    private void DownloadMetrailThumb(ValsInfo valsInfo, SpecInfo spec)
    {
        MaterialsInfo selectedMat = null;
        foreach (MaterialsInfo m in materialsInfo.Values)
        {
            if (m.valid == valsInfo.id)
            {
                // The indexer throws if fbx_detail_id names no loaded detail.
                DetailsInfo matDetail = detailsInfo[m.fbx_detail_id];
                if (matDetail.valid == "0")
                {
                    selectedMat = m;
                    break;
                }
                if (selectedMat == null)
                {
                    selectedMat = m;
                }
            }
        }

        // A kept custom value may have no material behind it, and then no thumbnail.
        if (selectedMat == null)
        {
            return;
        }
        StartCoroutine(new MaterialsLoader(selectedMat).loadGoodThumb(spec, delegate
        {
            valsInfo.btn.transform.GetChild(0).GetChild(0).GetComponent<RawImage>().texture = selectedMat.thumbImage;
        }));

        return;
    }

    //按钮绑定处理：1、绑定主按钮点击事件（响应悬浮菜单出现）2、绑定副按钮点击事件（隐藏模型，显示object）
    private void BindingMainbtnAndSecItem()
    {
        for (int i = 0; i < specsInfo.Count; i++)
        {
            // The copy gives each listener its own index instead of the loop variable's final
            // value.
            int j = i; //解决闭包问题
            if (j < specsInfo.Count)
            {
                Toggle mainBtnToggle = specsInfo[j].mainBtn.transform.GetChild(0).GetComponent<Toggle>(); //获取state按钮的toggle组件
                mainBtnToggle.group = toggleGroupMain; //注册按钮的toggle类型
                mainBtnToggle.onValueChanged.RemoveAllListeners(); //先清理掉主按钮的Toggle监听事件
                mainBtnToggle.onValueChanged.AddListener( //触发toggle后执行的操作(isOn)
                    delegate (bool isOn) //onValueChangedEvent
                    {
                        if (isOn)
                        {
                            // The first main toggle slides the panel 104 units right of its
                            // captured X, so an editable panel at -300 moves to -196; HideSecItem
                            // slides it back.
                            if (!isMove)
                            {
                                if (specPanelPositionX == 0)
                                {
                                    specPanelPositionX = (int)testCusPanal.transform.localPosition.x;
                                }
                                testCusPanal.transform.DOLocalMoveX(specPanelPositionX + 104, 0.5f); //位移为原始值+104
                                isMove = true;
                                CustomType.cusInstance.canMove = true; //设置cuscontroller可作用状态
                            }
                            // Moving the thumbnail menu to 0 shows it; turning the toggle off
                            // returns it to -1000 and hides the highlight child.
                            specsInfo[j].thumbMenu.GetComponent<RectTransform>().localPosition = new Vector3(0f, 0f, 0f);
                            specsInfo[j].mainBtn.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
                        }
                        else
                        {
                            specsInfo[j].thumbMenu.GetComponent<RectTransform>().localPosition = new Vector3(-1000f, 0f, 0f);
                            specsInfo[j].mainBtn.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
                        }
                    });
                // Binding value toggles also switches each spec's first value on.
                if (specsInfo[j].isDetail)
                {
                    BindingSecbtnAndDetail(specsInfo[i]);
                }
                else if (specsInfo[j].isMaterial)
                {
                    BindingSecbtnAndMaterial(specsInfo[i]);
                }
            }
        }
        // Runs after every listener is bound, so turning saved values on also applies their models
        // and textures.
        if (CustomType.cusInstance.isReadOnlyCus)
        {
            ReadOnlyCus(); //将toggle被选中的状态默认设置好
        }
        if (CustomType.cusInstance.currentGoodID == goodID)
        {
            modelObject.SetActive(true);
        }
        if (jsons["tryit"].ToString() == "1") //如果产品设置为显示logo层
        {
            shichuan.SetActive(true);//设置logo层的鞋
        }
        if (jsons["product_class_id"].ToString() == "3") //如果是鞋脸类型产品
        {
        }

        loading.SetActive(false);
        // Set only here, after the menus exist, which is what lets InterByGoodid take its reuse
        // path.
        loadOver = true;
        CustomType.cusInstance.loadover = true;

        // The clear button gets its listener here, once per build.
        qingkong.GetComponent<Button>().onClick.AddListener(delegate()
        {
            OnqingkongClick();
        });
    }

    /// <summary>
    /// Turns on the toggle of every saved value id found in any spec, which fires its bound
    /// listener, and tries a logo for each. Clearing isReadOnlyCus afterwards also makes later
    /// "upload" picks open the logo picker.
    /// </summary>
    private void ReadOnlyCus()
    {
        foreach (string valid in CustomType.cusInstance.readOnlyValsids) //遍历一次产品规格指定的valsids
        {
            for (int i = 0; i < specsInfo.Count; i++) //遍历规格信息
            {
                for (int j = 0; j < specsInfo[i].valsinfo.Count; j++) //遍历具体的val值
                {
                    if (valid == specsInfo[i].valsinfo[j].id) //如果得到该val值是在设置值里定下的
                    {
                        specsInfo[i].valsinfo[j].btn.transform.GetChild(0).GetComponent<Toggle>().isOn = true;
                        GetLogoFromApp(valid); //判断是否是logo值，是的话就刷材质
                    }
                }
            }
        }
        CustomType.cusInstance.isReadOnlyCus = false; //将标志设为false，防止菜单重复开关时被触发
    }

    /// <summary>
    /// Applies the app's logo URL to the model of each material whose valid equals the value id,
    /// but only for materials without a material_file_id; the first match with a file id ends the
    /// method.
    /// </summary>
    private void GetLogoFromApp(string valid)
    {
        if (CustomType.cusInstance.logoUrl == null || CustomType.cusInstance.logoUrl == string.Empty) //如果logo地址为空，则直接退出
        {
            return;
        }

        foreach (MaterialsInfo m in materialsInfo.Values)
        {
            if (valid == m.valid)
            {
                if (m.material_file_id != null && m.material_file_id != string.Empty)  //如果有materil_file_id字段，说明已经自动载入了，就直接退出
                {
                    return;
                }
                foreach (DetailsInfo d in detailsInfo.Values)
                {
                    if (m.fbx_detail_id == d.id) //找到了material对应的模型，将url的纹理贴上去
                    {
                        // The logo texture goes onto every detail whose id equals the material's
                        // fbx_detail_id.
                        StartCoroutine(new LogoLoader().LoadLogoMaterial(CustomType.cusInstance.logoUrl, d.model));
                    }
                }
            }
        }
    }

    //清空按钮的作用：切换至模特视角（6点方向）
    private void OnqingkongClick()
    {
        if (loadOver)
        {
            Controller.cmd.mcoHorizontal = 0f; //清空时重置视角
            Controller.cmd.mcoY = 0f;
            // Rotates the shared cube back to zero over 0.3 seconds.
            CustomType.cusInstance.cube.transform.DORotate(new Vector3(0f, 0f, 0), 0.3F);

            modelObject.SetActive(true); //清空默认会把鞋面设置为显示状态
            CustomType.cusInstance.detialJson = jsons;
            specMenu.SetActive(true);             //规格菜单设为激活
            specsInfo[0].mainBtn.transform.GetChild(0).GetComponent<Toggle>().isOn = true;//强制查看规格菜单，并选择第一个。

            for (int i = 0; i < specsInfo.Count; i++)
            {
                specsInfo[i].valsinfo[0].btn.transform.GetChild(0).GetComponent<Toggle>().isOn = true;
            }//清空默认会选定每个规格的第一个选项
            foreach (DetailsInfo p in detailsInfo.Values)
            {
                p.model.transform.GetComponent<Renderer>().material.SetTexture("_UV2Tex", transparentImage); //将这些模型的贴片材料设置回默认的透明贴片
            }
        }
    }

    //绑定规格项和bom model组（beta）
    private void BindingSecbtnAndDetail(SpecInfo specNow)
    {
        for (int j = 0; j < specNow.valsinfo.Count; j++)
        {
            int p = j; //解决闭包问题
            if (p < specNow.valsinfo.Count)
            {
                Toggle toggle = specNow.valsinfo[p].btn.transform.GetChild(0).GetComponent<Toggle>(); //获取state按钮的toggle组件
                toggle.group = specNow.ToggleGroupSpec; //注册按钮的toggle类型
                toggle.onValueChanged.RemoveAllListeners(); //先清理掉主按钮的Toggle监听事件
                toggle.onValueChanged.AddListener( //触发toggle后执行的操作(isOn)
                    delegate (bool isOn) //onValueChangedEvent
                    {
                        if (isOn)
                        {
                            // A repeated pick of the last button returns before reporting its id
                            // to the phone again.
                            if (specNow.valsinfo[p].btn == lastBtn) //如果点击的是和之前一样的规格按钮，则直接跳过下面的模型展示处理
                            {                                       //使用lastBtn记录上一个使用了的按钮
                                return;
                            }
                            lastBtn = specNow.valsinfo[p].btn;
                            // Turning a value on shows its model. The toggle group turns the
                            // previous value off first, which hides that value's model. A value
                            // with no model of its own (a material or the custom value) shows none.
                            if (specNow.btnAndDetailsInfo.ContainsKey(specNow.valsinfo[p].btn))
                                specNow.btnAndDetailsInfo[specNow.valsinfo[p].btn].model.SetActive(true);
                            specNow.valsinfo[p].btn.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
                            // Every new pick reports its value id to the native side.
                            MessageFromIOS.SendValidToPhone(specNow.valsinfo[p].id);
                        }
                        else
                        {
                            if (specNow.btnAndDetailsInfo.ContainsKey(specNow.valsinfo[p].btn))
                                specNow.btnAndDetailsInfo[specNow.valsinfo[p].btn].model.SetActive(false);
                            specNow.valsinfo[p].btn.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
                        }
                    });
                // Turning the first value on here fires the listener at once, showing its model
                // and sending its id.
                if (p == 0)
                {
                    toggle.isOn = true;
                }
            }
        }
    }

    //绑定规格项和材质贴片
    private void BindingSecbtnAndMaterial(SpecInfo specNow)
    {
        for (int j = 0; j < specNow.valsinfo.Count; j++)
        {
            int p = j; //解决闭包问题

            if (p < specNow.valsinfo.Count)
            {
                Toggle toggle = specNow.valsinfo[p].btn.transform.GetChild(0).GetComponent<Toggle>(); //获取state按钮的toggle组件
                toggle.group = specNow.ToggleGroupSpec; //注册按钮的toggle类型
                toggle.onValueChanged.RemoveAllListeners(); //先清理掉主按钮的Toggle监听事件
                toggle.onValueChanged.AddListener( //触发toggle后执行的操作(isOn)
                    delegate (bool isOn) //onValueChangedEvent
                    {
                        if (isOn)
                        {
                            // "自定义" bypasses the repeat check, so picking it again reopens its
                            // handling.
                            if ((specNow.valsinfo[p].btn == lastBtn) && specNow.valsinfo[p].name != "自定义") //如果点击的是和之前一样的规格按钮，则直接跳过下面的模型展示处理
                            {                                       //使用lastBtn记录上一个使用了的按钮
                                return;
                            }
                            lastBtn = specNow.valsinfo[p].btn;
                            foreach (MaterialsInfo mat in materialsInfo.Values)
                            {
                                if (mat.valid == specNow.valsinfo[p].id)
                                {
                                    // Several materials can share a value id and go onto different
                                    // models; each is applied in turn.
                                    GameObject Obj = detailsInfo[mat.fbx_detail_id].model;
                                    if (Obj != null)
                                    {
                                        if (mat.name != "upload") //如果不是定制logo，那么就直接赋核心/非核心贴片
                                        {
                                            // uv "1" replaces the main texture and hides the model
                                            // on the first load; other values only change the
                                            // _UV2Tex layer.
                                            if (mat.uv == "1") //如果是uv1的贴片
                                            {
                                                StartCoroutine(LoadMaterialByUrl(Obj, mat.material_file_id));
                                                // A base material also selects its linked value in
                                                // the LingZi spec, which fires that spec's listener.
                                                if (mat.isBaseModel && mat.BaseLinkId != "0")
                                                {
                                                    BaseChangeWithOther(mat.BaseLinkId);
                                                }
                                            }
                                            else //如果是uv2的贴片
                                            {
                                                StartCoroutine(SetMaterialTextureByUrl(Obj, mat.material_file_id));//对uv2作设置，相当于改完材质的一层贴片，第二层依旧是透明贴片
                                                if (mat.isBaseModel && mat.BaseLinkId != "0")
                                                {
                                                    BaseChangeWithOther(mat.BaseLinkId);
                                                }
                                            }
                                        }
                                        else if (!CustomType.cusInstance.isReadOnlyCus) //如果是定制logo的uplod，则选取本地图片，并下载到本地，再作设置
                                        {
                                            // A saved design gets its logo from GetLogoFromApp, so
                                            // only the editable view opens the picker. The texture
                                            // is loaded only after the native picker returns a
                                            // file name. The chosen name replaces
                                            // material_file_id, so later reuse points at the
                                            // picked logo.
                                            MessageFromIOS.PickCustomLogo(delegate (string logoFileName)
                                            {
                                                mat.material_file_id = logoFileName;
                                                StartCoroutine(new MaterialsLoader(mat).loadGoodMaterial(delegate () {
                                                    StartCoroutine(SetMaterialTextureByUrl(Obj, mat.material_file_id));//对uv2作设置，相当于改完材质的一层贴片，第二层依旧是透明贴片
                                                    if (mat.isBaseModel && mat.BaseLinkId != "0")
                                                    {
                                                        BaseChangeWithOther(mat.BaseLinkId);
                                                    }
                                                }));
                                            });
                                        }
                                    }
                                }
                            }
                            specNow.valsinfo[p].btn.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
                            MessageFromIOS.SendValidToPhone(specNow.valsinfo[p].id);
                        }
                        else
                        {
                            specNow.valsinfo[p].btn.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
                        }
                    });
                // As in BindingSecbtnAndDetail, the first value is picked during binding and its
                // texture is applied.
                if (p == 0)
                {
                    toggle.isOn = true;
                }
            }
        }
    }

    /// <summary>
    /// Slides the panel back to its captured X and blocks camera control; it does nothing unless a
    /// main toggle moved the panel.
    /// </summary>
    public void HideSecItem(float during = 0.5f)
    {
        if (isMove)
        {
            testCusPanal.transform.DOLocalMoveX(specPanelPositionX, during); 
            isMove = false;
            CustomType.cusInstance.canMove = false; //设置cuscontroller可作用状态
        }
    }

    /// <summary>
    /// Set by the main toggle listener and cleared by HideSecItem or by the read-only setup in
    /// InterByGoodid.
    /// </summary>
    bool isMove; //当二级菜单不显示的时候，它为false
    bool isMessageFromApp; //此项作为通讯的标记：通过native获取validId时，设置为true

    /// <summary>
    /// Turns on the toggle of each value whose id matches, in every spec, which fires its bound
    /// listener as a user pick would.
    /// </summary>
    public void GetValidAndSetBtn(string valid)
    {
        for (int i = 0; i < specsInfo.Count; i++)
        {
            for (int j = 0; j < specsInfo[i].valsinfo.Count; j++)
            {
                if (valid == specsInfo[i].valsinfo[j].id)
                {
                    isMessageFromApp = true;
                    specsInfo[i].valsinfo[j].btn.transform.GetChild(0).GetComponent<Toggle>().isOn = true;
                }
            }
        }
    }


    //当前面改变时联动左右脸
    string LingZiSpecId = string.Empty;
    /// <summary>
    /// -1 means the product has no LingZi spec; loadGoodInfo sets it and RemoveSpecItem shifts it.
    /// </summary>
    int LingZiSpecIndex = -1;
    /// <summary>
    /// Switches the LingZi spec to the value whose id equals baseId, if some material carries that
    /// id and the spec has that value. With baseId "7" and LingZi values "5" and "7", the second
    /// toggle turns on and its listener applies its texture.
    /// </summary>
    private void BaseChangeWithOther(string baseId)
    {
        LingZiSpecId = string.Empty;
        int indexI = -1;
        foreach (MaterialsInfo mat in materialsInfo.Values)
        {
            if (mat.valid == baseId)
            {
                LingZiSpecId = baseId;
            }
        }
        // Without a LingZi spec (order mode builds none) there is no toggle to follow.
        if (LingZiSpecIndex == -1)
        {
            return;
        }
        for (int i = 0; i < specsInfo[LingZiSpecIndex].valsinfo.Count; i++)
        {
            if (specsInfo[LingZiSpecIndex].valsinfo[i].id == LingZiSpecId)
            {
                indexI = i;
            }
        }
        // The linked material may also be missing from the LingZi spec's values.
        if (LingZiSpecId == string.Empty || indexI == -1)
        {
            return;
        }
        Toggle toggle = specsInfo[LingZiSpecIndex].valsinfo[indexI].btn.transform.GetChild(0).GetComponent<Toggle>();
        toggle.isOn = true;
    }

    //加载独立的请求material
    IEnumerator LoadMaterialByUrl(GameObject obj, string url)
    {
        // On the very first texture load the model is hidden until its texture arrives or fails
        // to. After the first success, models stay visible while swapping.
        if (firstShow)
        {
            obj.SetActive(false);
        }
        url = getUrlToLocal(url); //判断文件是否已经存在的判断
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            Texture2D texture2D = www.texture;
            // The image is decoded into a new texture with a mip chain, in the same size and
            // format as the downloaded one.
            Texture2D newTexture = new Texture2D(texture2D.width, texture2D.height, texture2D.format, true);

            www.LoadImageIntoTexture(newTexture);
            obj.transform.GetComponent<Renderer>().material.mainTexture = newTexture;
            www = null;
            // Unused assets are released after each swap.
            Resources.UnloadUnusedAssets();//loaded材质常驻内存，unload内存卸载不可见资源
            obj.SetActive(true);
            firstShow = false;
        }
        else
        {
            obj.SetActive(true); //加载失败时不让模型一直隐藏
        }
    }

    //加载默认的
    IEnumerator SetMaterialTextureByUrl(GameObject obj, string url)
    {
        url = getUrlToLocal(url);//判断文件是否已经存在的判断
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            Texture2D texture2D = www.texture;
            Texture2D newTexture = new Texture2D(texture2D.width, texture2D.height, texture2D.format, true);
            www.LoadImageIntoTexture(newTexture);
            obj.transform.GetComponent<Renderer>().material.SetTexture("_UV2Tex", newTexture);
            www = null;
            Resources.UnloadUnusedAssets();
        }
    }
	/// <summary>
	/// Maps a file id to a URL: slashes become underscores to form the cache file name, so
	/// "a/b.png" is looked for as "a_b.png" in persistentDataPath. If that file exists a file URL
	/// is returned, otherwise the remote image endpoint with the original id.
	/// </summary>
	public string getUrlToLocal(string url)
	{
		string file = null;
		string fileName = url.Replace("/","_");				
		if (File.Exists (Application.persistentDataPath + "/" + fileName)) {
			file = "file:///" + Application.persistentDataPath + "/" + fileName;
		} else {
			file = "http://shop.example/api/image/" + url;
		}
		return file;
	}
}
