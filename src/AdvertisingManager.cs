/*
 * Shows Google Mobile Ads banners and interstitials and sells a "noads" in-app product that turns
 * them off. Awake picks a mode from the stored "noads" preference and network reachability. It
 * either starts ads and billing, or switches the layout to no-ads straight away. Billing and
 * purchase callbacks can switch to no-ads later: they set showAds to false, persist "yes" and hand
 * the banner's screen strip back to the panels. Other screens call ShowInterstitial; whether an ad
 * is shown or skipped, WindowManager.CanvasToIndexPhase2 runs once the ad step is over.
 */
using UnityEngine;
using UnityEngine.UI;
using UnionAssets.FLE;

public class AdvertisingManager : MonoBehaviour
{
    /// <summary>
    /// Cached on first use of instance. FindObjectOfType returns null when no AdvertisingManager is
    /// in the scene.
    /// </summary>
    private static AdvertisingManager _instance = null;
    public static AdvertisingManager instance
    {
        get
        {
            // The lookup is lazy, so other scripts' Awake (CanvasBackground, for one) can call
            // GetBannerHeight before this component's own Awake has run.
            if (_instance == null)
            {
                _instance = FindObjectOfType<AdvertisingManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Goes false when "noads" is stored, the device is offline, or the product is found or bought.
    /// Nothing shown here sets it back to true.
    /// </summary>
    private bool showAds = true;
    public bool ShowAds
    {
        get
        {
            return showAds;
        }
    }

    /// <summary>
    /// Set by the loaded event and cleared whenever an interstitial is shown, closed or the product
    /// is bought, so one loaded ad is shown at most once.
    /// </summary>
    public bool interstitialLoaded = false;

    /*
     * GUI
     */
    public GameObject GUIContainer;

    public GameObject functionBar;
    public GameObject selectBar;
    public GameObject indexScreen;
    public GameObject noAdsButton;
    public GameObject popupContainer;
    public GameObject backGround;

    public Text message;

    /*
     * adverising
     */ 
    private GoogleMobileAdBanner banner1;

    /// <summary>
    /// Static, so other scripts can read it without the instance. It is true from ShowInterstitial
    /// until the ad closes or is skipped.
    /// </summary>
    public static bool BusyWithInterstitial = false;

    void Awake()
    {
        // The iOS StoreKit handlers are attached in both branches below, so restore and price
        // callbacks still arrive in no-ads mode.
        ISN_Singleton<IOSInAppPurchaseManager>.instance.OnStoreKitInitComplete += OnStoreKitInitComplete;
        ISN_Singleton<IOSInAppPurchaseManager>.instance.OnRestoreComplete += OnRestoreComplete;
        // Offline counts as no-ads for this session only, because nothing is written to
        // PlayerPrefs on that path. In that mode billing is never started, so OnConnectFinished
        // and SetAndroidPrice do not run.
        if (PlayerPrefs.GetString("noads") == "yes" || Application.internetReachability == NetworkReachability.NotReachable)
        {
            showAds = false;
            SetGuiForNoAds();
        }
        else
        {
            initAds();

            // Both listeners are attached before Init, so a connect result raised during Init is
            // not missed.
            SA_Singleton<UM_InAppPurchaseManager>.instance.addEventListener("on_purchase_flow_finished", OnPurchaseFinished);
            SA_Singleton<UM_InAppPurchaseManager>.instance.addEventListener("on_billing_connect_finished", OnConnectFinished);

            SA_Singleton<UM_InAppPurchaseManager>.instance.Init();
        }
    }

    void Start()
    {
        // GetBannerHeight is in thousandths of the screen height. Raising the container's bottom
        // by it leaves the bottom strip free for the banner. Start runs after Awake, so this also
        // happens in no-ads mode.
        GUIContainer.GetComponent<RectTransform>().offsetMin = new Vector2(0f, GetBannerHeight());
    }

    void initAds() {
        GoogleMobileAd.Init();

        GoogleMobileAd.AddTestDevice("YOUR_TEST_DEVICE_ID");
        GoogleMobileAd.TagForChildDirectedTreatment(true);

        // Smart banner anchored bottom-centre; the same object is hidden or destroyed later when
        // the product is owned.
        banner1 = GoogleMobileAd.CreateAdBanner(TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER);

        // Preloads the first interstitial so ShowInterstitial can usually show one at once.
        GoogleMobileAd.LoadInterstitialAd();

        GoogleMobileAd.addEventListener("on_interstitial_ad_loaded", OnInterstisialsLoaded);
        GoogleMobileAd.addEventListener("on_interstitial_ad_closed", OnInterstisialsClosed);
        GoogleMobileAd.addEventListener("on_interstitial_ad_left_application", PopupManager.instance.InterstitialOpened);
        banner1.OnOpenedAction += PopupManager.instance.BannerOpened;

        // The purchase button is only offered when ads are actually running.
        noAdsButton.SetActive(true);
    }

    void SetGuiForNoAds()
    {
        noAdsButton.SetActive(false);
        // Lowers the function bar's bottom edge by the banner height. The index screen and popup
        // container get the negative banner height as their bottom offset, reaching down into the
        // strip kept for the banner.
        functionBar.GetComponent<RectTransform>().offsetMin = new Vector2(functionBar.GetComponent<RectTransform>().offsetMin.x, functionBar.GetComponent<RectTransform>().offsetMin.y - GetBannerHeight());
        indexScreen.GetComponent<RectTransform>().offsetMin = new Vector2(0f, -1f * GetBannerHeight());
        popupContainer.GetComponent<RectTransform>().offsetMin = new Vector2(0f, -1f * GetBannerHeight());
        backGround.SetActive(false);
    }

    void Update()
    {
    }

    private void OnInterstisialsLoaded()
    {
        interstitialLoaded = true;
    }

    private void OnInterstisialsClosed()
    {
        interstitialLoaded = false;
        GoogleMobileAd.LoadInterstitialAd ();
        PopupManager.instance.handlePromoPopupMoment(PromoMoment.InterstitialClose);
        WindowManager.instance.CanvasToIndexPhase2();
        BusyWithInterstitial = false;
    }

    /// <summary>
    /// Marks the ad step busy before deciding, so callers see the flag set even when the ad is
    /// skipped.
    /// </summary>
    public void ShowInterstitial()
    {
        BusyWithInterstitial = true;

        // Showing consumes the loaded ad. OnInterstisialsClosed then reloads, goes on to the index
        // and clears the busy flag.
        if (interstitialLoaded && showAds)
        {
            interstitialLoaded = false;
            GoogleMobileAd.ShowInterstitialAd();
        } else {
            // No ad ready: request one for the next call, then continue at once rather than
            // waiting for it.
            if (showAds)
            {
                GoogleMobileAd.LoadInterstitialAd();
            }
            WindowManager.instance.CanvasToIndexPhase2();
            BusyWithInterstitial = false;
        }
    }

    /// <summary>
    /// Returns the banner height in thousandths of the screen height, falling back to 100 when dpi
    /// is unknown. Example: 720×1280 at 320 dpi gives a 4.59-inch diagonal, so 50; ×1.15 = 57.5;
    /// ×320/160 = 115 pixels; 115/1280×1000 = 89.8, rounded to 90.
    /// </summary>
    public int GetBannerHeight()
    {
        if(Screen.dpi == 0) {
            return 100;
        }
        float screenSize = Mathf.Sqrt(Mathf.Pow(Screen.width/Screen.dpi, 2) + Mathf.Pow(Screen.height/Screen.dpi, 2));
        float bannerHeight = 90;
        // A diagonal of exactly 6 inches keeps 90 but is also excluded from the extra iPhone
        // factor below, since that needs more than 6.
        if(screenSize < 6) {
            bannerHeight = 50;
        }
        bannerHeight *= 1.15f;
        if((screenSize > 6) && Application.platform == RuntimePlatform.IPhonePlayer) {
            bannerHeight *= 1.15f;
        }

        // Scales the height by dpi/160, turning density-independent units into pixels, before
        // expressing it as a share of the screen height.
        float dp = bannerHeight * Screen.dpi / 160;
        dp = dp / Screen.height * 1000;

        return Mathf.RoundToInt(dp);
    }

    public void IndexNoAdsClicked() {

        // On iOS the purchase goes through a popup first; on other platforms it starts directly.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PopupManager.instance.ShowIAPPopup(true);
        }
        else
        {
            SA_Singleton<UM_InAppPurchaseManager>.instance.Purchase("noads");
        }
    }

    public void PurchaseNoAds() {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // The waiting state opened here is closed in OnPurchaseFinished.
            PopupManager.instance.WaitForIAP(true);
        }

        SA_Singleton<UM_InAppPurchaseManager>.instance.Purchase("noads");
    }

    private void OnPurchaseFinished(CEvent e) {
        Debug.Log("IAP purchase finished event");
        // The waiting state is cleared on every result; only success changes the ad state.
        PopupManager.instance.WaitForIAP(false);

        UM_PurchaseResult result = e.data as UM_PurchaseResult;
        if(result.isSuccess) {
            // The banner is hidden here, whereas OnConnectFinished destroys it when the product
            // turns out to be owned already.
            banner1.Hide();
            interstitialLoaded = false;
            showAds = false;
            SetGuiForNoAds();
            PlayerPrefs.SetString("noads", "yes");
            PopupManager.instance.ShowIAPPopup(false);
        }
    }

    public void testSetNoAds() {
    }

    private void OnConnectFinished(CEvent e) {
        UM_BillingConnectionResult result = e.data as UM_BillingConnectionResult;
        
        if (result.isSuccess) {
            // An earlier purchase found at connect time switches to no-ads, even though initAds
            // already ran this session.
            if(SA_Singleton<UM_InAppPurchaseManager>.instance.IsProductPurchased("noads")) {
                PlayerPrefs.SetString("noads", "yes");
                SetGuiForNoAds();
                GoogleMobileAd.DestroyBanner(banner1.id);
                showAds = false;
            } else {
                // Writing "no" keeps the preference in step with the store whenever the connection
                // works.
                PlayerPrefs.SetString("noads", "no");
            }

            // Runs after every successful connection, whether or not the product is owned.
            SetAndroidPrice();
        } else {
            // Without a billing connection the product cannot be bought, so its button is taken
            // away.
            noAdsButton.SetActive(false);
        }
    }

    private void OnStoreKitInitComplete(ISN_Result result) {
        if (result.IsSucceeded) {
            // Each StoreKit product's localized price is passed to SettingsLocale.
            foreach (IOSProductTemplate tpl in ISN_Singleton<IOSInAppPurchaseManager>.instance.products) {
                SettingsLocale.instance.setLocalizedPrice(tpl.localizedPrice);
            }
        } else {
            return;
        }
    }

    public void restorePurchases() {
        // Only iOS starts a restore here, so only there is the waiting state shown; OnRestoreComplete
        // ends it.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PopupManager.instance.WaitForIAPRestore(true);
            ISN_Singleton<IOSInAppPurchaseManager>.instance.restorePurchases();
        }
    }

    public void OnRestoreComplete(ISN_Result result) {
        // Ends the waiting state started in restorePurchases before reporting the result in a
        // native message.
        PopupManager.instance.WaitForIAPRestore(false);


        if (result.IsSucceeded) {
            new MobileNativeMessage(SettingsLocale.restorePopupTitle, SettingsLocale.restorePopupSucces);

        } else {
            new MobileNativeMessage(SettingsLocale.restorePopupTitle, SettingsLocale.restoreFailed);
        }
    }

    public void SetAndroidPrice() {
        // Reads the "noads" product details from the Android inventory that billing filled during
        // connection.
        Debug.Log("price: " + SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("noads").price);
        SettingsLocale.instance.setLocalizedPrice(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("noads").price);
    }
}
