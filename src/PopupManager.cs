/*
 * Coordinates the app's popup screens. At start it counts launches, records a first-launch
 * timestamp, and indexes every PopupScreen in the scene by type, keeping a second map of
 * PromoPopupScreen instances that may still be offered. UI buttons call the Show*Popup methods,
 * which route through OpenPopup and ClosePopup so that at most one popup is current, as tracked by
 * PopupScreen.CurrentlyOpenPopup. At set moments handlePromoPopupMoment picks a promo from a
 * comma-separated SettingsIni list and opens it only if the timing and launch-count rules allow.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Values are parsed by name from SettingsIni strings in handlePromoPopupMoment, so configured
/// names must match these identifiers exactly, including case.
/// </summary>
public enum PopupType {none, Review, NoAdsPromo, FacebookShareApp, ShareDrawing, ClearDrawing, OtherApps, NoAds, SpecificApp, ReviewClean}
/// <summary>
/// Each moment selects one SettingsIni popup list in handlePromoPopupMoment.
/// </summary>
public enum PromoMoment {AppStart, AppClose, BackToCanvas, InterstitialClose, BackFromOpenedAd}
public class PopupManager: MonoBehaviour
{
	private static PopupManager _instance;
	public static PopupManager instance //singleton
	{
		get
		{
			// Found lazily on first access and cached; stays null if no PopupManager exists in the
			// scene.
			if(_instance == null)
				_instance = FindObjectOfType<PopupManager>();
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Filled once in Start; a second screen with the same Type would make Add throw and end Start
	/// early.
	/// </summary>
	private Dictionary<PopupType, PopupScreen> AllPopupScreens = new Dictionary<PopupType, PopupScreen>();
	/// <summary>
	/// Only types still in this map can be picked by handlePromoPopupMoment; entries leave it when
	/// closed, marked DontAsk, or filtered out in Start.
	/// </summary>
	private Dictionary<PopupType, PromoPopupScreen> AllPromoScreens = new Dictionary<PopupType, PromoPopupScreen>();
		
	public GameObject waitPanel;
	public SaveLoad saveLoad;	
	public Animator WaitForIAPRestoreAnimator;
	public Animator WaitForIAPAnimator;
	public Image SpecificAppIcon;
	public Text SpecificAppText;
	
	/// <summary>
	/// Launch count persisted under "startnumber" and raised once per Start, so the first launch
	/// reads 0 and stores 1.
	/// </summary>
	private static int startNumber;
	public static int StartNumber
	{
	  get { return startNumber; }
	}
	/// <summary>
	/// Seconds from a fixed reference date to the first launch, compared against
	/// min_seconds_before_first_promoscreen.
	/// </summary>
	private static int firstStartSecond;
	public static int FirstStartSecond
	{
	  get { return firstStartSecond; }
	}	
	private bool adClicked;
	/// <summary>
	/// Persisted so a click recorded before the app lost focus or was closed is restored by Start.
	/// </summary>
	public bool AdClicked
	{
		get { return adClicked; }
		set { 
			adClicked = value;
			if (value)
				PlayerPrefs.SetInt("AdClicked", 1);
			else
				PlayerPrefs.SetInt("AdClicked", 0);
		}
	}
	
	/// <summary>
	/// Set by the AppClose moment; the next ClosePopup or CloseAllPopups then quits the app.
	/// </summary>
	private bool appExitByBackButtonTried;
	private string specificAppPackageName;

	// Use this for initialization
	void Start()
	{
		startNumber = PlayerPrefs.GetInt("startnumber");
		startNumber++;
		PlayerPrefs.SetInt("startnumber", startNumber);
		firstStartSecond = PlayerPrefs.GetInt("firstStartSecond");
		// PlayerPrefs yields 0 for a missing key, so this branch runs only until a first-start
		// second has been saved.
		if (firstStartSecond < 1) 
		{
			firstStartSecond = (int) ((DateTime.Now - new DateTime(2015, 1, 1)).TotalSeconds);
			PlayerPrefs.SetInt("firstStartSecond", firstStartSecond);
		}
		if (PlayerPrefs.GetInt("AdClicked") == 1)
			AdClicked = true;
			
		// Unity returns only active objects here, so popups must be active at start to be indexed;
		// promo screens land in both maps because they derive from PopupScreen.
		PopupScreen[] popupScreens = FindObjectsOfType(typeof(PopupScreen)) as PopupScreen[];
		foreach (PopupScreen p in popupScreens) {
			AllPopupScreens.Add(p.Type, p);
		}
		PromoPopupScreen[] promoScreens = FindObjectsOfType(typeof(PromoPopupScreen)) as PromoPopupScreen[];
		foreach (PromoPopupScreen p in promoScreens) {
			// DontAsk is loaded from PlayerPrefs in Awake, which runs before this Start, so
			// opted-out promos never enter the map.
			if (!p.DontAsk)
				AllPromoScreens.Add(p.Type, p);
		}
		
		Debug.Log("Popup: memory size = " + SystemInfo.systemMemorySize);
		if (SystemInfo.systemMemorySize < SettingsIni.iniSettings.min_memory_for_review)
		{
			RemovePromoFromAvailableList(PopupType.Review);
			RemovePromoFromAvailableList(PopupType.FacebookShareApp);
		}
		
		// Must run before the AppStart moment so SpecificApp is already removed when no icon
		// matched.
		SetSpecificAppPopup();
		
		handlePromoPopupMoment(PromoMoment.AppStart);
	}
	
	public void DeleteAllPlayerPrefs()
	{
		PlayerPrefs.DeleteAll();
	}
	
	/// <summary>
	/// Removing an absent type, including none, leaves the map unchanged.
	/// </summary>
	public void RemovePromoFromAvailableList(PopupType type)
	{
		try
		{
			AllPromoScreens.Remove(type);
		}
		catch {}
	}
	
	/// <summary>
	/// Looks the screen up in AllPopupScreens, so it still works after the type left the promo map;
	/// a missing key or a non-promo screen ends silently.
	/// </summary>
	public void SetDontAsk(PopupType type)
	{
		try
		{
			((PromoPopupScreen)AllPopupScreens[type]).SetNoMore();
		}
		catch {}
	}
	
	public void OpenPopup(PopupType type)
	{
		if (PopupScreen.CurrentlyOpenPopup == type) 
			return;
			
		// Goes through ClosePopup, so the previous popup also leaves the promo map and an armed
		// exit quits here.
		if (PopupScreen.CurrentlyOpenPopup != PopupType.none) {
			ClosePopup(PopupScreen.CurrentlyOpenPopup);
		}		
		
		// Throws if no screen of this type was indexed in Start.
		AllPopupScreens[type].Show();
	}
	
	public void ClosePopup(PopupType type)
	{
		// Hide clears the current-popup state only when this type is still current.
		AllPopupScreens[type].Hide();
		RemovePromoFromAvailableList(type);
		WindowManager.instance.CanvasToIndexPhase2();
		if (appExitByBackButtonTried)
			Application.Quit();
	}
	
	public void ShowWait(bool Status)
	{
		waitPanel.SetActive(Status);
	}
	
	void OnApplicationFocus(bool focusStatus)
	{
		ShowWait(false);
		
		// On returning with AdClicked set, handlePromoPopupMoment itself swaps to the
		// popup_at_back_from_opened_ad list and clears the flag.
		if (AdClicked && focusStatus == true)
		{			
			handlePromoPopupMoment(PromoMoment.InterstitialClose);
			AdClicked = false;
		}
	}
	
	/// <summary>
	/// Closes the open popup, if one is open.
	/// </summary>
	public void CloseAllPopups()
	{
		RemovePromoFromAvailableList(PopupScreen.CurrentlyOpenPopup);
		if (PopupScreen.CurrentlyOpenPopup != PopupType.none)
			AllPopupScreens[PopupScreen.CurrentlyOpenPopup].Hide();
		WindowManager.instance.CanvasToIndexPhase2();
		if (appExitByBackButtonTried)
			Application.Quit();
	}
	
	public void handlePromoPopupMoment(PromoMoment moment)
	{
		// No promos are offered at any moment while AdvertisingManager reports ShowAds as false.
		if (!AdvertisingManager.instance.ShowAds) 
			return;
		
		string popups; 
		switch (moment) {
			case(PromoMoment.AppStart) :
				popups = SettingsIni.iniSettings.popup_at_start;
				break;
			case(PromoMoment.AppClose) :
				popups = SettingsIni.iniSettings.popup_at_app_close;
				appExitByBackButtonTried = true;
				break;
			case(PromoMoment.BackToCanvas) :
				popups = SettingsIni.iniSettings.popup_at_back_to_index;
				break;
			case(PromoMoment.InterstitialClose) :
				popups = SettingsIni.iniSettings.popup_at_interstitial_close;
				break;
			case(PromoMoment.BackFromOpenedAd) :
				popups = SettingsIni.iniSettings.popup_at_back_from_opened_ad;
				AdClicked = false;
				break;
			default :
				return;
		}
		// A pending ad click overrides whichever list the moment chose.
		if (AdClicked) {
			popups = SettingsIni.iniSettings.popup_at_back_from_opened_ad;
			AdClicked = false;
		}

		string popupArrayValue;
		string[] arr = popups.Split(',');
		PopupType selectedPopup = PopupType.none;
		// Shuffled so the first eligible type, and thus the one shown, varies when several are
		// listed.
		if (arr.Length > 1)
		{
			int rnd = 0;
			for (int t = 0; t < arr.Length; t++)
			{
				rnd = UnityEngine.Random.Range(0, arr.Length);
				string temp = arr[t];
				arr[t] = arr[rnd];
				arr[rnd] = temp;
			}
		}
		try 
		{
			// Takes the first listed type still in AllPromoScreens; an unknown or empty name makes
			// Enum.Parse throw, ending the moment through the catch, and with no eligible name
			// selectedPopup holds the last parsed value and is rejected below.
			foreach (string s in arr)
			{
				popupArrayValue = s.Trim();
				selectedPopup = (PopupType)Enum.Parse(typeof(PopupType), popupArrayValue);
				if (AllPromoScreens.ContainsKey(selectedPopup))
					break;
			}
			if (!AllPromoScreens.ContainsKey(selectedPopup) || AllPromoScreens[selectedPopup].DontAsk) 
				return;
		}
		catch
		{
			return;
		}
				
		int seconds_now = (int) ((DateTime.Now - new DateTime(2015, 1, 1)).TotalSeconds);
		// Both gaps must be exceeded: time since first launch and time since the last promo was
		// shown.
		if (seconds_now - firstStartSecond > SettingsIni.iniSettings.min_seconds_before_first_promoscreen && 
			seconds_now - PromoPopupScreen.SecondsLastPromo > SettingsIni.iniSettings.min_seconds_between_promoscreens)
		{
			// Launch-count gating applies only at AppStart; with start_delay 2 and start_freq 3,
			// launches 3, 6 and 9 qualify, and start_freq must be nonzero since a zero divisor
			// throws here.
			if ((startNumber > SettingsIni.iniSettings.start_delay && 
				(startNumber - SettingsIni.iniSettings.start_delay - 1) % SettingsIni.iniSettings.start_freq == 0) || moment != PromoMoment.AppStart)			
			{
				OpenPopup(selectedPopup);
				Tracking.instance.logPromoPopupEvent("Open popup: " + selectedPopup + " - at moment: " + moment);
			}
		}
	}
	
	public void SetSpecificAppPopup()
	{
		string[] arr = SettingsIni.iniSettings.specific_app_packagename.Split(',');
		Sprite[] spritesheet = Resources.LoadAll<Sprite>("OtherAppIcons/iconsheet");
		
		bool foundSomething = false;
		
		if (arr.Length > 1)
		{
			int rnd = 0;
			for (int t = 0; t < arr.Length; t++)
			{
				rnd = UnityEngine.Random.Range(0, arr.Length);
				string temp = arr[t];
				arr[t] = arr[rnd];
				arr[rnd] = temp;
			}
		}
		
		// The loop variable hides the field, so the field is assigned explicitly on a match.
		foreach (string specificAppPackageName in arr){
			foreach (Sprite s in spritesheet){
				// The first package name, in shuffled order, with a sprite of exactly that name in
				// the icon sheet is used.
				if (s.name == specificAppPackageName) {
					SpecificAppIcon.sprite = s;
					this.specificAppPackageName = specificAppPackageName;
					foundSomething = true;
					break;
				}
			}
			if (foundSomething)
				break;
		}
		// With no matching icon, SpecificApp is dropped from the promo map and its text is never
		// set.
		if (!foundSomething)
		{
			RemovePromoFromAvailableList(PopupType.SpecificApp);
			return;
		}

		SpecificAppText.text = SettingsLocale.GetOtherAppPromoText(this.specificAppPackageName);

		if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.Russian)
			SpecificAppText.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
	}
	
	public void OpenSpecificAppUrl()
	{
		// Store link built from the chosen package name, with a referrer naming this app's
		// package.
		WindowManager.instance.OpenUrl("market://details?id=" + specificAppPackageName + "&referrer=utm_source%3DSpecificAppPopup_" + SettingsTheme.PackageName);
		Tracking.instance.logPromoPopupEvent("Goto store from specific app popup for: " + specificAppPackageName);
	}
	
	/// <summary>
	/// Sets the flag that the next OnApplicationFocus gain acts on.
	/// </summary>
	public void InterstitialOpened()
	{
		AdClicked = true;
	}
	
	public void BannerOpened(GoogleMobileAdBanner banner)
	{
		// Runs the BackFromOpenedAd moment at once, which also clears AdClicked.
		handlePromoPopupMoment(PromoMoment.BackFromOpenedAd);
	}
	
	public void ShowSaveSharePopup(bool Status)
	{
		// On iOS the native share replaces the popup for both true and false.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			saveLoad.ShareOniOS();
		} else if (Status) {
			OpenPopup(PopupType.ShareDrawing);
		} else {
			CloseAllPopups();
		}
	}
	
	public void ShowClearPopup(bool Status)
	{
		if (Status) {
			OpenPopup(PopupType.ClearDrawing);
		} else {
			CloseAllPopups();
		}
	}
	
	public void ShowFacebookPopup(bool Status)
	{
		if (Status) {
			OpenPopup(PopupType.FacebookShareApp);
		} else {
			CloseAllPopups();
		}
	}	
	
	public void ShowMorePopup(bool Status)
	{
		if (Status) {
			OpenPopup(PopupType.OtherApps);
		} else {
			CloseAllPopups();
		}
	}
	
	public void ShowIAPPopup(bool Status)
	{
		if (Status) {
			OpenPopup(PopupType.NoAds);
			// Opening NoAds resets both waiting animations.
			WaitForIAPRestore(false);
			WaitForIAP(false);
		} else {
			CloseAllPopups();
		}		
	}
	
	public void ShowNoAdsPromoPopup(bool Status)
	{
		if (Status) {
			OpenPopup(PopupType.NoAdsPromo);
		} else {
			CloseAllPopups();
		}
	}	
	
	public void ShowSpecificAppPopup(bool Status)
	{
		if (Status) {
			OpenPopup(PopupType.SpecificApp);
		} else {
			CloseAllPopups();
		}
	}
	
	public void ShowReviewPopup(bool Status)
	{
		if (Status) {
			OpenPopup(PopupType.Review);
		} else {
			ClosePopup(PopupType.Review);
		}
	}
	
	/// <summary>
	/// Bypasses OpenPopup, so any current popup stays shown while Show makes ReviewClean current.
	/// </summary>
	public void ShowReviewClean()
	{
		AllPopupScreens[PopupType.ReviewClean].Show();	
	}
	
	public void WaitForIAP(bool doWait)
	{
		WaitForIAPAnimator.SetBool("Waiting", doWait);
	}	

	public void WaitForIAPRestore(bool doWait)
	{
		WaitForIAPRestoreAnimator.SetBool("Waiting", doWait);
	}	

	public void DontAskReviewPopup()
	{
		SetDontAsk(PopupType.Review);
		CloseAllPopups();
	}

	public void DontAskNoAdsPromoPopup()
	{
		SetDontAsk(PopupType.NoAdsPromo);
		CloseAllPopups();
	}

	public void DontAskFacebook()
	{
		SetDontAsk(PopupType.FacebookShareApp);
		CloseAllPopups();
	}

	public void DoRate()
	{
		if (AllPopupScreens.ContainsKey(PopupType.Review))
		{
			((PromoPopupScreen)AllPopupScreens[PopupType.Review]).DontAsk = true;
		}
		// Counts ratings in PlayerPrefs; a missing key starts at 0.
		PlayerPrefs.SetInt("NumberRatingsDone", PlayerPrefs.GetInt("NumberRatingsDone") + 1);
		Application.OpenURL(SettingsTheme.AppMarketUrl);
		CloseAllPopups();
	}
}
