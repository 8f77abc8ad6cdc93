/*
 * Builds a product's customization menus and 3D model from JSON fetched by id, then retextures the
 * loaded parts as the user picks options. initGoodCanvas starts loadGoodInfo, which stores the
 * JSON, sets camera and try-on state on Customized.cusInstance, and builds three menu levels: a
 * main button per "fbx" entry, a SecItemClass of second-level buttons per main button, and a
 * ModelItemClass with material and figure buttons per second-level entry. CallbackCus then wires
 * toggles; the first time a second-level toggle turns on, LoadModelPart downloads its part. Each
 * base texture load in ChangeyifuMaterial or ChangepartMaterial turns on the next main toggle
 * through mainBtnIndex, so on first load the main items are visited in order before the model and
 * panels are shown. currentSecItem, yifuItemClass, colorName and the last* fields are shared state
 * that the toggle lambdas read when they fire, not when they are bound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.IO;
using DG.Tweening;
using UnityEngine.UI;

//具体商品生成和换肤和UV贴图的控制都在这个类

public class CusGoods : MonoBehaviour
{
	/// <summary>
	/// Product JSON from loadGoodInfo; every menu builder indexes it as
	/// jsons["fbx"][m]["details"][n].
	/// </summary>
	private JsonData jsons; //保存商品详情的json数据

	private DownLoad store;

	/// <summary>
	/// Part instantiated most recently by LoadModelPart; the same reference is stored as that
	/// entry's partModel.
	/// </summary>
	private GameObject obj;

	/// <summary>
	/// Prefab cloned as shoeShadow when product_class_id is "3".
	/// </summary>
	private GameObject shadow;

	public GameObject left;

	/// <summary>
	/// Found by name in Awake and put on each downloaded part's renderer before any texture is set;
	/// Shader.Find returns null if no shader by that name is in the build.
	/// </summary>
	private Shader newShader;

	/// <summary>
	/// Loading overlays: ShowLoading turns one on, and DestroyLoading turns both off when any
	/// texture download ends.
	/// </summary>
	GameObject shoeLoading;

	private GameObject clothesLoading;

	/// <summary>
	/// Spinner over the left side, shown from loadGoodInfo until the first pass ends or a request
	/// fails.
	/// </summary>
	GameObject maskImage;

	/// <summary>
	/// lastMainbtn, lastSecbtn and lastMatbtn remember the selected button at each level so a
	/// repeated on-event for it is ignored.
	/// </summary>
	GameObject lastMainbtn;

	GameObject lastSecbtn;

	GameObject lastMatbtn;

	/// <summary>
	/// Index of the main toggle reached by the first pass; Count + 2 marks the pass as finished.
	/// With 3 main items, loads at index 0 and 1 advance it to 1 and 2; at 2 it becomes 5, toggle 0
	/// is reselected and the UI is shown; later loads see 5 and change nothing.
	/// </summary>
	private int mainBtnIndex;

	GameObject shoeShadow;


	/// <summary>
	/// Set by LoadModelPart while searching the part's jsonModel for an entry named colorName.
	/// </summary>
	private bool findColor;

	/// <summary>
	/// Key read from each details entry to get the part's asset id.
	/// </summary>
	private string cus_file_id;

	private string fbx_file_id;

	/// <summary>
	/// Filler put in _UV2Tex when a material has none, so the slot is set even before a figure is
	/// chosen.
	/// </summary>
	private Texture transparentImage;

	/// <summary>
	/// First child of this object; parent of every loaded part, hidden while the model is
	/// assembled.
	/// </summary>
	private GameObject modelObject;

	/// <summary>
	/// Parent of each main item's materials_container; hidden during the first pass.
	/// </summary>
	private GameObject mat_container;

	/// <summary>
	/// ScrollRect whose content becomes the wrap holding the main buttons.
	/// </summary>
	private GameObject mainItem_container;

	/// <summary>
	/// ScrollRect whose content is switched to the selected main item's secItem_wrap.
	/// </summary>
	private GameObject secItem_container;

	/// <summary>
	/// Parent of the figure containers; shown only when the selected entry has figures.
	/// </summary>
	private GameObject Fig_container;

	/// <summary>
	/// Swatch prefab for both material and figure buttons; its child 0 carries the Toggle and
	/// Image.
	/// </summary>
	private GameObject materialBtnPrefabs;

	/// <summary>
	/// Text button prefab: child 0 holds the Toggle, child 0/0 the selection marker, child 0/1 the
	/// label.
	/// </summary>
	private GameObject textBtnPrefabs;

	/// <summary>
	/// Try-on button, toggled by resetCamByType.
	/// </summary>
	private GameObject shichuan;

	private GameObject materials_containerpfb;

	private GameObject Figure_containerpfb;


	private GameObject mainItem_wrappfb;

	private GameObject materials_wrappfb;

	private GameObject secItem_wrappfb;

	private GameObject Figure_wrappfb;

	/// <summary>
	/// Shared group for all main toggles, so turning one on turns the others off.
	/// </summary>
	private ToggleGroup btnToggle_MainItem;

	/// <summary>
	/// Template cloned for each second-level menu and each material or figure wrap, so every button
	/// set is exclusive within itself.
	/// </summary>
	private ToggleGroup ToggleGrouppfb;

	/// <summary>
	/// Maps each main button to its SecItemClass; filled in CreateSecItem, read on main clicks and
	/// when a color is spread to other parts.
	/// </summary>
	private Dictionary<GameObject, SecItemClass> mainItemAndSecItem = new  Dictionary<GameObject, SecItemClass>();

	/// <summary>
	/// SecItemClass of the selected main item; second-level and figure handlers and the coroutines
	/// read it when they run.
	/// </summary>
	private SecItemClass currentSecItem = new SecItemClass();

	/// <summary>
	/// Index i matches jsons["fbx"][i].
	/// </summary>
	private List<GameObject> btnArr_MainItem = new List<GameObject>();

	/// <summary>
	/// Material swatch sprites keyed by thumb id, so a thumbnail is downloaded once.
	/// </summary>
	private Dictionary<string,Sprite> thumbImagebtn=new Dictionary<string, Sprite>();

	/// <summary>
	/// Figure swatch sprites keyed by thumb id.
	/// </summary>
	private Dictionary<string,Sprite> thumbFigurebtn=new Dictionary<string, Sprite>();

	private string goodid=string.Empty;

	/// <summary>
	/// Same order as btnArr_MainItem; the first pass steps through it.
	/// </summary>
	private List<Toggle> mainBtnsToggle=new List<Toggle>();

	/// <summary>
	/// Index of the second-level entry just switched off, whose part is hidden when the next one
	/// shows; reset to -1 on a main switch so no part of another item is hidden.
	/// </summary>
	private int lastModelNum=-1;

	/// <summary>
	/// Name of the last picked 基本模型 swatch; other parts take their jsonModel entry with the same
	/// name.
	/// </summary>
	private string colorName=string.Empty;



	/// <summary>
	/// changeColorAndShow shows the model only when this and loadoverqitaMat are both true.
	/// </summary>
	private bool loadoveryifuMat;

	/// <summary>
	/// Set false while another part waits for a matching texture, true again when
	/// ChangeOtherMaterial finishes.
	/// </summary>
	private bool loadoverqitaMat;

	/// <summary>
	/// SecItemClass of the 基本模型 item, captured when its part loads; swatch handlers read it instead
	/// of currentSecItem, so they keep working after another main item is selected.
	/// </summary>
	private SecItemClass yifuItemClass;



	/// <summary>
	/// Copies scene references from Customized.cusInstance, which must exist before this Awake
	/// runs.
	/// </summary>
	void Awake ()
	{
		// Both keys get the same name, and cus_file_id selects the asset id field of each details
		// entry.
		fbx_file_id = "android_file_id";
		cus_file_id = "android_file_id";
		
		store = DownLoad.store;

		materialBtnPrefabs = Customized.cusInstance.materialBtnPrefabs;

		shadow = Customized.cusInstance.shadow;

		shichuan = Customized.cusInstance.shichuan;

		left = Customized.cusInstance.left;

		clothesLoading = Customized.cusInstance.clothesLoading;

		shoeLoading = Customized.cusInstance.shoeLoading;

		maskImage = Customized.cusInstance.maskImage;

		transparentImage = Customized.cusInstance.transparentImage;
		
		textBtnPrefabs=Customized.cusInstance.textBtnPrefabs;
		
		mat_container=Customized.cusInstance.mat_container;
		
		materials_containerpfb=Customized.cusInstance.materials_containerpfb;
		
		mainItem_container=Customized.cusInstance.mainItem_container;
		
		secItem_container=Customized.cusInstance.secItem_container;
		
		Fig_container=Customized.cusInstance.Fig_container;
		
		Figure_containerpfb=Customized.cusInstance.Figure_containerpfb;
		
		mainItem_wrappfb=Customized.cusInstance.mainItem_wrappfb;
		
		materials_wrappfb=Customized.cusInstance.materials_wrappfb;
		
		secItem_wrappfb=Customized.cusInstance.secItem_wrappfb;
		
		Figure_wrappfb=Customized.cusInstance.Figure_wrappfb;
		
		btnToggle_MainItem=Customized.cusInstance.btnToggle_MainItem;
		
		ToggleGrouppfb=Customized.cusInstance.ToggleGrouppfb;
		
		// GetChild throws if this object has no child; loadGoodInfo also parents the shadow to
		// this child's first child.
		modelObject = transform.GetChild(0).gameObject;
		
		newShader = Shader.Find("TextureForUV1");
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}


	/// <summary>
	/// Entry point: hides the model and blocks try-on until the first pass turns both back on.
	/// </summary>
	public void initGoodCanvas(string id){
		modelObject.SetActive(false);
		Customized.cusInstance.canTry=false;
		Debug.Log("第一次下载");
		goodid=id;

		// Runs as a coroutine, so control returns before the download ends.
		StartCoroutine(loadGoodInfo(goodid));
	}

	//加载serv
	IEnumerator loadGoodInfo (string id)
	{
		
		maskImage.SetActive(true);//左边转圈开始
		mat_container.SetActive(false);//材质库隐藏
		
		string baseurl = "http://app.garment-shop.example/api/product/";

		// The product id is appended directly to the base path.
		string url = baseurl + id;
		
		WWW www = new WWW (url);
		
		yield return www;
		// On error only the spinner is hidden; no menus are built and canTry stays false.
		if (www.error == null) { //没有错误

			var jsondata= JsonMapper.ToObject (www.text);
			// "content" is blanked before the JSON is stored and shared, so neither jsons nor
			// detialJson keep its value.
			jsondata["content"]=string.Empty;
			//刷新我们的json数据
			jsons = jsondata;

			Customized.cusInstance.detialJson=jsondata;
			// Runs after jsons is set because it reads "type" and "tryit".
			resetCamByType ();

			ShowLoading ();
			//创建所有的一级菜单和二级菜单
			CreateMainItem ();
			// The shadow clone is parented under modelObject's first child, left inactive and
			// handed to Customized.cusInstance.
			if (jsons ["product_class_id"].ToString() == "3") {//鞋加影子
				shoeShadow = GameObject.Instantiate (shadow) as GameObject;
				shoeShadow.SetActive (false);
				shoeShadow.transform.SetParent (modelObject.transform.GetChild (0), false);
				Vector3 shadowpos = shoeShadow.transform.position;

				// Offset of -0.086, +0.003, +0.03 in world units, applied after parenting so it is
				// relative to where the parent placed it.
				shadowpos = new Vector3 (shadowpos.x - 0.086f, shadowpos.y + 0.003f, shadowpos.z + 0.03f);
				shoeShadow.transform.position = shadowpos;
				Customized.cusInstance.shoeShadow = shoeShadow;
			}

			// Called only after all menus exist, since binding turns main toggle 0 on and that
			// starts the whole load chain.
			CallbackCus();

		} else { // 出现请求错误
		
			Debug.Log("下载错误");
			maskImage.SetActive(false);//左边转圈结束
		}

	}
	

	
	/// <summary>
	/// Creates the main item.生成一级菜单
	/// </summary>
	void CreateMainItem ()
	{
		//创建一级菜单的wrap
		//实例化
		GameObject mainContainerWrap = GameObject.Instantiate (mainItem_wrappfb) as GameObject;
		//设置父类
		mainContainerWrap.transform.SetParent (mainItem_container.transform, false);

		// Points the scroll view at the new wrap so the main buttons scroll.
		mainItem_container.transform.GetComponent<ScrollRect> ().content = mainContainerWrap.transform.GetComponent<RectTransform> ();
		//获取一级菜单的个数
		int mainItemLength = jsons ["fbx"].Count;
		//生成一级菜单按钮
		for (int i = 0; i < mainItemLength; i++) {//创建一级菜单

			//按钮实例化
			GameObject theBtn = GameObject.Instantiate (this.textBtnPrefabs) as GameObject;

			//按钮的父容器设置
			theBtn.transform.SetParent (mainContainerWrap.transform, true);

			//scale设置为1
			theBtn.transform.localScale = Vector3.one;

			//按钮的名称
			Text theText = theBtn.transform.GetChild (0).GetChild (1).GetComponent<Text> ();		
			// Label comes from the "name" of fbx entry i.
			theText.text = jsons ["fbx"] [i] ["name"].ToString ();
			theText.fontSize = 25;
			//创建该一级菜单下的二级菜单的按钮
			CreateSecItem (i, theBtn);
			//把一级菜单的按钮存储在list里面，方便点击判断
			btnArr_MainItem.Add (theBtn);
		}

	}
	
	/// <summary>
	/// Creates the sec item.//创建二级菜单
	/// </summary>
	/// <param name="j">The j.</param>
	void CreateSecItem (int j, GameObject mainbtn)
	{
		// Builds one main item's containers: an inactive materials container, a figure container
		// and an inactive second-level wrap, then one button and one ModelItemClass per details
		// entry.
		SecItemClass newSecItem = new SecItemClass ();



		//因为材质只有一级菜单衣服里面才有，所以首先生成该一级菜单的材质库
		newSecItem.materials_container = GameObject.Instantiate (materials_containerpfb) as GameObject;
		

		newSecItem.materials_container.transform.SetParent (mat_container.transform, false);

		newSecItem.materials_container.SetActive (false);
		
		//创建花纹库
		newSecItem.Figure_container = GameObject.Instantiate (Figure_containerpfb) as GameObject;

		newSecItem.Figure_container.transform.SetParent (Fig_container.transform, false);

		//创建二级菜单的wrap
		newSecItem.secItem_wrap = GameObject.Instantiate (secItem_wrappfb) as GameObject;

		newSecItem.secItemToggleGroup = GameObject.Instantiate (this.ToggleGrouppfb);

		newSecItem.secItem_wrap.transform.SetParent (secItem_container.transform, false);

		newSecItem.secItem_wrap.SetActive (false);



		for (int i = 0; i < jsons["fbx"][j]["details"].Count; i++) {
			// Added before the create calls so index i is the same in currentMaterialItemList,
			// btnArr_secItem and jsonSec.
			newSecItem.currentMaterialItemList.Add (new ModelItemClass ());
			//创建二级菜单体恤、飞机领...
			GameObject theBtn = GameObject.Instantiate (this.textBtnPrefabs) as GameObject;

			theBtn.transform.SetParent (newSecItem.secItem_wrap.transform, false);

			theBtn.transform.localScale = Vector3.one;

			//二级菜单体恤、飞机领的名称
			Text theText = theBtn.transform.GetChild (0).GetChild (1).GetComponent<Text> ();			
			theText.text = jsons ["fbx"] [j] ["details"] [i] ["name"].ToString ();
			theText.fontSize = 25;



			// Swatch buttons are only created here; their images and listeners are set after the
			// part loads.
			CreateMaterialItem (j, i, newSecItem.currentMaterialItemList [i], newSecItem);

			CreateFigureItem (j, i, newSecItem.currentMaterialItemList [i], newSecItem);

			newSecItem.btnArr_secItem.Add (theBtn);
		}

		// Keys are unique because each main button is a fresh instance; Add would throw on a
		// repeat.
		mainItemAndSecItem.Add (mainbtn, newSecItem);
	}

		
	//创建花纹等三级菜单
	void CreateFigureItem (int m, int n, ModelItemClass currentMaterialItem, SecItemClass secItemClass)//第m个一级菜单创建第n个二级菜单
	{
		
		// If any access in this chain throws, for example when "2" is absent, the catch marks the
		// entry as having no figures.
		try {
			// An empty "2" list creates no figure wrap.
			if (jsons ["fbx"] [m] ["details"] [n]["material"]["2"].Count > 0) { 
				currentMaterialItem.haveFig = true;
				
				currentMaterialItem.figItem_wrap = GameObject.Instantiate (Figure_wrappfb) as GameObject;
				
				currentMaterialItem.figItemToggleGroup = GameObject.Instantiate (ToggleGrouppfb);
				
				currentMaterialItem.figItem_wrap.transform.SetParent (secItemClass.Figure_container.transform, false);
				
				currentMaterialItem.figItem_wrap.SetActive (false);
				
				// Figure buttons get images and listeners later, in LoadFigsPart.
				for (int i=0; i<jsons["fbx"][m]["details"][n]["material"]["2"].Count; i++) {
					GameObject theBtn = GameObject.Instantiate (materialBtnPrefabs) as GameObject;
					theBtn.transform.SetParent (currentMaterialItem.figItem_wrap.transform, false);
					theBtn.transform.localScale = Vector3.one;
										
					currentMaterialItem.btnArr_figItem.Add (theBtn);
					
				}
				currentMaterialItem.figItem_wrap.SetActive(false);
			}
			
		} catch (System.Exception) {
			currentMaterialItem.haveFig = false;
		}
		
	}
	
	//创建材质等三级菜单
	void CreateMaterialItem (int m, int n, ModelItemClass currentMaterialItem, SecItemClass secItemClass)
	{
		// Only the main item named 基本模型 gets material swatches; other items keep an empty
		// materials_container, and the childCount check in BindingMainItemAndSecItem leaves it
		// hidden.
		if (jsons ["fbx"] [m] ["name"].ToString () == "基本模型") {

			currentMaterialItem.modelItem_wrap = GameObject.Instantiate (materials_wrappfb) as GameObject;

			currentMaterialItem.modelItemToggleGroup = GameObject.Instantiate (ToggleGrouppfb);

			currentMaterialItem.modelItem_wrap.transform.SetParent (secItemClass.materials_container.transform, false);

			currentMaterialItem.modelItem_wrap.SetActive (false);
			// One swatch per "1" entry; LoadMaterialsPart wires them after the part loads.
			for (int i = 0; i < jsons["fbx"][m]["details"][n]["material"]["1"].Count; i++) {

				GameObject theBtn = GameObject.Instantiate (materialBtnPrefabs) as GameObject;

				theBtn.transform.SetParent (currentMaterialItem.modelItem_wrap.transform, false);

				theBtn.transform.localScale = Vector3.one;

				currentMaterialItem.btnArr_materialItem.Add (theBtn);
			}
			currentMaterialItem.modelItem_wrap.SetActive(false);
		}
	}
	//canvas生成完毕后的回调

	public void CallbackCus(){
		BindingMainItemAndSecItem();
	}
	//绑定一级菜单和初始化二级菜单
	private void BindingMainItemAndSecItem(){
		// Cleared so a repeated bind does not add the toggles twice.
		mainBtnsToggle.Clear();
		for (int i = 0; i < btnArr_MainItem.Count; i++) {
			// The for variable is one shared variable, so the copy gives each lambda its own
			// index.
			int num=i;
			if(num<btnArr_MainItem.Count){
				Toggle mainBtnToggle = btnArr_MainItem[num].transform.GetChild(0).GetComponent<Toggle>();
				mainBtnsToggle.Add(mainBtnToggle);
				mainBtnToggle.group=this.btnToggle_MainItem;
				// Drops listeners added at runtime so binding again does not stack handlers.
				mainBtnToggle.onValueChanged.RemoveAllListeners();
				mainBtnToggle.onValueChanged.AddListener((isOn)=>{
					if(isOn){
						if(lastMainbtn==btnArr_MainItem[num]){//为了不重复点击
							return;
						}
						// A new main item starts without a previous part to hide.
						lastModelNum=-1;
						lastMainbtn=btnArr_MainItem[num];
						currentSecItem=mainItemAndSecItem[btnArr_MainItem[num]];
						currentSecItem.currentMainbtn=btnArr_MainItem[num];
						secItem_container.transform.GetComponent<ScrollRect>().content=currentSecItem.secItem_wrap.transform.GetComponent<RectTransform>();
						currentSecItem.secnum=num;
						// Name and details are cached for the second-level handlers.
						currentSecItem.modelTypeName=jsons["fbx"][num]["name"].ToString();
						currentSecItem.jsonSec=jsons["fbx"][num]["details"];

						
						//如果点击一级菜单后，二级菜单第一次生成
						if(currentSecItem.neverDown==true){
							//绑定二级菜单和三级菜单
							BindingSecItemAndThirdItem();
							currentSecItem.neverDown=false;
						}
						
						currentSecItem.secItem_wrap.SetActive(true);
						if(currentSecItem.materials_container.transform.childCount!=0){
							currentSecItem.materials_container.SetActive (true);
						}
						ItemBtnSelect(btnArr_MainItem[num]);

						// A modelnum of -1 means no second-level entry is picked yet, so the
						// figure panel is left as is.
						if(currentSecItem.modelnum!=-1){
							if(!currentSecItem.currentMaterialItemList[currentSecItem.modelnum].haveFig){
								Fig_container.SetActive(false);
							}else{
								Fig_container.SetActive(true);
							}
						}

					}else{
						// Runs when the group turns this toggle off because another main toggle
						// turned on.
						currentSecItem.secItem_wrap.SetActive(false);
						ItemBtnHide(btnArr_MainItem[num]);
					}
				});
			
				// Turning toggle 0 on fires its handler, which binds and loads the first main
				// item.
				if(num==0)
					mainBtnToggle.isOn=true;
			}
		}
	}
	//为二级菜单绑定三级菜单
	private void BindingSecItemAndThirdItem(){
		// Handlers read currentSecItem when they fire, not the one current at bind time.
		for (int i = 0; i < currentSecItem.btnArr_secItem.Count; i++) {
			int num=i;
			if(num<currentSecItem.btnArr_secItem.Count){
				//获取二级菜单下面的toggle
				Toggle secItemToggle = currentSecItem.btnArr_secItem[num].transform.GetChild(0).GetComponent<Toggle>();

				secItemToggle.group=currentSecItem.secItemToggleGroup;
				secItemToggle.onValueChanged.RemoveAllListeners();
				secItemToggle.onValueChanged.AddListener((isOn)=>{
					if(isOn){
						if(lastSecbtn==currentSecItem.btnArr_secItem[num]){//为了不重复点击
							return;
						}
						lastSecbtn = currentSecItem.btnArr_secItem[num];
						// Only 基本模型 has a materials wrap to scroll and show.
						if(currentSecItem.modelTypeName=="基本模型"){
							currentSecItem.materials_container.transform.GetComponent<ScrollRect>().content=currentSecItem.currentMaterialItemList[num].modelItem_wrap.transform.GetComponent<RectTransform>();
							currentSecItem.currentMaterialItemList[num].modelItem_wrap.SetActive(true);
						}
						
						// Set before LoadModelPart starts, because the coroutine stores the part
						// at modelnum.
						currentSecItem.modelnum=num;

						// jsonModel is set on each selection; LoadModelPart and LoadMaterialsPart
						// read it.
						currentSecItem.currentMaterialItemList[num].jsonModel=currentSecItem.jsonSec[num]["material"]["1"];
						if(currentSecItem.currentMaterialItemList[num].haveFig){
							currentSecItem.currentMaterialItemList[num].jsonFig=currentSecItem.jsonSec[num]["material"]["2"];
							currentSecItem.Figure_container.transform.GetComponent<ScrollRect>().content=currentSecItem.currentMaterialItemList[num].figItem_wrap.transform.GetComponent<RectTransform>();					
						}
						ItemBtnSelect(currentSecItem.btnArr_secItem[num]);
												
						// The first selection downloads the part; later ones show the stored part
						// and hide the one recorded in lastModelNum by the previous toggle's off
						// branch.
						if(currentSecItem.currentMaterialItemList[num].partModel==null){
							StartCoroutine(LoadModelPart(currentSecItem.jsonSec[num][cus_file_id].ToString()));
						}else{
							currentSecItem.currentMaterialItemList[num].partModel.SetActive(true);
							if(!(lastModelNum==-1)){
								if(currentSecItem.currentMaterialItemList[lastModelNum].partModel!=null){
									currentSecItem.currentMaterialItemList[lastModelNum].partModel.SetActive(false);
								}							
							}
						}
						if(currentSecItem.currentMaterialItemList[num].haveFig){
							Fig_container.SetActive(true);
							currentSecItem.Figure_container.SetActive(true);
							currentSecItem.currentMaterialItemList[num].figItem_wrap.SetActive(true);
						}else{
							Fig_container.SetActive(false);
							currentSecItem.Figure_container.SetActive(false);
						}
						
					}else{
						ItemBtnHide(currentSecItem.btnArr_secItem[num]);
						// Recorded so the next selection can hide this part.
						lastModelNum=num;
						if(currentSecItem.currentMaterialItemList[num].haveFig){
							currentSecItem.Figure_container.SetActive(true);
							currentSecItem.currentMaterialItemList[num].figItem_wrap.SetActive(false);
						}
					}
				});
			
				// Turning entry 0 on fires its handler and loads its part; the others are forced
				// off.
				if(num==0)
					secItemToggle.isOn=true;
				else
					secItemToggle.isOn=false;
			}
		}
	}

	/// <summary>
	/// Downloads the part bundle for asset id s, from the local copy if getUrlToLocal finds one.
	/// </summary>
	IEnumerator LoadModelPart (string s)
	{
		string url = getUrlToLocal (s);
		
		WWW wwwModel = new WWW (url);
		
		yield return wwwModel;
		
		
		// On failure the overlays are hidden; no texture load follows, so the first pass stops
		// here.
		if (wwwModel.isDone && wwwModel.assetBundle != null) {
			this.obj = Instantiate (wwwModel.assetBundle.mainAsset) as GameObject;
			
			this.obj.transform.SetParent (modelObject.transform, false);
			
			// Placed 1 unit below modelObject and kept inactive until a texture is applied.
			this.obj.transform.position = new Vector3 (modelObject.transform.position.x, modelObject.transform.position.y - 1f, modelObject.transform.position.z);

			this.obj.SetActive(false);		
			
			// Renderer.material makes a per-renderer copy, so the shader change affects only this
			// part.
			obj.transform.GetComponent<Renderer>().material.shader=newShader;
			// Stored under currentSecItem's modelnum as they stand when the download completes.
			currentSecItem.currentMaterialItemList [currentSecItem.modelnum].partModel = obj;
			
			// Unload(false) frees the bundle but keeps the instantiated part.
			wwwModel.assetBundle.Unload (false);
			
			wwwModel = null;


			// 基本模型 parts build their swatches, whose first toggle loads the texture; other parts
			// take every jsonModel entry named colorName, or entry 0 when none matches.
			if(currentSecItem.modelTypeName=="基本模型"){
				yifuItemClass=currentSecItem;
				LoadMaterialsPart ();
			}else{
				findColor=false;
				for (int i=0; i<currentSecItem.currentMaterialItemList[currentSecItem.modelnum].jsonModel.Count; i++) {//遍历当前modelnum
					if(currentSecItem.currentMaterialItemList[currentSecItem.modelnum].jsonModel[i]["name"].ToString()==colorName){
						findColor=true;
						StartCoroutine(ChangepartMaterial (currentSecItem.currentMaterialItemList[currentSecItem.modelnum].jsonModel[i]["materials"]["uv1_file_id"].ToString()));
					}
				}
				if(!findColor){
					StartCoroutine(ChangepartMaterial (currentSecItem.currentMaterialItemList[currentSecItem.modelnum].jsonModel[0]["materials"]["uv1_file_id"].ToString()));
				}
			}

			// Figure swatches are built only for entries with figures.
			if (currentSecItem.currentMaterialItemList [currentSecItem.modelnum].haveFig) {
				LoadFigsPart ();
			}
			
		} else {
			DestroyLoading ();
			maskImage.SetActive (false);//左边转圈结束
		}
		
	}


	//生成材质
	void LoadMaterialsPart ()
	{
		// Loads thumbnails and wires toggles for the selected 基本模型 entry's swatches.
		for (int j = 0; j < yifuItemClass.currentMaterialItemList[yifuItemClass.modelnum].btnArr_materialItem.Count; j++) {
			int num=j;
			if(num<yifuItemClass.currentMaterialItemList[yifuItemClass.modelnum].btnArr_materialItem.Count){
				StartCoroutine (LoadBtnImage (yifuItemClass.currentMaterialItemList[yifuItemClass.modelnum].jsonModel[num] ["thumb_file_id"].ToString (),
				                        yifuItemClass.currentMaterialItemList[yifuItemClass.modelnum].btnArr_materialItem [num]));
				                        
				Toggle colorToggle = yifuItemClass.currentMaterialItemList[yifuItemClass.modelnum].btnArr_materialItem [num].transform.GetChild(0).GetComponent<Toggle>();
				colorToggle.group=yifuItemClass.currentMaterialItemList[yifuItemClass.modelnum].modelItemToggleGroup;
				colorToggle.onValueChanged.RemoveAllListeners();
				colorToggle.onValueChanged.AddListener((istrue)=>{
					if(istrue){
						if(lastMatbtn==yifuItemClass.currentMaterialItemList [yifuItemClass.modelnum].btnArr_materialItem [num]){//为了不重复点击
							return;
						}
						lastMatbtn=yifuItemClass.currentMaterialItemList [yifuItemClass.modelnum].btnArr_materialItem [num];
						modelObject.SetActive(false);
						// Recorded before the texture loads so matching parts elsewhere use the
						// same name.
						colorName=yifuItemClass.currentMaterialItemList[yifuItemClass.modelnum].jsonModel[num]["name"].ToString();
						yifuItemClass.currentMaterialItemList [yifuItemClass.modelnum].btnArr_materialItem [num].transform.GetChild(0)
					.DOScale(new Vector3(1,1,1),0.2f)
					.SetEase(Ease.OutBack)
					.OnComplete(()=>{
						// The texture download starts after the 0.2 s scale-up finishes.
						StartCoroutine (ChangeyifuMaterial (yifuItemClass.currentMaterialItemList[yifuItemClass.modelnum].jsonModel[num]["materials"]["uv1_file_id"].ToString ()));
					})
					;
						// Every loaded part of another main item with an entry of the same name
						// gets its texture; for example, entries [Y, X] with X picked use entry 1.
						// loadoverqitaMat stays false while one is pending.
						loadoverqitaMat=true;
						foreach (var i in mainItemAndSecItem.Keys) {
							if(i!=yifuItemClass.currentMainbtn){
								for (int n = 0; n < mainItemAndSecItem[i].currentMaterialItemList.Count; n++) {
									if(mainItemAndSecItem[i].currentMaterialItemList[n].partModel!=null){
										for (int k = 0; k < mainItemAndSecItem[i].currentMaterialItemList[n].jsonModel.Count; k++) {
											if(mainItemAndSecItem[i].currentMaterialItemList[n].jsonModel[k]["name"].ToString()==colorName){
												Debug.Log(mainItemAndSecItem[i].currentMaterialItemList[n].jsonModel[k]["name"].ToString());
												loadoverqitaMat=false;
												StartCoroutine (ChangeOtherMaterial (mainItemAndSecItem[i].currentMaterialItemList[n].jsonModel[k]["materials"]["uv1_file_id"].ToString (),mainItemAndSecItem[i].currentMaterialItemList[n].partModel));
											}

										}
									}

								}
							}
						}


					}else{
						// Switched off swatches shrink to 0.8 at once.
						yifuItemClass.currentMaterialItemList [yifuItemClass.modelnum].btnArr_materialItem [num].transform.GetChild(0)
					.DOScale(new Vector3(0.8f,0.8f,0.8f),0)
					.SetEase(Ease.OutBack)
					.OnComplete(()=>{})
					;
					}

				});

				// Turning swatch 0 on applies the first color.
				if(num==0){
					colorToggle.isOn=true;
				}else{
					colorToggle.isOn=false;
				}
				
			}
		}
	}
	
	/// <summary>
	/// Loads figure thumbnails and wires figure toggles; all start off, so no figure is applied
	/// until one is picked.
	/// </summary>
	void LoadFigsPart ()
	{
		for (int j = 0; j < currentSecItem.currentMaterialItemList[currentSecItem.modelnum].btnArr_figItem.Count; j++) {
			int num=j;
			if(num<currentSecItem.currentMaterialItemList[currentSecItem.modelnum].btnArr_figItem.Count){
				StartCoroutine (LoadFigureImage (currentSecItem.currentMaterialItemList[currentSecItem.modelnum].jsonFig[num] ["thumb_file_id"].ToString (),
				                        currentSecItem.currentMaterialItemList[currentSecItem.modelnum].btnArr_figItem [num]));
				                        
				Toggle colorToggle = currentSecItem.currentMaterialItemList[currentSecItem.modelnum].btnArr_figItem [num].transform.GetChild(0).GetComponent<Toggle>();
				colorToggle.group=currentSecItem.currentMaterialItemList[currentSecItem.modelnum].figItemToggleGroup;
				colorToggle.onValueChanged.RemoveAllListeners();
				colorToggle.onValueChanged.AddListener((istrue)=>{
					if(istrue){
						currentSecItem.currentMaterialItemList[currentSecItem.modelnum].btnArr_figItem [num].transform.GetChild(0)
					.DOScale(new Vector3(1,1,1),0.2f)
					.SetEase(Ease.OutBack)
					.OnComplete(()=>{
						// The figure texture loads after the scale-up into _UV2Tex.
						StartCoroutine (ChangeUV1Material (currentSecItem.currentMaterialItemList[currentSecItem.modelnum].jsonFig[num]["materials"]["uv1_file_id"].ToString ()));
					})
					;
					}else{
						currentSecItem.currentMaterialItemList [currentSecItem.modelnum].btnArr_figItem [num].transform.GetChild(0)
					.DOScale(new Vector3(0.8f,0.8f,0.8f),0)
					.SetEase(Ease.OutBack)
					.OnComplete(()=>{})
					;
					}

				});

				colorToggle.isOn=false;
				
			}
		}
	}
	

	/// <summary>
	/// A cache hit sets the sprite without yielding; otherwise the thumbnail is downloaded and
	/// cached as a full-size sprite with a centered pivot.
	/// </summary>
	IEnumerator LoadBtnImage (string thumbID, GameObject btn)
	{
		if(thumbImagebtn.ContainsKey(thumbID)){
			btn.transform.GetChild(0).GetComponent<Image>().sprite=thumbImagebtn[thumbID];
		}else{
			string url = "http://app.garment-shop.example/api/image/";

			WWW www = new WWW (url + thumbID); //加载缩略图

			yield return www;
			// On a download error the button keeps its current sprite.
			if (www.error == null) { //没有错误
				
				if(btn.transform.parent.childCount!=0){
					
					Image theImage = btn.transform.GetChild(0).GetComponent<Image>();
					
					theImage.sprite = Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector2 (0.5f, 0.5f));
					thumbImagebtn.Add(thumbID,theImage.sprite);
				}
				
				Resources.UnloadUnusedAssets ();
				
				www = null;
			}
		}

		
	}

	/// <summary>
	/// Same as LoadBtnImage but with the figure cache.
	/// </summary>
	IEnumerator LoadFigureImage (string thumbID, GameObject btn)
	{
		if(thumbFigurebtn.ContainsKey(thumbID)){
			btn.transform.GetChild(0).GetComponent<Image>().sprite=thumbFigurebtn[thumbID];
		}else{
			string url = "http://app.garment-shop.example/api/image/";

			WWW www = new WWW (url + thumbID); //加载缩略图

			yield return www;
			if (www.error == null) { //没有错误
				
				if(btn.transform.parent.childCount!=0){
					
					Image theImage = btn.transform.GetChild(0).GetComponent<Image>();
					
					theImage.sprite = Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector2 (0.5f, 0.5f));
					
					thumbFigurebtn.Add(thumbID,theImage.sprite);
				}
				
				Resources.UnloadUnusedAssets ();
				
				www = null;
			}
		}

	}
	

	//颜色材质切换api

	IEnumerator ChangeyifuMaterial (string s)
	{
		// Puts the downloaded texture on the 基本模型 part, then steps the first pass.
		string url = getUrlToLocal (s);

		WWW www = new WWW (url);

		yield return www;
		Texture2D tex = null;

		DestroyLoading ();
		tex = www.texture;
		yifuItemClass.currentMaterialItemList [yifuItemClass.modelnum].partModel.transform.GetComponent<Renderer>().material.mainTexture = tex;
		
		www = null;
		tex = null;
		
		
		Resources.UnloadUnusedAssets ();


		loadoveryifuMat=true;
		// Fills an empty _UV2Tex with the transparent image.
		if(yifuItemClass.currentMaterialItemList [yifuItemClass.modelnum].partModel.transform.GetComponent<Renderer>().material.GetTexture("_UV2Tex")==null){
			yifuItemClass.currentMaterialItemList [yifuItemClass.modelnum].partModel.transform.GetComponent<Renderer>().material.SetTexture("_UV2Tex",transparentImage);
		}
		
		currentSecItem.currentMaterialItemList [currentSecItem.modelnum].partModel.SetActive(true);

		// Shows the model only if the other parts' textures are done too.
		changeColorAndShow ();
	
		// Advances to the next main toggle, or at the last one ends the pass: toggle 0 is
		// reselected, panels and model shown, try-on allowed.
		if (mainBtnIndex < mainBtnsToggle.Count - 1) {
			mainBtnsToggle[mainBtnIndex+1].isOn=true;
			mainBtnIndex++;
		} else if (mainBtnIndex != mainBtnsToggle.Count + 2){
			mainBtnIndex = mainBtnsToggle.Count + 2;
			
			
			mainBtnsToggle[0].isOn=true;
			
			left.SetActive (true);
			modelObject.SetActive (true);
			maskImage.SetActive (false);//左边转圈结束
			mat_container.SetActive (true);
			Customized.cusInstance.canTry=true;
		}
	}

	/// <summary>
	/// Called from ChangeyifuMaterial, which sets loadoveryifuMat first.
	/// </summary>
	void changeColorAndShow(){
		if(loadoverqitaMat && loadoveryifuMat){
			modelObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Same as ChangeyifuMaterial for parts of other main items, and it also hides the part left at
	/// lastModelNum.
	/// </summary>
	IEnumerator ChangepartMaterial (string s)
	{
		string url = getUrlToLocal (s);

		WWW www = new WWW (url);

		yield return www;
		Texture2D tex = null;
		
		DestroyLoading ();
		tex = www.texture;

		currentSecItem.currentMaterialItemList [currentSecItem.modelnum].partModel.transform.GetComponent<Renderer>().material.mainTexture = tex;
		
		www = null;
		tex = null;
		
		
		Resources.UnloadUnusedAssets ();
			
		if(currentSecItem.currentMaterialItemList [currentSecItem.modelnum].partModel.transform.GetComponent<Renderer>().material.GetTexture("_UV2Tex")==null){
			currentSecItem.currentMaterialItemList [currentSecItem.modelnum].partModel.transform.GetComponent<Renderer>().material.SetTexture("_UV2Tex",transparentImage);
		}
		
		currentSecItem.currentMaterialItemList [currentSecItem.modelnum].partModel.SetActive(true);
		if(lastModelNum!=-1 && currentSecItem.currentMaterialItemList [lastModelNum].partModel != null){
			currentSecItem.currentMaterialItemList [lastModelNum].partModel.SetActive(false);				
		}
	
		if (mainBtnIndex < mainBtnsToggle.Count - 1) {
			mainBtnsToggle[mainBtnIndex+1].isOn=true;
			mainBtnIndex++;
		} else if (mainBtnIndex != mainBtnsToggle.Count + 2){
			mainBtnIndex = mainBtnsToggle.Count + 2;
			
			
			mainBtnsToggle[0].isOn=true;
			
			left.SetActive (true);
			modelObject.SetActive (true);
			maskImage.SetActive (false);//左边转圈结束
			mat_container.SetActive (true);
			Customized.cusInstance.canTry=true;
		}
	}


	/// <summary>
	/// Retextures a given part in another main item to the picked color and marks that load done,
	/// without showing the model.
	/// </summary>
	IEnumerator ChangeOtherMaterial(string s,GameObject obj){
		string url = getUrlToLocal (s);

		WWW www = new WWW (url);
		
		yield return www;
		Texture2D tex = null;
		
		DestroyLoading ();
		
		tex = www.texture;
		
		obj.transform.GetComponent<Renderer>().material.mainTexture = tex;
		
		www = null;
		tex = null;
				
		Resources.UnloadUnusedAssets ();


		if(obj.transform.GetComponent<Renderer>().material.GetTexture("_UV2Tex")==null){
		
			obj.transform.GetComponent<Renderer>().material.SetTexture("_UV2Tex",transparentImage);
			
		}
			loadoverqitaMat=true;


	}
	
	/// <summary>
	/// Puts the figure texture into _UV2Tex of the current part, replacing the transparent filler.
	/// </summary>
	IEnumerator ChangeUV1Material (string s)
	{
		string url = getUrlToLocal (s);
		
		WWW www = new WWW (url);
		
		yield return www;
		Texture2D tex = null;
		
		DestroyLoading ();
		tex = www.texture;
		
		currentSecItem.currentMaterialItemList [currentSecItem.modelnum].partModel.transform.GetComponent<Renderer>().material.SetTexture("_UV2Tex",tex);
		
		www = null;
		tex = null;
		
		
		Resources.UnloadUnusedAssets ();
		
		
	}

	/// <summary>
	/// Copies "type" and "tryit" to Customized.cusInstance and resets the camera; try-on is shown
	/// only when type is not "3" and tryit is "1".
	/// </summary>
	void resetCamByType ()
	{
		Customized.cusInstance.typeID = jsons ["type"].ToString ();
		Customized.cusInstance.tryitID = jsons ["tryit"].ToString ();
		
		Customized.cusInstance.resetCam (0);
		if (jsons ["type"].ToString () == "3" || Customized.cusInstance.tryitID != "1") {//是鞋子或者试穿选项不为1
			
			shichuan.SetActive (false);
		} else {
			
			shichuan.SetActive (true);
		}
	}

	/// <summary>
	/// Maps an id to a local file if present: "a/b.png" looks for a_b.png under persistentDataPath
	/// and gives a file URL, else the remote path with the id unchanged.
	/// </summary>
	public string getUrlToLocal(string url){
		string newurl=null;
		string path= url.Replace("/","_");
		if(File.Exists(Application.persistentDataPath + "/" +path)){
		
			newurl="file:///"+Application.persistentDataPath + "/" +path;
		}else{
			newurl="http://app.garment-shop.example/api/image/"+url;
		}
		return newurl;
	}

	/// <summary>
	/// Picks the overlay by product_class_id, "3" or any other value.
	/// </summary>
	void ShowLoading(){
		if (jsons ["product_class_id"].ToString () == "3") {
					shoeLoading.SetActive (true);
				} else {
					clothesLoading.SetActive (true);
				}
	}

	/// <summary>
	/// Shows the selection marker at child 0/0 of the button.
	/// </summary>
	void ItemBtnSelect(GameObject btn){
		btn.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
	}

	void ItemBtnHide(GameObject btn){
		btn.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
	}
	/// <summary>
	/// Hides both overlays, whichever one was shown.
	/// </summary>
	void DestroyLoading(){
		shoeLoading.SetActive(false);
		clothesLoading.SetActive(false);
	}
}
