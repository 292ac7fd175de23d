/*
 * Creates, entirely in code, every object the game's scripts expect, and wires their public
 * references to each other. Build first makes the three cameras, the canvas and its page, the
 * drawer object with its four drawing components and two template objects, and then the GUI tree
 * of index screen, bars, wastebasket, popups and wait panels. After those come the manager
 * components and the event system. Only once every object exists are the cross-references filled
 * in, because many fields point at objects made later in the method. All sizes are taken from
 * Screen, so the screen must be set before Build runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the scene that the scripts expect, in code: every object, prefab and wired field.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// Makes a named object, under the given parent when there is one, or at the scene root.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null)
    {
        GameObject o = new GameObject(name);
        if (parent != null) o.transform.parent = parent.transform;
        return o;
    }

    /// <summary>
    /// A GUI object is a plain object with a RectTransform whose sizeDelta gives its size, 100 by
    /// 100 unless told otherwise.
    /// </summary>
    private static GameObject UI(string name, GameObject parent, float width = 100, float height = 100)
    {
        GameObject o = Make(name, parent);
        o.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        return o;
    }

    /// <summary>
    /// Every camera gets a CameraControl. A mask of -1 shows every layer. The clean and full
    /// cameras are built inactive and are handed to SaveLoad.
    /// </summary>
    private static Camera MakeCamera(string name, int cullingMask, bool active)
    {
        GameObject o = Make(name);
        Camera camera = o.AddComponent<Camera>();
        camera.cullingMask = cullingMask;
        o.AddComponent<CameraControl>();
        o.SetActive(active);
        return camera;
    }

    /// <summary>Builds the scene and returns the main camera.</summary>
    public static Camera Build()
    {
        // With the default 480x800 screen, the bars below are 480 by 80 and the extend bar 480 by
        // 100. Divisions are whole numbers, so height / 3 is 266.
        int width = Screen.width, height = Screen.height;
        Camera mainCamera = MakeCamera("Main Camera", -1, true);
        // Unity's Camera.main finds the camera by this tag.
        mainCamera.gameObject.tag = "MainCamera";
        mainCamera.gameObject.AddComponent<AntialiasingAsPostEffect>();
        // The clean camera leaves out the stamps' layer 9.
        Camera cleanCamera = MakeCamera("Clean Camera", ~(1 << 9), false);
        Camera fullCamera = MakeCamera("Full Camera", -1, false);

        GameObject canvas = Make("Canvas");
        // This single sprite renderer on the Canvas is shared by Coloring, all three drawers and
        // SaveLoad.
        SpriteRenderer canvasRenderer = canvas.AddComponent<SpriteRenderer>();
        CanvasBackground canvasBackground = canvas.AddComponent<CanvasBackground>();
        canvasBackground.bottomPercentageFree = 12;
        GameObject page = Make("Page", canvas);
        page.AddComponent<SpriteRenderer>();
        Coloring coloring = page.AddComponent<Coloring>();

        // The four drawing components sit on one object and are wired to each other below through
        // drawerMain.
        GameObject drawer = Make("Drawer");
        DrawerMain drawerMain = drawer.AddComponent<DrawerMain>();
        FillDrawer fillDrawer = drawer.AddComponent<FillDrawer>();
        LineDrawer lineDrawer = drawer.AddComponent<LineDrawer>();
        StampDrawer stampDrawer = drawer.AddComponent<StampDrawer>();
        // The fill and stamp templates are ordinary scene objects, each with a SpriteRenderer. The
        // stamp template's DragObject already points at drawerMain.
        GameObject fillObjectPrefab = Make("FillObject");
        fillObjectPrefab.AddComponent<SpriteRenderer>();
        GameObject stampPrefab = Make("StampObject");
        stampPrefab.AddComponent<SpriteRenderer>();
        stampPrefab.AddComponent<DragObject>().mainDrawer = drawerMain;

        // The GUI: index, bars, popups.
        GameObject gui = UI("GUI", null, width, height);
        GameObject index = UI("IndexScreen", gui, width, height);
        // The index screen starts with its "shown" flag on.
        index.AddComponent<Animator>().SetBool("shown", true);
        ShowColorPagePicker picker = index.AddComponent<ShowColorPagePicker>();
        // The picker's colorPagePicker field is the index screen it sits on.
        picker.colorPagePicker = index;
        InitColoringpageIndex initIndex = index.AddComponent<InitColoringpageIndex>();
        GameObject scrollBox = UI("ScrollBox", index, width, height / 3);
        ScrollRect indexScroll = scrollBox.AddComponent<ScrollRect>();
        // The hierarchy is ScrollBox/Viewport/ClearColoringpagePanel, and InitColoringpageIndex
        // gets the panel as its parent for thumbnails.
        GameObject panel = UI("ClearColoringpagePanel", UI("Viewport", scrollBox, width, height / 3), width, height / 3);
        // The thumbnail is height/4 wide and height/3 high, 200 by 266 at 800. It is kept inactive
        // and passed to InitColoringpageIndex as ClearColoringpagePrefab.
        GameObject thumbnail = UI("Thumbnail", index, height / 4, height / 3);
        thumbnail.AddComponent<Image>();
        ColoringPageThumbnail thumbnailLook = thumbnail.AddComponent<ColoringPageThumbnail>();
        thumbnailLook.InactiveBackColor = Color.white;
        thumbnailLook.ClickedBackColor = new Color(0.8f, 0.8f, 0.8f);
        thumbnail.AddComponent<LayoutElement>();
        UI("ClearColoringpageImage", thumbnail).AddComponent<Image>();
        thumbnail.SetActive(false);
        GameObject slider = UI("Slider", index, width, 20);
        slider.AddComponent<Slider>();
        // Scrolling the index calls SetSliderFromScrollRect.SetValue, which keeps the slider in
        // step.
        indexScroll.onValueChanged.AddListener(slider.AddComponent<SetSliderFromScrollRect>().SetValue);
        GameObject loadingIndicator = UI("LoadingIndicator", index);
        // The order review, iap, moreapps is the order WindowManager receives in
        // indexPromoButtons.
        GameObject[] indexPromoButtons = { UI("review", index), UI("iap", index), UI("moreapps", index) };

        GameObject functionBar = UI("FunctionBar", gui, width, height / 10);
        GameObject tools = UI("Tools", functionBar);
        // Each tool button gets its own Animator and a PushDown. WindowManager is given their
        // parent, Tools.
        foreach (string tool in new[] { "Line", "Fill", "Stamp" })
        {
            GameObject button = UI(tool, tools);
            button.AddComponent<Animator>();
            button.AddComponent<PushDown>();
        }
        GameObject noAdsButton = UI("NoAdsButton", functionBar);

        GameObject selectBar = UI("SelectBar", gui, width, height / 10);
        selectBar.AddComponent<Image>();
        selectBar.AddComponent<Animator>();
        selectBar.AddComponent<ShowSelectBar>();
        GameObject colorBar = UI("ColorBar", selectBar, width, height / 10);
        ScrollRect colorScroll = colorBar.AddComponent<ScrollRect>();
        // The names and colours are parallel arrays of seven items. Each button is named after its
        // colour, so a command can find it by a path such as "SelectBar/ColorBar/red".
        string[] colorNames = { "red", "yellow", "green", "blue", "magenta", "black", "white" };
        Color[] colors = { Color.red, Color.yellow, Color.green, Color.blue, Color.magenta, Color.black, Color.white };
        for (int i = 0; i < colors.Length; i++) UI(colorNames[i], colorBar).AddComponent<Image>().color = colors[i];
        GameObject brushBar = UI("BrushBar", selectBar, width, height / 10);
        foreach (string brush in new[] { "glow", "ThickLine", "spray", "stripes", "hearts", "stars", "circles", "slingers", "rainbow" })
            UI(brush, brushBar).AddComponent<Image>();
        GameObject stampBar = UI("StampBar", selectBar, width, height / 10);
        GameObject stampsPanel = UI("StampsPanel", stampBar, width, height / 10);
        // The stamp button template is kept inactive and handed to InitStamps as
        // StampButtonTemplate.
        GameObject stampButtonTemplate = UI("StampButton", stampBar, height / 10, height / 10);
        stampButtonTemplate.AddComponent<Image>();
        stampButtonTemplate.SetActive(false);

        GameObject extendBar = UI("ExtendBar", gui, width, height / 8);
        extendBar.AddComponent<Animator>();
        ShowExtendBar showExtendBar = extendBar.AddComponent<ShowExtendBar>();
        GameObject lineExample = UI("LineExample", extendBar, width / 2, 20);
        lineExample.AddComponent<Image>();
        lineExample.AddComponent<SetExampleLineTexture>();
        GameObject[] stampPickers = new GameObject[4];
        // Index 1, StampMid, is the only picker with a StampScale. The array order 0 to 3 becomes
        // stamp1 to stamp4 in both StampDrawer and InitStamps.
        string[] pickerNames = { "Stamp1", "StampMid", "Stamp3", "Stamp4" };
        for (int i = 0; i < 4; i++)
        {
            stampPickers[i] = UI(pickerNames[i], extendBar, height / 10, height / 10);
            stampPickers[i].AddComponent<Image>();
        }
        stampPickers[1].AddComponent<StampScale>();

        GameObject wastebasketObject = UI("Wastebasket", gui);
        wastebasketObject.AddComponent<Image>();
        StampWastebasket wastebasket = wastebasketObject.AddComponent<StampWastebasket>();

        // One Animator drives every popup: each PopupScreen toggles its own parameter on it.
        GameObject popups = UI("Popups", gui, width, height);
        popups.AddComponent<Animator>();
        // Nine popup components share the Popups object: five PopupScreen and four
        // PromoPopupScreen. Each trigger name is the enum member's name, such as "ClearDrawing".
        foreach (PopupType type in new[] { PopupType.ShareDrawing, PopupType.ClearDrawing, PopupType.OtherApps, PopupType.NoAds, PopupType.ReviewClean })
        {
            PopupScreen screen = popups.AddComponent<PopupScreen>();
            screen.Type = type;
            screen.TriggerName = type.ToString();
        }
        foreach (PopupType type in new[] { PopupType.Review, PopupType.NoAdsPromo, PopupType.FacebookShareApp, PopupType.SpecificApp })
        {
            PromoPopupScreen screen = popups.AddComponent<PromoPopupScreen>();
            screen.Type = type;
            screen.TriggerName = type.ToString();
        }
        // The specific-app icon and text go to PopupManager, and the Price text goes to
        // SettingsLocale.
        Image specificAppIcon = UI("SpecificAppIcon", popups).AddComponent<Image>();
        Text specificAppText = UI("SpecificAppText", popups).AddComponent<Text>();
        Text priceText = UI("Price", popups).AddComponent<Text>();
        // The wait panel starts hidden and is shared by SaveLoad and PopupManager.
        GameObject waitPanel = UI("WaitPanel", gui, width, height);
        waitPanel.SetActive(false);
        Animator waitForIAP = UI("WaitForIAP", gui).AddComponent<Animator>();
        Animator waitForIAPRestore = UI("WaitForIAPRestore", gui).AddComponent<Animator>();
        GameObject background = UI("Background", gui, width, height);
        Text message = UI("Message", gui).AddComponent<Text>();

        // All managers share one object, so each is reached through the fields wired below.
        GameObject managers = Make("Managers");
        SaveLoad saveLoad = managers.AddComponent<SaveLoad>();
        PopupManager popupManager = managers.AddComponent<PopupManager>();
        AdvertisingManager advertising = managers.AddComponent<AdvertisingManager>();
        SettingsIni settingsIni = managers.AddComponent<SettingsIni>();
        SettingsTheme theme = managers.AddComponent<SettingsTheme>();
        // With this link, SettingsLocale.setLocalizedPrice writes into the Price text under
        // Popups.
        managers.AddComponent<SettingsLocale>().priceText = priceText;
        WindowManager windowManager = managers.AddComponent<WindowManager>();
        Tracking tracking = managers.AddComponent<Tracking>();
        managers.AddComponent<SocialManager>();
        PushNotifier notifier = managers.AddComponent<PushNotifier>();
        SetAntiAlias antiAlias = managers.AddComponent<SetAntiAlias>();
        GameObject eventSystem = Make("EventSystem");
        eventSystem.AddComponent<EventSystem>();
        // SetDragTreshold gets the same Message text that AdvertisingManager is given.
        eventSystem.AddComponent<SetDragTreshold>().message = message;

        // The wiring of the public fields.
        canvasBackground.stampWastebasket = wastebasket;
        coloring.canvasRenderer = canvasRenderer;
        coloring.drawerMain = drawerMain;
        coloring.fillDrawer = fillDrawer;
        coloring.saveLoad = saveLoad;
        coloring.initColoringPageIndex = initIndex;
        coloring.Notifier = notifier;
        coloring.trackingHandler = tracking;

        drawerMain.canvasRenderer = canvasRenderer;
        drawerMain.canvasBackground = canvasBackground;
        drawerMain.coloring = coloring;
        fillDrawer.drawerMain = drawerMain;
        fillDrawer.canvasObject = canvas;
        fillDrawer.coloringPage = coloring;
        fillDrawer.selectBar = selectBar;
        fillDrawer.fillObjectPrefab = fillObjectPrefab;
        lineDrawer.drawerMain = drawerMain;
        lineDrawer.canvasRenderer = canvasRenderer;
        // The line drawer's tuning values are set here: minDrawDistance 2, maxWeldDistanceFactor
        // 2, maxBezierAngle 30.
        lineDrawer.minDrawDistance = 2;
        lineDrawer.maxWeldDistanceFactor = 2;
        lineDrawer.maxBezierAngle = 30;
        stampDrawer.drawerMain = drawerMain;
        stampDrawer.stamp1 = stampPickers[0];
        stampDrawer.stamp2 = stampPickers[1];
        stampDrawer.stamp3 = stampPickers[2];
        stampDrawer.stamp4 = stampPickers[3];
        stampDrawer.canvasRenderer = canvasRenderer;
        stampDrawer.StampPrefab = stampPrefab;
        stampDrawer.stampWasteBasket = wastebasket;

        initIndex.ClearColoringpagePanel = panel;
        initIndex.ClearColoringpagePrefab = thumbnail;
        initIndex.saveLoad = saveLoad;
        initIndex.ScrollBox = scrollBox;
        initIndex.LoadingIndicator = loadingIndicator;
        initIndex.themeSettings = theme;
        initIndex.scrollRect = indexScroll;

        InitStamps initStamps = stampBar.AddComponent<InitStamps>();
        initStamps.StampsPanel = stampsPanel;
        initStamps.StampButtonTemplate = stampButtonTemplate;
        initStamps.stamp1 = stampPickers[0].GetComponent<Image>();
        initStamps.stamp2 = stampPickers[1].GetComponent<Image>();
        initStamps.stamp3 = stampPickers[2].GetComponent<Image>();
        initStamps.stamp4 = stampPickers[3].GetComponent<Image>();
        initStamps.stampDrawer = stampDrawer;
        // This takes the first sprite in Resources/Stampsheet/Theme. An empty or missing folder
        // throws IndexOutOfRangeException, and Build stops there.
        initStamps.firstSelectedStamp = Resources.LoadAll<Sprite>("Stampsheet/Theme")[0];

        saveLoad.canvasRenderer = canvasRenderer;
        saveLoad.waitPanel = waitPanel;
        // SaveLoad gets the clean camera twice: as a GameObject in clearCamera and as a Camera in
        // cleanCamera.
        saveLoad.clearCamera = cleanCamera.gameObject;
        saveLoad.coloringPage = coloring;
        saveLoad.mainDrawer = drawerMain;
        saveLoad.initColoringPageIndex = initIndex;
        saveLoad.stampDrawer = stampDrawer;
        saveLoad.cleanCamera = cleanCamera;
        saveLoad.fullCamera = fullCamera;
        saveLoad.mainCamera = mainCamera;

        popupManager.waitPanel = waitPanel;
        popupManager.saveLoad = saveLoad;
        popupManager.WaitForIAPAnimator = waitForIAP;
        popupManager.WaitForIAPRestoreAnimator = waitForIAPRestore;
        popupManager.SpecificAppIcon = specificAppIcon;
        popupManager.SpecificAppText = specificAppText;

        advertising.GUIContainer = gui;
        advertising.functionBar = functionBar;
        advertising.selectBar = selectBar;
        advertising.indexScreen = index;
        advertising.noAdsButton = noAdsButton;
        advertising.popupContainer = popups;
        advertising.backGround = background;
        advertising.message = message;

        settingsIni.themeSettings = theme;
        settingsIni.windowManager = windowManager;
        windowManager.colorPagePicker = picker;
        windowManager.initColoringPageIndex = initIndex;
        windowManager.saveLoad = saveLoad;
        windowManager.toolButtons = tools;
        windowManager.extendBar = showExtendBar;
        windowManager.colorBar = colorScroll;
        windowManager.indexPromoButtons = indexPromoButtons;

        // SetAntiAlias works on the main camera's object, which also carries the
        // AntialiasingAsPostEffect added above.
        antiAlias.mainCam = mainCamera.gameObject;
        antiAlias.frameSamplesNeeded = 30;
        antiAlias.fpsTresholdHigh = 45;
        antiAlias.fpsTresholdLow = 20;
        // GamePlayer keeps the camera returned here for Shot.
        return mainCamera;
    }
}
