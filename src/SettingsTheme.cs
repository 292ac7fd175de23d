using UnityEngine;

/// <summary>
/// The app's name, package name and store addresses.
/// </summary>
public class SettingsTheme : MonoBehaviour
{
    public static string AppName = "Colouring Book";
    public static string PackageName = "com.example.coloringbook";
    public static string AppMarketUrl = "market://details?id=" + PackageName;
    public static string AppHttpUrl = " https://www.example.com/coloringbook";
}
