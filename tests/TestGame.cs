using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does, on a data folder of its own, and keeps what it prints.
/// </summary>
public sealed class TestGame : IDisposable
{
    public GamePlayer Player;
    public readonly string Data = Path.Combine(Path.GetTempPath(), "coloring-test-" + Guid.NewGuid().ToString("N"));
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;
    private string[] options;

    public TestGame(params string[] options)
    {
        // Nothing listens on port 9: the settings request fails at once, as offline.
        Environment.SetEnvironmentVariable("WWW_BASE_URL", "http://127.0.0.1:9");
        Console.SetOut(output);
        Start(options);
    }

    public string Output { get { return output.ToString(); } }

    /// <summary>
    /// A new run of the app on the same data: the statics start afresh, as in a new process.
    /// </summary>
    public void Start(params string[] newOptions)
    {
        options = newOptions;
        typeof(PopupScreen).GetField("currentlyOpenPopup", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, PopupType.none);
        typeof(PromoPopupScreen).GetField("secondsLastPromo", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        AdvertisingManager.BusyWithInterstitial = false;
        string[] args = new string[options.Length + 4];
        new[] { "--data", Data, "--screen", "240x400" }.CopyTo(args, 0);
        options.CopyTo(args, 4);
        Player = GamePlayer.Start(args);
    }

    public void Restart() { Start(options); }

    public void Run(params string[] commands)
    {
        foreach (string command in commands) Player.Run(command);
    }

    /// <summary>Waits until the saved thumbnails are in, then opens the index's first page.</summary>
    public void OpenFirstPage()
    {
        Run("frames 40", "click IndexScreen ShowColorPagePicker.ShowPickerPage false",
            "click Canvas/Page Coloring.loadKleurplaatFromImage ClearColoringpagePanel/0", "frames 3");
    }

    public static T Get<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    /// <summary>The main camera's picture, through the player's shot command.</summary>
    public Color32 PixelOnScreen(int x, int y)
    {
        string file = Path.Combine(Data, "shot.png");
        Run("shot " + file);
        Texture2D picture = new Texture2D(1, 1, TextureFormat.RGB24, false);
        picture.LoadImage(File.ReadAllBytes(file));
        return picture.GetPixels32()[y * picture.width + x];
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(Data, true);
    }
}
