// The example host's scenes, built in code as the scene files would hold them: "Loading" (the start
// scene) and "iphone" (every screen's objects, the prefabs the scripts instantiate, the buttons wired
// as the scene wires their onClick). Models and textures come from the shop's server at run time.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Only registers the builders; a scene's objects are made when Engine.LoadScene runs its
    /// builder, which it does with loading set, so nothing wakes until the whole scene exists.
    /// </summary>
    public static void Register()
    {
        // The start scene holds one object, which carries the Loading script.
        Engine.RegisterScene("Loading", () => Add<Loading>(Obj("Loading")));
        Engine.RegisterScene("iphone", BuildIphone);
    }

    static GameObject Obj(string name, GameObject parent = null, bool active = true, bool ui = false)
    {
        // UI objects get a RectTransform when they are created, as UI objects in a scene file
        // have.
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // Passing false keeps the child's local position, rotation and scale as given, rather than
        // changing them to keep its world placement.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // Objects built inactive stay inactive when LoadScene wakes the scene, so their scripts
        // get no Awake until something activates them.
        go.SetActive(active);
        return go;
    }

    static GameObject Ui(string name, GameObject parent, bool active = true) => Obj(name, parent, active, true);

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    /// <summary>
    /// The listener is added in code, standing where a scene file would store the button's onClick
    /// wiring.
    /// </summary>
    static GameObject Btn(string name, GameObject parent, UnityEngine.Events.UnityAction onClick, bool active = true)
    {
        GameObject go = Ui(name, parent, active);
        Add<Button>(go).onClick.AddListener(onClick);
        return go;
    }

    /// <summary>
    /// Sets the local position and returns the same object, so it can wrap an Obj call.
    /// </summary>
    static GameObject At(GameObject go, float x, float y, float z)
    {
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// A detached root is skipped when LoadScene wakes the scene's roots, so a prefab's scripts get
    /// no Awake, Start or Update, and Engine.FindPath does not reach it; children added to it
    /// afterwards stay detached with it.
    /// </summary>
    static GameObject Prefab(GameObject go) => Engine.Prefab(go);

    /// <summary>Leg buttons (each with its selected mark as first child) and the legs they show.</summary>
    static List<GameObject> LegButtons(GameObject container, System.Action<int> choose)
    {
        var buttons = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            // Each pass copies i because a lambda captures the loop variable itself; without the
            // copy every button would pass 3, the value i holds once the loop ends.
            int leg = i;
            GameObject b = Btn("leg" + i, container, () => choose(leg));
            // The mark is made inactive, so at load no leg button shows as selected.
            Ui("on", b, false);
            buttons.Add(b);
        }
        return buttons;
    }

    static GameObject ToggleButton(string name, bool image, bool rawImage)
    {
        // The root has no components of its own; the Toggle sits on its first child, which is why
        // callers reach into GetChild(0) to add labels and icons.
        GameObject root = Ui(name, null);
        GameObject toggle = Ui("toggle", root);
        Add<Toggle>(toggle);
        if (image) Add<Image>(toggle);
        if (rawImage) Add<RawImage>(toggle);
        return root;
    }

    static ToggleGroup Group(string name, GameObject parent, bool allowSwitchOff = false)
    {
        ToggleGroup g = Add<ToggleGroup>(Obj(name, parent));
        // With allowSwitchOff false, Unity's ToggleGroup keeps one member on; only goodsToggle
        // below is built with true.
        g.allowSwitchOff = allowSwitchOff;
        return g;
    }

    static void BuildIphone()
    {
        Add<EventSystem>(Obj("EventSystem"));
        // The rig and the Cube start at the same point, (0, 1.06, 0.6); the camera sits at local
        // (-0.0026, 0.02, -1) in the rig, so while the rig is unrotated the camera is at about
        // (-0.0026, 1.08, -0.4), one unit from the model along -z.
        GameObject rig = At(Obj("CameraRig"), 0, 1.06f, 0.6f);
        GameObject cam = At(Obj("Main Camera", rig), -0.002631576f, 0.02f, -1f);
        // Camera.main finds the camera by this tag, and Engine.Frame casts mouse presses through
        // Camera.main.
        cam.tag = "MainCamera";
        Add<Camera>(cam);
        Add<CameraController>(cam);

        GameObject cube = At(Obj("Cube"), 0, 1.06f, 0.6f);
        // A 0.4 by 0.8 by 0.4 box centred on the cube's position, giving physics raycasts
        // something to hit.
        Add<BoxCollider>(cube).size = new Vector3(0.4f, 0.8f, 0.4f);
        GameObject modelmanage = Obj("modelmanage", cube);
        GameObject cusModelManage = Obj("cusModelManage", cube);
        GameObject shadow = Obj("yinying", null, false);
        Add<MeshRenderer>(shadow);
        GameObject cusShadow = Obj("cusShadow", null, false);
        GameObject background = Obj("background", null, false);
        // female and male start inactive at (0, 0, 0.6); the three leg objects under female are
        // active themselves but stay hidden until female is activated.
        GameObject female = At(Obj("female", null, false), 0, 0, 0.6f);
        // This one list is handed to ModelType, CustomType and Customized, so all three screens
        // work on the same leg objects.
        var femaleLegs = new List<GameObject> { Obj("legs0", female), Obj("legs1", female), Obj("legs2", female) };
        GameObject male = At(Obj("male", null, false), 0, 0, 0.6f);
        GameObject stand = At(Obj("Stand"), 0, 0.7f, 0.6f);
        // Engine.Frame delivers OnMouseDown to the scripts on the collider that Physics.Raycast
        // returns for a mouse-down, so a press on this box reaches BaseRotate.
        Add<BoxCollider>(stand).size = new Vector3(0.6f, 0.1f, 0.6f);
        Add<BaseRotate>(stand);
        Add<TestToggle>(Obj("TestToggle"));
        Add<DownLoad>(Obj("DownLoad"));
        // The host's app command sends to the method AndroidToUnity on an object found by this
        // name, so the object must stay active and keep this name.
        Add<MessageFromIOS>(Obj("MessageFromIOS"));

        Controller controller = Add<Controller>(Obj("Controller"));
        controller.model = cube;
        controller.leftRight = ControlType.RotateModel;
        controller.upDown = ControlType.MoveCam;
        controller.J_MIN_CAM_Z = -0.9f;
        controller.J_MAX_CAM_Z = 1.8f;
        // Each pose pairs a model rotation with a camera local position; the first has no rotation
        // and repeats the camera's starting local position.
        controller.pose = new[]
        {
            new PoseInfo { modelRotation = new Vector3(0, 0, 0), trCamPos = new Vector3(-0.002631576f, 0.02f, -1f) },
            new PoseInfo { modelRotation = new Vector3(0, 90, 0), trCamPos = new Vector3(-0.002631576f, 0.1f, -1.2f) },
            new PoseInfo { modelRotation = new Vector3(0, 180, 0), trCamPos = new Vector3(-0.002631576f, -0.1f, -0.8f) },
        };

        GameObject canvas = Ui("Canvas", null);
        GameObject poses = Ui("poses", canvas);
        MooButtonEvent moo = Add<MooButtonEvent>(poses);
        for (int i = 1; i <= 3; i++)
        {
            int pose = i;
            // pose copies i for the same capture reason as in LegButtons, so the three buttons
            // pass 1, 2 and 3, one-based, while the pose array above is indexed 0 to 2.
            Btn("pose" + i, poses, () => moo.OnClick_Pose(pose));
        }
        GameObject loadAnim = Ui("loadAnim", canvas);
        Add<Animator>(loadAnim);
        Add<loadOver>(loadAnim);

        // Home page (TestHome).
        GameObject homePanal = Ui("homePanal", canvas);
        GameObject homeWrap = Ui("home_wrap", homePanal);
        // Its Toggle sits on the root itself, unlike ToggleButton's, and it has a bg Image, an
        // inactive on mark and a num Text as children.
        GameObject dot = Prefab(Ui("dot", null));
        Add<Toggle>(dot);
        Add<Image>(Ui("bg", dot));
        Ui("on", dot, false);
        Add<Text>(Ui("num", dot));

        // Of the screen panels only homePanal starts active; these three are built inactive.
        GameObject detailPanal = Ui("detailPanal", canvas, false);
        GameObject cusPanal = Ui("cusPanal", canvas, false);
        GameObject customized = Ui("customized", canvas, false);

        // Each screen script sits on its own root object outside the panels it fills, so it keeps
        // getting Update while those panels are hidden.
        TestHome home = Add<TestHome>(Obj("TestHome"));
        home.homePanal = homePanal;
        home.detailPanal = detailPanal;
        home.cusPanal = cusPanal;
        home.cube = cube;
        home.yinying = shadow;
        home.backGround = background;
        home.homeBtnPrefebs = dot;
        home.home_wrap = homeWrap;
        home.homePageToggle = Group("homePageToggle", homePanal);

        // Product detail (ModelType + Goods).
        ModelType detail = Add<ModelType>(Obj("ModelType"));
        GameObject goodsRoot = Prefab(Obj("goodsRoot"));
        Obj("model", goodsRoot);
        GameObject materials = Prefab(Ui("materials", null));
        Add<ScrollRect>(materials);
        Ui("wrap", materials);
        GameObject fabricBtn = Prefab(ToggleButton("fabricBtn", true, false));
        // GetChild(0) is the toggle child that ToggleButton made, so the label sits under the
        // Toggle's object.
        Add<Text>(Ui("label", fabricBtn.transform.GetChild(0).gameObject));
        GameObject detailLegs = Ui("female_legs_container", detailPanal, false);
        detail.parentObject = goodsRoot;
        detail.cube = cube.transform;
        detail.modelmanage = modelmanage.transform;
        detail.detailPanal = detailPanal;
        detail.trCam = cam.transform;
        detail.clothesLoading = Ui("clothesLoading", detailPanal, false);
        // The method group binds to this ModelType instance; the screen's shichuan and returnBtn
        // start inactive.
        detail.shichuan = Btn("shichuan", detailPanal, detail.toggleCharactor, false);
        detail.returnBtn = Btn("returnBtn", detailPanal, detail.Return, false);
        detail.female = female;
        detail.male = male;
        detail.female_legs_container = detailLegs;
        detail.legs = femaleLegs;
        // Each screen has its own leg container and three leg buttons, and each button calls that
        // screen's LegSetActive with 0, 1 or 2.
        detail.btn_legs = LegButtons(detailLegs, detail.LegSetActive);
        detail.shadow = shadow;
        detail.materials_prefab = materials;
        detail.materialBtnPrefabs = fabricBtn;
        detail.materialToggle = Group("materialToggle", detailPanal);
        detail.leftUI = Ui("leftUI", detailPanal, false);
        detail.lastButton = Btn("lastButton", detailPanal, detail.LastButtonClick, false);
        detail.nextButton = Btn("nextButton", detailPanal, detail.NextButtonClick, false);
        // Unlike the last and next buttons, these images start active.
        detail.lastImage = Ui("lastImage", detailPanal);
        detail.nextImage = Ui("nextImage", detailPanal);

        // Spec-based customisation (CustomType + CustomizedMade).
        CustomType custom = Add<CustomType>(Obj("CustomType"));
        GameObject cusRoot = Prefab(Obj("cusRoot"));
        Obj("model", cusRoot);
        GameObject testCusPanal = Prefab(Ui("testCusPanal", null));
        Ui("thumbContainer", testCusPanal);
        GameObject specContainer = Ui("spec_container", testCusPanal);
        Add<Button>(Ui("qingkong", specContainer));
        GameObject specMenu = Prefab(Ui("specMenu", null));
        Ui("buttons", specMenu);
        GameObject thumbMenu = Prefab(Ui("thumbMenu", null));
        Ui("values", thumbMenu);
        GameObject specBtn = Prefab(ToggleButton("specBtn", false, false));
        Add<RawImage>(Ui("icon", specBtn.transform.GetChild(0).gameObject));
        Ui("on", specBtn.transform.GetChild(0).gameObject, false);
        // valueBtn is the only ToggleButton with a RawImage on the Toggle's object, besides the
        // icon RawImage under it.
        GameObject valueBtn = Prefab(ToggleButton("valueBtn", false, true));
        Add<RawImage>(Ui("icon", valueBtn.transform.GetChild(0).gameObject));
        Ui("on", valueBtn.transform.GetChild(0).gameObject, false);
        GameObject cusLegs = Ui("female_legs_container", cusPanal, false);
        custom.cusPanal = cusPanal;
        custom.cube = cube;
        custom.cusModelManage = cusModelManage;
        custom.testCusPanal = testCusPanal;
        custom.background = background;
        custom.female = female;
        custom.male = male;
        custom.trCam = cam.transform;
        custom.shichuan = Btn("shichuan", cusPanal, custom.toggleCharactor, false);
        custom.returnBtn = Btn("returnBtn", cusPanal, custom.Return, false);
        custom.female_legs_container = cusLegs;
        custom.legs = femaleLegs;
        custom.btn_legs = LegButtons(cusLegs, custom.LegSetActive);
        custom.shoeShadow = cusShadow;
        custom.parentObject = cusRoot;
        custom.specMenuPfb = specMenu;
        custom.thumbMenupfb = thumbMenu;
        custom.specBtnpfb = specBtn;
        custom.thumbBtnpfb = valueBtn;
        // One detached object carries the ToggleGroup that CustomType and Customized both receive
        // (see ToggleGrouppfb below).
        custom.toggleGroupPfb = Prefab(Obj("group")).AddComponent<ToggleGroup>();
        // A 1 by 1 texture, shared with Customized; Engine.Describe prints texture names, so it
        // shows as transparent in tree output.
        custom.transparentImage = new Texture2D(1, 1) { name = "transparent" };
        custom.loading = Ui("loading", cusPanal, false);

        // Garment customisation (Customized + CusGoods).
        Customized garment = Add<Customized>(Obj("Customized"));
        GameObject cusGoodsRoot = Prefab(Obj("cusGoodsRoot"));
        Obj("model", cusGoodsRoot);
        GameObject textBtn = Prefab(ToggleButton("textBtn", false, false));
        Ui("on", textBtn.transform.GetChild(0).gameObject, false);
        Add<Text>(Ui("label", textBtn.transform.GetChild(0).gameObject));
        GameObject goodsBtn = Prefab(ToggleButton("goodsBtn", true, false));
        // goodsBtn's label hangs under an inactive on child of the root, not under the Toggle's
        // object as in textBtn.
        Add<Text>(Ui("label", Ui("on", goodsBtn, false)));
        GameObject goodsContainer = Ui("Goods_container", customized);
        GameObject cusdetail = Ui("cusdetail", customized, false);
        GameObject garmentLegs = Ui("female_legs_container", cusdetail, false);
        // Here cusPanal holds the customized panel, not the cusPanal object given to CustomType.
        garment.cusPanal = customized;
        garment.cusdetail = cusdetail;
        garment.left = Ui("left", cusdetail, false);
        garment.modelmanage = modelmanage.transform;
        garment.cube = cube;
        garment.trCam = cam.transform;
        garment.parentObject = cusGoodsRoot;
        garment.textBtnPrefabs = textBtn;
        garment.mat_container = Ui("mat_container", cusdetail);
        garment.mainItem_container = Ui("mainItem_container", cusdetail);
        Add<ScrollRect>(garment.mainItem_container);
        garment.secItem_container = Ui("secItem_container", cusdetail);
        Add<ScrollRect>(garment.secItem_container);
        garment.Fig_container = Ui("Fig_container", cusdetail);
        garment.materials_containerpfb = Prefab(Ui("matContainer", null));
        Add<ScrollRect>(garment.materials_containerpfb);
        garment.Figure_containerpfb = Prefab(Ui("figContainer", null));
        Add<ScrollRect>(garment.Figure_containerpfb);
        garment.mainItem_wrappfb = Prefab(Ui("mainWrap", null));
        garment.materials_wrappfb = Prefab(Ui("matWrap", null));
        garment.secItem_wrappfb = Prefab(Ui("secWrap", null));
        garment.Figure_wrappfb = Prefab(Ui("figWrap", null));
        garment.btnToggle_MainItem = Group("btnToggle_MainItem", cusdetail);
        // The same ToggleGroup object as custom.toggleGroupPfb, not a copy.
        garment.ToggleGrouppfb = custom.toggleGroupPfb;
        garment.legs = femaleLegs;
        garment.female = female;
        garment.male = male;
        garment.female_legs_container = garmentLegs;
        garment.btn_legs = LegButtons(garmentLegs, garment.LegSetActive);
        garment.shoeLoading = Ui("shoeLoading", cusdetail, false);
        garment.clothesLoading = Ui("clothesLoading", cusdetail, false);
        garment.shadow = shadow;
        garment.shichuan = Btn("shichuan", cusdetail, garment.toggleCharactor, false);
        garment.returnBtn = Btn("returnBtn", cusdetail, garment.Return, false);
        garment.Goods_wrap = Ui("Goods_wrap", goodsContainer);
        garment.GoodsBtnPrefabs = goodsBtn;
        // true lets every goods toggle be off at once.
        garment.goodsToggle = Group("goodsToggle", goodsContainer, true);
        garment.materialBtnPrefabs = Prefab(ToggleButton("colourBtn", true, false));
        garment.Goods_container = goodsContainer;
        garment.transparentImage = custom.transparentImage;
        garment.maskImage = Ui("maskImage", cusdetail, false);
    }
}
