using UnityEngine;

public class SocialManager : MonoBehaviour
{
    private static SocialManager _instance;
    public static SocialManager instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<SocialManager>();
            return _instance;
        }
    }

    /// <summary>
    /// Whether the Facebook app is installed; this platform cannot tell, so false.
    /// </summary>
    public bool FacebookInstalled
    {
        get { return false; }
    }
}
