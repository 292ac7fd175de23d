/*
 * Holds the app's fixed English texts as static strings and writes the no-ads price into the Text
 * it is given.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The app's texts, and the no-ads price shown on its popup.
/// </summary>
public class SettingsLocale : MonoBehaviour
{
    private static SettingsLocale _instance;
    /// <summary>
    /// The instance is looked up with FindObjectOfType on first use and cached. If none is found it
    /// is null, and the search runs again next time.
    /// </summary>
    public static SettingsLocale instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<SettingsLocale>();
            return _instance;
        }
    }

    public static string PushText1 = "Your drawings are waiting for you!";
    public static string PushText2 = "Come back and colour a new page!";
    public static string restorePopupTitle = "Restore purchases";
    public static string restorePopupSucces = "Your purchases have been restored.";
    public static string restoreFailed = "No purchases could be restored.";

    public Text priceText;

    public static string GetOtherAppPromoText(string packageName)
    {
        return "Try our other app! (" + packageName + ")";
    }

    /// <summary>
    /// priceText must be set first; SceneBuilder links it to the Price text.
    /// </summary>
    public void setLocalizedPrice(string price)
    {
        priceText.text = price;
    }
}
