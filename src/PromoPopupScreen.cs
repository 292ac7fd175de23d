/*
 * Extends PopupScreen with a persisted per-type opt-out flag and a shared timestamp of the last
 * promo shown. DontAsk is stored in PlayerPrefs under the type's name and, when set, removes the
 * type from PopupManager's eligible promos; SecondsLastPromo is written whenever a promo shows and
 * is read by PopupManager to space promos apart.
 */
using UnityEngine;
using System;

public class PromoPopupScreen : PopupScreen
{	
	private bool dontAsk;
	
	/// <summary>
	/// Static, so one timestamp is shared by all promo screens.
	/// </summary>
	private static int secondsLastPromo = 0;
	public static int SecondsLastPromo
	{
	  get { return secondsLastPromo; }
	  set { 
	  	secondsLastPromo = value;
		PlayerPrefs.SetInt("SecondsLastPromo", value);
	  }
	}	
	
	public bool DontAsk
	{
	  get { return dontAsk; }
	  set { 
		dontAsk = value;
		if (value)
		{
			PlayerPrefs.SetInt(Type.ToString(), 1);
			PopupManager.instance.RemovePromoFromAvailableList(Type);
		}
		else
			PlayerPrefs.SetInt(Type.ToString(), 0);
	  }
	}	
	
	protected override void Awake()
	{
		base.Awake();
		
		if (PlayerPrefs.GetInt(Type.ToString()) == 1) 
			dontAsk = true;
		
		// Only the first instance to run loads the stored timestamp; if this type is opted out but
		// no timestamp was saved, the clock starts now.
		if (PlayerPrefs.GetInt(Type.ToString()) == 1 || PlayerPrefs.GetInt("SecondsLastPromo") > 0)
		{ 
			if (secondsLastPromo == 0 && PlayerPrefs.GetInt("SecondsLastPromo") > 0) {
				secondsLastPromo = PlayerPrefs.GetInt("SecondsLastPromo");
			} else {
				if (secondsLastPromo == 0)
					SecondsLastPromo = (int) ((DateTime.Now - new DateTime(2015, 1, 1)).TotalSeconds);
			}
		}			
	}
	
	public override void Show()
	{
		if (DontAsk) 
			return;
		
		if (Type == PopupType.NoAdsPromo && !AdvertisingManager.instance.ShowAds)
			return;
		
		if (Type == PopupType.FacebookShareApp && !SocialManager.instance.FacebookInstalled)
			return;

		if (!DontAsk)
		{
			base.Show();
			SecondsLastPromo = (int) ((DateTime.Now - new DateTime(2015, 1, 1)).TotalSeconds);	
		}
	}	
	
	/// <summary>
	/// Same as Show but ignores DontAsk.
	/// </summary>
	public void ForceShow()
	{
		if (Type == PopupType.NoAdsPromo && !AdvertisingManager.instance.ShowAds)
			return;
		
		if (Type == PopupType.FacebookShareApp && !SocialManager.instance.FacebookInstalled)
			return;

		base.Show();
		SecondsLastPromo = (int) ((DateTime.Now - new DateTime(2015, 1, 1)).TotalSeconds);	
	}	
	
	public void SetNoMore()
	{
		DontAsk = true;
	}
	
	public void SetAgain()
	{
		DontAsk = false;
	}
	
}
