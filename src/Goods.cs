/*
 * Shows one product as a textured 3D model with a row of material buttons, driven through shared
 * state on ModelType.goodsInstance. initGoodCanvas is the entry point: once a download has
 * finished it only rebuilds and rebinds the buttons; otherwise it shows the loading panel and
 * fetches either the product JSON (loadGoodInfo) or, when the JSON is already held, the model
 * bundle (loadModel). callbackLoadModel marks the JSON as held and starts the model load.
 * loadModel instantiates the model and starts ChangeMaterial for the first material, and that
 * coroutine sets downloadOver when it finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using System.IO;

public class Goods : MonoBehaviour
{
    /// <summary>
    /// Receives each downloaded product JSON through jsonToLoadResourcesDetial.
    /// </summary>
    DownLoad store;

    GameObject obj;
    GameObject shadow;

    GameObject materialBtnPrefabs;
    GameObject materials_wrap;
    List<GameObject> btnArr_materials = new List<GameObject>();
    ToggleGroup materialToggle;

    GameObject modelObject;

    /// <summary>
    /// JSON key used to read the model's file id.
    /// </summary>
    string fbx_file_id;

    GameObject leftUI;
    GameObject clothesLoading;

    GameObject MainItem;
    GameObject ItembtnPrefab;

    WWW wwwModel;
    GameObject shichuan;
    string goodid;//获取的商品ID
    /// <summary>
    /// Thumbnail sprites keyed by button index. Once an index is added, later calls for that index
    /// reuse its sprite instead of downloading.
    /// </summary>
    Dictionary<int, Sprite> thumbImage = new Dictionary<int, Sprite>();

    /// <summary>
    /// The last product JSON, shared by every coroutine here. haveJson is set only by
    /// callbackLoadModel.
    /// </summary>
    private JsonData jsons;
    private bool haveJson = false;
    GameObject shoeShadow;
    /// <summary>
    /// Holds the texture of material 0 once ChangeMaterial has applied it.
    /// </summary>
    private Texture2D firstTexture = null;

    Animator loading;
    /// <summary>
    /// File id of the texture currently on the model. Material toggles compare against it to skip
    /// reloading the same texture, and initGoodCanvas resets it to null.
    /// </summary>
    private string lastTexture = null;
    /// <summary>
    /// Set true at the end of ChangeMaterial, which lets initGoodCanvas skip all network loading on
    /// later calls.
    /// </summary>
    public bool downloadOver = false;
    private bool aniPlaying = false;
    /// <summary>
    /// Copies shared UI references from ModelType.goodsInstance. Child 0 of this object is the
    /// holder the model is parented under.
    /// </summary>
    void Awake()
    {
        fbx_file_id = "android_file_id";

        store = DownLoad.store;
        materialBtnPrefabs = ModelType.goodsInstance.materialBtnPrefabs;
        shadow = ModelType.goodsInstance.shadow;
        materialToggle = ModelType.goodsInstance.materialToggle;
        materials_wrap = ModelType.goodsInstance.materials_wrap;
        shichuan = ModelType.goodsInstance.shichuan;

        modelObject = transform.GetChild(0).gameObject;

        leftUI = ModelType.goodsInstance.leftUI;
        clothesLoading = ModelType.goodsInstance.clothesLoading;

    }

    void Start()
    {
    }

    void Update()
    {

    }

    public void initGoodCanvas(string id)
    {
        materials_wrap = ModelType.goodsInstance.materials_wrap;//refresh materials_wrap
        lastTexture = null;

        btnArr_materials.Clear();

        // With JSON already held, the buttons are rebuilt from the number of entries in
        // "materials".
        if (haveJson) { 
            resetCamByType();
            destroyMaterialItem();
            CreateMaterialItem(jsons["materials"].Count);
        }
        
        if (downloadOver) {
            resetCamByType();

            if(ModelType.goodsInstance.isShowPerson == false)
                shichuanButton(jsons["product_class_id"].ToString());
            DestroyLoading();
            ModelType.goodsInstance.detialJson = jsons;
            LoadMaterials();
            ModelType.goodsInstance.canTry = true;
            return;

        }else{
            // In person view the cube is moved to x 5.0 and a flag is set. ChangeMaterial puts it
            // back at x 0.0 when goodid equals lastGoodsID.
            ShowLoading();
            if (ModelType.goodsInstance.isShowPerson)
            {
                ModelType.goodsInstance.isPersonChange = true;
                ModelType.goodsInstance.cube.transform.position = new Vector3(5.0f, 1.06f, 0.6f);
            }

            destroyMaterialItem();

            goodid = id;

            if (haveJson) {
                StartCoroutine(loadModel(jsons[fbx_file_id].ToString()));
            } else {
           	    StartCoroutine (loadGoodInfo (goodid));
            }
        }

    }
    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays the same during the loop
    /// and each child is destroyed once.
    /// </summary>
    public void destroyMaterialItem()
    {
        if (materials_wrap != null && materials_wrap.transform.childCount == 0)
        {
            return;
        }
        for (int i = 0; i < materials_wrap.transform.childCount; i++)
        {
            Destroy(materials_wrap.transform.GetChild(i).gameObject);

        }
        btnArr_materials.Clear();

    }


    /// <summary>
    /// Downloads the product JSON, blanks its "content" field before storing and sharing it, and
    /// builds one button per material. On a request error it logs the error and hides the loading
    /// panel.
    /// </summary>
    IEnumerator loadGoodInfo(string id){
		string url = "http://app.shop.example/api/product/"+ id;
		WWW www = new WWW (url);

		yield return www;

		if (www.error == null) {
            JsonData jsonTemp = JsonMapper.ToObject(www.text);

            jsonTemp["content"] = string.Empty;

            jsons = jsonTemp;
            resetCamByType();

			if (ModelType.goodsInstance.isShowPerson == false)
				shichuanButton (jsons ["product_class_id"].ToString());

			ModelType.goodsInstance.detialJson = jsonTemp;
            
            CreateMaterialItem(jsonTemp["materials"].Count);

            // Passes the JSON to the shared DownLoad object.
            store.jsonToLoadResourcesDetial(jsonTemp);

			www = null;
			Resources.UnloadUnusedAssets ();
		}
		else
		{
			Debug.Log(www.error);
			DestroyLoading();
		}
	}
    public void callbackLoadModel() {
        haveJson = true;
        StartCoroutine(loadModel(jsons[fbx_file_id].ToString()));
    }

	/// <summary>
	/// Copies "type" into typeID, resets the camera, and hides the try-on button unless "tryit" is
	/// "1".
	/// </summary>
	void resetCamByType(){
        ModelType.goodsInstance.typeID = jsons["type"].ToString();
       ModelType.goodsInstance.resetCam(0);
        if(jsons["tryit"].ToString() != "1") 
            shichuan.SetActive(false);
	}

	/// <summary>
	/// Button i corresponds to materials[i]. SetParent with true keeps the world position, so the
	/// local scale is reset to one afterwards.
	/// </summary>
	void CreateMaterialItem(int num){
		for (int i = 0; i < num; i++) {

			GameObject materialBtnObj = Instantiate(materialBtnPrefabs);
			materialBtnObj.transform.SetParent(materials_wrap.transform, true);
			materialBtnObj.transform.localScale = Vector3.one;
			Text text = materialBtnObj.transform.GetChild (0).GetChild (0).GetComponent<Text> ();
			text.color = Color.white;
			text.fontSize = 20;
			btnArr_materials.Add (materialBtnObj);
		}
        ModelType.goodsInstance.materialNum = num;

    }

	/// <summary>
	/// Resolves the model URL, preferring a cached local file. The bundle is instantiated only when
	/// the holder has no child, so a repeated load reuses the existing model. Product class "3"
	/// also gets a hidden shadow under the model. Unload(false) frees the bundle but keeps the
	/// instantiated objects; the first material's texture is then requested and the buttons are
	/// bound.
	/// </summary>
	IEnumerator loadModel(string s){
        string url = getUrlToLocal(s);
		wwwModel = new WWW (url);
		yield return wwwModel;
		if (wwwModel.isDone && wwwModel.assetBundle != null) {
                if(modelObject.transform.childCount == 0)
                {
                    obj = Instantiate(wwwModel.assetBundle.mainAsset) as GameObject;

                    Shader shader = Shader.Find("Unlit/Texture");
                    obj.GetComponent<Renderer>().material.shader = shader;
                    obj.transform.SetParent(modelObject.transform, false);
                    obj.transform.position = new Vector3(modelObject.transform.position.x, modelObject.transform.position.y - 1.0f, modelObject.transform.position.z);
                    
                    if (jsons["product_class_id"].ToString() == "3" && modelObject.transform.GetChild(0).childCount == 0)
                    {
                        shoeShadow = Instantiate(shadow);
                        shoeShadow.SetActive(false);
                        shoeShadow.transform.SetParent(modelObject.transform.GetChild(0), false);
                        Vector3 delta = shoeShadow.transform.position;
                        // Shifts the shadow in world space by -0.086 on x, +0.003 on y and +0.03
                        // on z from where it was placed.
                        delta = new Vector3(delta.x - 0.086f, delta.y + 0.003f, delta.z + 0.03f);
                        shoeShadow.transform.position = delta;

                    }
                }
				wwwModel.assetBundle.Unload(false);
                wwwModel = null;

                StartCoroutine (ChangeMaterial ((string)jsons["materials"][0]["material_file_id"]));
                LoadMaterials();


			ModelType.goodsInstance.setDisableControl(false, true, false);


		}
		else
		{
			DestroyLoading();
		}
	}

    /// <summary>
    /// j is a per-iteration copy, so each listener closes over its own index. RemoveAllListeners
    /// stops handlers from piling up when this runs again. Setting isOn on button 0 fires its
    /// listener; if material 0's texture is already the last one applied, the listener returns
    /// without reloading.
    /// </summary>
    void LoadMaterials()
    {
        for (int i = 0; i < btnArr_materials.Count; i++){
            int j = i;
            if (j < btnArr_materials.Count) {
                if (materials_wrap != null && materials_wrap.transform.childCount != 0) {
                    StartCoroutine(LoadMaterialsBtnImage((string)jsons["materials"][j]["thumb_file_id"], btnArr_materials[j], j));

                    btnArr_materials[j].SetActive(true);
                    Toggle g_toggle = btnArr_materials[j].transform.GetChild(0).GetComponent<Toggle>();
                    g_toggle.group = materialToggle;
                    g_toggle.onValueChanged.RemoveAllListeners();
                    g_toggle.onValueChanged.AddListener((bool isOn) =>
                    {
                        if (isOn)
                        {
                            if ((string)jsons["materials"][j]["material_file_id"] == lastTexture)
                                return;
                            // Scales the button up to 1.2 over 0.2 s, and swaps the texture only
                            // after that tween completes.
                            btnArr_materials[j].transform.GetChild(0).DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f).SetEase(Ease.OutQuad).OnComplete(() =>
                            {

                                StartCoroutine(ChangeMaterial((string)jsons["materials"][j]["material_file_id"]));
                            });
                        }
                        else
                        {
                            btnArr_materials[j].transform.GetChild(0).DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Ease.OutQuad).OnComplete(() =>
                            {
                            });
                        }
                    });
                    if (j == 0)
                        g_toggle.isOn = true;
                    else
                        g_toggle.isOn = false;
                }
            }
            else {
                btnArr_materials[j].SetActive(false);
            }

        }
    }

    /// <summary>
    /// Uses the cached sprite for this index, or downloads the thumbnail and builds a sprite
    /// pivoted at its centre. leftUI is shown at the end on every path, including a failed
    /// download.
    /// </summary>
    IEnumerator LoadMaterialsBtnImage (string thumbID,GameObject mobj,int i)
	{
        if (thumbImage.ContainsKey(i))
        {
            mobj.transform.GetChild(0).GetComponent<Image>().sprite = thumbImage[i];
        }
        else {
            string url = "http://app.shop.example/api/image/";

            WWW www = new WWW(url + thumbID);
            yield return www;
            if (www.error == null)
            {
                if (materials_wrap != null && materials_wrap.transform.childCount != 0)
                {
                    Image img = mobj.transform.GetChild(0).GetComponent<Image>();
                    img.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                    thumbImage.Add(i, img.sprite);
                }

                www = null;

                Resources.UnloadUnusedAssets();
            }

        }
        leftUI.SetActive(true);
    }

    /// <summary>
    /// Applies the downloaded texture to the renderer on the holder's first child, hides the
    /// loading panel, fires the "loadover" trigger and records the id in lastTexture.
    /// </summary>
    IEnumerator ChangeMaterial(string s)
    {
        string url = getUrlToLocal(s);
            WWW www = new WWW(url);
            yield return www;
            Texture2D tex = null;
            DestroyLoading();
        ModelType.goodsInstance.canRefresh = true;
        tex = www.texture;
            modelObject.SetActive(true);
            
            modelObject.transform.GetChild(0).GetComponent<Renderer>().material.mainTexture = tex;

            www = null;
            Resources.UnloadUnusedAssets();


            if (loading != null)
            {
                loading.SetTrigger("loadover");
            }
            if (s == (string)jsons["materials"][0]["material_file_id"])
                firstTexture = tex;
            tex = null;
            Resources.UnloadUnusedAssets();
            lastTexture = s;


            // The shoe shadow is shown unless the view is full screen with the detail panel
            // hidden; in that case vertical rotation is enabled instead.
            if (shoeShadow != null && jsons["product_class_id"].ToString() == "3") {
                if (!ModelType.goodsInstance.isFullScreen || ModelType.goodsInstance.detailPanal.activeInHierarchy)
                {
                    shoeShadow.SetActive(true);
                }
                else
                    Controller.cmd.rotVertical = true;
            }
                
            obj.SetActive(true);

        if (ModelType.goodsInstance.isFullScreen) {
            ModelType.goodsInstance.FullScreenSet();
        }
        ModelType.goodsInstance.canTry = true;
        // Clearing the reference means later material changes leave the shadow alone.
        shoeShadow = null;
            downloadOver = true;

            if (ModelType.goodsInstance.isPersonChange == true && goodid == ModelType.goodsInstance.lastGoodsID)
            {
                ModelType.goodsInstance.isPersonChange = false;
                ModelType.goodsInstance.cube.transform.position = new Vector3(0.0f, 1.06f, 0.6f);
            }
    }

    public string getUrlToLocal(string url) {
        string urlToLocal = null;

        string fileName = url.Replace ("/", "_");
        if (File.Exists(Application.persistentDataPath + "/" + fileName)) 
            urlToLocal = "file:///" + Application.persistentDataPath + "/" + fileName;
        else 
            urlToLocal = "http://app.shop.example/api/image/" + url;
        return urlToLocal;
    }

    // Loading
    void ShowLoading()
    {
        clothesLoading.SetActive(true);
    }

    void DestroyLoading()
    {
        clothesLoading.SetActive(false);
    }

    /// <summary>
    /// The try-on button is hidden for product class "3" or when "tryit" is not "1".
    /// </summary>
    void shichuanButton(string id)
    {
        if (id == "3" || jsons["tryit"].ToString() != "1")
            shichuan.SetActive(false);
        else
            shichuan.SetActive(true);
    }
}
