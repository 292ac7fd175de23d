using UnityEngine;

/// <summary>
/// Analytics: screens and promo popup events. The analytics service is not part of this game, so
/// the events are logged.
/// </summary>
public class Tracking : MonoBehaviour
{
    private static Tracking _instance;
    public static Tracking instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<Tracking>();
            return _instance;
        }
    }

    public void logScreen(string screenName)
    {
        Debug.Log("Tracking screen: " + screenName);
    }

    public void logPromoPopupEvent(string eventText)
    {
        Debug.Log("Tracking promo: " + eventText);
    }
}
