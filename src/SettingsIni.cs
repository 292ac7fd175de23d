/*
 * Keeps remotely tunable app settings in PlayerPrefs and mirrors them into the static iniSettings
 * object for the rest of the app. On first run Awake seeds defaults; it then always loads
 * PlayerPrefs into iniSettings and, once the refresh interval has passed, starts a coroutine that
 * downloads XML for this package. A response that fails to parse or lacks popup_at_start is
 * ignored. A valid one replaces iniSettings, is written back to PlayerPrefs, records the update
 * time and tells the popup and window managers to refresh.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System;


/// <summary>
/// Serialized with root element "root" and one child element per field, named after the field.
/// </summary>
[XmlRoot(ElementName="root")]
public class IniSettings {
	/// <summary>
	/// Refresh interval in hours, compared in whole days in Awake.
	/// </summary>
	public int configUpdate;
	public int start_delay;
	public int start_freq;
	public int min_seconds_before_first_promoscreen;
	public int min_seconds_between_promoscreens;
	public int schedule_push_notifications;
	public int min_memory_for_review;
	public int min_screenheight_for_review;
	public string popup_at_start;
	public string popup_at_back_to_index;
	public string popup_at_app_close;
	public string popup_at_interstitial_close;
	public string popup_at_back_from_opened_ad;
	public string buttons_on_index;
	public string specific_app_packagename;
}

public class SettingsIni : MonoBehaviour {
	
	public SettingsTheme themeSettings;
	public WindowManager windowManager;
	/// <summary>
	/// Static, so other scripts read the settings without a reference; the coroutine replaces the
	/// whole object on success.
	/// </summary>
	public static IniSettings iniSettings = new IniSettings();
	
	void Awake ()
	{
		// A stored lastConfigUpdate of 0 means no download has succeeded yet, so the defaults are
		// written again on every launch until one does.
		if (PlayerPrefs.GetFloat("lastConfigUpdate") == 0)
		{
			PlayerPrefs.SetInt("configUpdate", 0);
			PlayerPrefs.SetInt("start_delay", 3);
			PlayerPrefs.SetInt("start_freq", 2);
			PlayerPrefs.SetString("popup_at_start", "Review");
			PlayerPrefs.SetString("popup_at_back_to_index", "none");
			PlayerPrefs.SetString("popup_at_app_close", "SpecificApp");
			PlayerPrefs.SetString("popup_at_interstitial_close", "none");
			PlayerPrefs.SetString("popup_at_back_from_opened_ad", "NoAdsPromo");
			PlayerPrefs.SetInt("min_seconds_before_first_promoscreen", 300);
			PlayerPrefs.SetInt("min_seconds_between_promoscreens", 180);
			PlayerPrefs.SetString("buttons_on_index", "review,iap,moreapps");
			PlayerPrefs.SetString("specific_app_packagename", "com.coloring.kids");
			PlayerPrefs.SetInt("schedule_push_notifications", 1);
			PlayerPrefs.SetInt("min_memory_for_review", 900);
			PlayerPrefs.SetInt("min_screenheight_for_review", 700);
		}
		// Read back from PlayerPrefs on every launch, so iniSettings holds either the defaults or
		// the last downloaded values.
		iniSettings.configUpdate = PlayerPrefs.GetInt("configUpdate");
		iniSettings.start_delay = PlayerPrefs.GetInt("start_delay");
		iniSettings.start_freq = PlayerPrefs.GetInt("start_freq");
		iniSettings.popup_at_start = PlayerPrefs.GetString("popup_at_start");
		iniSettings.popup_at_back_to_index = PlayerPrefs.GetString("popup_at_back_to_index");
		iniSettings.popup_at_app_close = PlayerPrefs.GetString("popup_at_app_close");
		iniSettings.popup_at_interstitial_close = PlayerPrefs.GetString("popup_at_interstitial_close");
		iniSettings.popup_at_back_from_opened_ad = PlayerPrefs.GetString("popup_at_back_from_opened_ad");
		iniSettings.min_seconds_before_first_promoscreen = PlayerPrefs.GetInt("min_seconds_before_first_promoscreen");
		iniSettings.min_seconds_between_promoscreens = PlayerPrefs.GetInt("min_seconds_between_promoscreens");
		iniSettings.buttons_on_index = PlayerPrefs.GetString("buttons_on_index");
		iniSettings.specific_app_packagename = PlayerPrefs.GetString("specific_app_packagename");
		iniSettings.schedule_push_notifications = PlayerPrefs.GetInt("schedule_push_notifications");
		iniSettings.min_memory_for_review = PlayerPrefs.GetInt("min_memory_for_review");
		iniSettings.min_screenheight_for_review = PlayerPrefs.GetInt("min_screenheight_for_review");
		
		
		// Age in days from OLE Automation dates; configUpdate / 24 is integer division, so 36
		// hours waits for more than 1 day, and anything under 24, such as the default 0, refreshes
		// on every launch. On first run lastConfigUpdate is 0, so the whole date value exceeds the
		// limit.
		if ((float)DateTime.Now.ToOADate() - PlayerPrefs.GetFloat("lastConfigUpdate") > iniSettings.configUpdate / 24)
		{
			StartCoroutine( UpdateSettingsFromWebService() );
		}
	}
	
	IEnumerator UpdateSettingsFromWebService() 
	{
		string url = "https://ws.appsettings.example/appsettings2/?id=" + SettingsTheme.PackageName;
		WWW www = new WWW(url);
		
		// Waits for the download to finish without blocking the frame.
		yield return www;
		
		string xml = www.text;
		try 
		{
			// Trial parse: a failure or a missing popup_at_start leaves PlayerPrefs and
			// lastConfigUpdate untouched, so a later launch tries again.
			IniSettings testini = Deserialize<IniSettings>(xml);
			if (testini.popup_at_start == null) throw new System.ArgumentNullException();
		}
		catch (Exception ex) 
		{
			Debug.Log("Settingsini: malformed XML "+ ex.Message);
			yield break;
		}
		
		// Parsed a second time, so the shared object is replaced only after the trial has passed.
		iniSettings = Deserialize<IniSettings>(xml);
		// Persisted so the next Awake loads these values even without a connection.
		PlayerPrefs.SetInt("configUpdate", iniSettings.configUpdate);
		PlayerPrefs.SetInt("start_delay", iniSettings.start_delay);
		PlayerPrefs.SetInt("start_freq", iniSettings.start_freq);
		PlayerPrefs.SetString("popup_at_start", iniSettings.popup_at_start);
		PlayerPrefs.SetString("popup_at_back_to_index", iniSettings.popup_at_back_to_index);
		PlayerPrefs.SetString("popup_at_app_close", iniSettings.popup_at_app_close);
		PlayerPrefs.SetString("popup_at_interstitial_close", iniSettings.popup_at_interstitial_close);
		PlayerPrefs.SetString("popup_at_back_from_opened_ad", iniSettings.popup_at_back_from_opened_ad);
		PlayerPrefs.SetInt("min_seconds_before_first_promoscreen", iniSettings.min_seconds_before_first_promoscreen);
		PlayerPrefs.SetInt("min_seconds_between_promoscreens", iniSettings.min_seconds_between_promoscreens);
		PlayerPrefs.SetString("buttons_on_index", iniSettings.buttons_on_index);
		PlayerPrefs.SetString("specific_app_packagename", iniSettings.specific_app_packagename);
		PlayerPrefs.SetInt("schedule_push_notifications", iniSettings.schedule_push_notifications);
		PlayerPrefs.SetInt("min_memory_for_review", iniSettings.min_memory_for_review);
		PlayerPrefs.SetInt("min_screenheight_for_review", iniSettings.min_screenheight_for_review);
		
		
		Debug.Log("inisettings start_delay: " + iniSettings.start_delay);
		Debug.Log("inisettings start_freq: " + iniSettings.start_freq);
		Debug.Log("inisettings popup_at_start: " + iniSettings.popup_at_start);
		Debug.Log("inisettings popup_at_back_to_index: " + iniSettings.popup_at_back_to_index);
		Debug.Log("inisettings popup_at_app_close: " + iniSettings.popup_at_app_close);
		Debug.Log("inisettings popup_at_interstitial_close: " + iniSettings.popup_at_interstitial_close);
		Debug.Log("inisettings popup_at_back_from_opened_ad: " + iniSettings.popup_at_back_from_opened_ad);
		Debug.Log("inisettings min_seconds_before_first_promoscreen: " + iniSettings.min_seconds_before_first_promoscreen);
		Debug.Log("inisettings min_seconds_between_promoscreens: " + iniSettings.min_seconds_between_promoscreens);
		Debug.Log("inisettings buttons_on_index: " + iniSettings.buttons_on_index);
		Debug.Log("inisettings specific_app_packagename: " + iniSettings.specific_app_packagename);
		Debug.Log("inisettings min_memory_for_review: " + iniSettings.min_memory_for_review);
		Debug.Log("inisettings min_screenheight_for_review: " + iniSettings.min_screenheight_for_review);

		// Written only after a valid response, which restarts the refresh interval.
		PlayerPrefs.SetFloat("lastConfigUpdate", (float)DateTime.Now.ToOADate());
		// Lets the popup and window managers apply the new popup and index button settings.
		PopupManager.instance.SetSpecificAppPopup();
		WindowManager.instance.SetIndexPromoButtons();
	}
	
	/// <summary>
	/// Parses xml into a new T with external resolution turned off; the reader is disposed even
	/// when parsing throws, and the exception reaches the caller instead of a default being
	/// returned.
	/// </summary>
	public static T Deserialize<T>(string xml)
	{
		T result = default(T);
		
		XmlSerializer serializer =
			new XmlSerializer (typeof(T));
		
		TextReader reader = new StringReader (xml);
		XmlReaderSettings settings = new XmlReaderSettings ();
		settings.XmlResolver = null;
		
		try {
			result = (T)serializer.Deserialize (XmlReader.Create (reader, settings));
		} finally {
			if (reader != null)
				reader.Dispose ();
		}
		
		return result;
	}
}
