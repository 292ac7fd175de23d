/*
 * Runs each of the app's jobs end to end. Every test starts a TestGame and drives it with text
 * commands: frames to let pass, clicks that call a named method on a named object, pointer down,
 * move and up, and the escape key. It then checks the scene's objects, the player preferences, the
 * files in the game's data folder and the printed output. Restart builds the scene again over the
 * same data folder and preferences, so the tests use it to check what a new start keeps.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job, through the scene that the player builds and the player's own commands.
/// The screen is 240x400: the canvas spans x 0 to 240 and y 124 to 400.
/// </summary>
public class JobTests
{
    [Fact]
    public void StartUpKeepsTheDefaultSettingsWhenTheServiceDoesNotAnswer()
    {
        using TestGame game = new TestGame();
        // The settings reply fails to parse, so the defaults stay. The start counter then goes
        // from 1 to 2 across a restart, which shows that it is stored.
        game.Run("frames 1");
        Assert.Contains("Settingsini: malformed XML", game.Output);
        Assert.Equal("Review", SettingsIni.iniSettings.popup_at_start);
        Assert.Equal(1, PopupManager.StartNumber);
        game.Restart();
        game.Run("frames 1");
        Assert.Equal(2, PopupManager.StartNumber);
    }

    [Fact]
    public void IndexListsThePagesThenTheSavedThumbnails()
    {
        using TestGame game = new TestGame();
        // A blank page with one stroke from (100, 200) to (150, 250), then back to the index.
        // Going back saves the page as files in the data folder's clear subfolder.
        string[] blankPage = { "click Canvas/Page Coloring.ShowClearCanvas", "down 100 200", "move 150 250", "up",
            "click Managers WindowManager.CanvasToIndex" };
        game.Run("frames 40");
        game.Run(blankPage);
        // A second blank page saved a second later, most often in the same minute, keeps files of its own.
        System.Threading.Thread.Sleep(1000);
        game.Run(blankPage);
        game.Restart();
        game.Run("frames 10");
        // Ten frames into the new start the scroll box is still hidden; it is checked again only
        // after 40 more frames.
        Assert.False(GameObject.Find("IndexScreen").transform.Find("ScrollBox").gameObject.activeSelf);
        game.Run("frames 40");
        Transform panel = GameObject.Find("ClearColoringpagePanel").transform;
        // Three thumbnails: the two saved blank pages first, with names starting coloring_, then
        // the page aFast-Cars_1 at index 2.
        Assert.Equal(3, panel.childCount);
        Assert.True(panel.GetChild(0).GetComponent<ColoringPageThumbnail>().isClearDrawing);
        Assert.StartsWith("coloring_", panel.GetChild(0).GetComponent<ColoringPageThumbnail>().ColoringPageName);
        Assert.Equal("aFast-Cars_1", panel.GetChild(2).GetComponent<ColoringPageThumbnail>().ColoringPageName);
        Assert.False(GameObject.Find("IndexScreen").transform.Find("LoadingIndicator").gameObject.activeSelf);

        // A page name with no resource before the page, and a saved blank page under the page's name,
        // which takes the page's place in the list.
        string saved = panel.GetChild(0).GetComponent<ColoringPageThumbnail>().ColoringPageName;
        // Renames the first blank page's files so they carry the page's name, as if that page had
        // been saved blank.
        foreach (string file in Directory.GetFiles(Path.Combine(game.Data, "clear"), saved + "*"))
            File.Move(file, file.Replace(saved, "aFast-Cars_1"));
        string[] order = ColoringPageOrder.sortedColoringPages;
        // The page order is static and shared, so the finally block puts it back for the other
        // tests.
        ColoringPageOrder.sortedColoringPages = new[] { "NoSuchPage", "aFast-Cars_1" };
        try { game.Restart(); game.Run("frames 40"); }
        finally { ColoringPageOrder.sortedColoringPages = order; }
        panel = GameObject.Find("ClearColoringpagePanel").transform;
        // Worked count: before, there were 2 blank pages and 1 page, 3 in all. The renamed blank
        // now fills the page's own slot, and NoSuchPage gets none, which leaves that thumbnail and
        // the other blank, 2 in all.
        Assert.Equal(2, panel.childCount);
        Assert.True(TestGame.Get<InitColoringpageIndex>().ColoringThumbNails["aFast-Cars_1"].GetComponent<ColoringPageThumbnail>().isClearDrawing);
    }

    [Fact]
    public void OpeningAPageAndTappingFillsTheRegionInTheChosenColour()
    {
        using TestGame game = new TestGame();
        game.OpenFirstPage();
        Assert.Equal(ColoringPageTypes.CleanColoringPage, TestGame.Get<Coloring>().CurrentType);
        // The tap at (120, 260) and the checked pixel at (60, 300) lie in the same region, so the
        // blue fill reaches both.
        game.Run("click Drawer DrawerMain.SetColor ColorBar/blue", "down 120 260", "up");
        Color32 pixel = game.PixelOnScreen(60, 300);
        Assert.Equal((0, 0, 255), (pixel.r, pixel.g, pixel.b));
        Assert.True(TestGame.Get<DrawerMain>().BoolSaveNecessary);
        // Opening a page again lets the old page's texture go.
        Texture2D first = GameObject.Find("Page").GetComponent<SpriteRenderer>().sprite.texture;
        game.OpenFirstPage();
        // Uses == and not Assert.Null because the texture object still exists. Only the overloaded
        // equality treats a destroyed object as null.
        Assert.True(first == null);
    }

    [Fact]
    public void BlankPageDrawsOneBrushLinePerStroke()
    {
        using TestGame game = new TestGame();
        game.Run("frames 40", "click Canvas/Page Coloring.ShowClearCanvas");
        // One three-move stroke, then a tap with no move at (60, 300); the red checked there shows
        // that a lone tap also draws.
        game.Run("down 50 200", "move 80 220", "move 120 230", "move 160 250", "up", "down 60 300", "up");
        // y 60 is below the canvas, which starts at y 124, so this stroke leaves (100, 60)
        // unpainted.
        game.Run("down 60 60", "move 100 60", "move 140 60", "up");
        // A long stroke, round and round, fills its 800 points and then takes no more.
        game.Run("down 120 260");
        // Each step adds 1/6 radian. The 420 steps make 70 radians, about 11 turns of radius 80
        // around (120, 260). That keeps x within 40 to 200 and y within 180 to 340, all on the
        // canvas.
        game.Run(Enumerable.Range(1, 420).Select(k => $"move {120 + 80 * System.Math.Cos(k / 6.0):0} {260 + 80 * System.Math.Sin(k / 6.0):0}").ToArray());
        game.Run("up");
        Assert.DoesNotContain("Exception", game.Output);
        Assert.NotNull(GameObject.Find("Vector MyLineSolid-0"));
        Assert.NotNull(GameObject.Find("Vector MyLineSolid-1"));
        Assert.Equal(Color.red, (Color)game.PixelOnScreen(80, 220));
        Assert.Equal(Color.red, (Color)game.PixelOnScreen(60, 300));
        Assert.NotEqual(Color.red, (Color)game.PixelOnScreen(100, 60));
        Assert.Equal(ColoringPageTypes.CleanClearPage, TestGame.Get<Coloring>().CurrentType);
    }

    [Fact]
    public void MysteryPageLoadsARandomPageReadyToFill()
    {
        using TestGame game = new TestGame();
        // The two frames come between opening the mystery page and the tap that fills it.
        game.Run("frames 40", "click Canvas/Page Coloring.ShowMysteryCanvas", "frames 2", "down 120 260", "up");
        Assert.Equal(ColoringPageTypes.CleanMysteryPage, TestGame.Get<Coloring>().CurrentType);
        Assert.Equal(Color.white, GameObject.Find("Page").GetComponent<SpriteRenderer>().color);
        Assert.NotNull(GameObject.Find("fillObject_0").GetComponent<SpriteRenderer>().sprite);
        game.Run("click Managers WindowManager.CanvasToIndex");
        // Going back from the mystery page writes no total picture under aFast-Cars_1.
        Assert.False(File.Exists(Path.Combine(game.Data, "aFast-Cars_1_total.png")));
    }

    [Fact]
    public void StampsArePlacedDraggedAndThrownInTheWastebasket()
    {
        using TestGame game = new TestGame();
        game.OpenFirstPage();
        // The Stamp drawer with the star chosen; the tap at (100, 300) places one stamp.
        game.Run("click Drawer DrawerMain.SelectDrawer Stamp", "click Drawer StampDrawer.stampChosen StampsPanel/star",
            "down 100 300", "up");
        GameObject stamp = GameObject.FindGameObjectsWithTag("StampObject").Single();
        Assert.Equal("star", stamp.GetComponent<SpriteRenderer>().sprite.name);
        game.Run("down 100 300", "move 150 250", "up");
        // Dragging from the stamp's spot to (150, 250) moves the stamp there exactly, with no
        // offset.
        Assert.Equal(150, stamp.transform.position.x);
        // A press away from the stamp, dragged down to y 100 and held, shows the wastebasket in
        // red before release.
        game.Run("down 200 350", "move 200 100");
        Assert.True(GameObject.Find("Wastebasket").activeSelf);
        Assert.Equal(Color.red, GameObject.Find("Wastebasket").GetComponent<Image>().color);
        game.Run("up");
        // After release one stamp is left and the wastebasket no longer shows.
        Assert.Single(GameObject.FindGameObjectsWithTag("StampObject"));
        Assert.Null(GameObject.Find("Wastebasket"));
    }

    [Fact]
    public void UndoTakesBackTheLastChange()
    {
        using TestGame game = new TestGame();
        game.OpenFirstPage();
        // Undo after a single fill removes the fill object, and the checked pixel is white again.
        game.Run("down 120 260", "up", "click Drawer DrawerMain.Undo");
        Assert.Null(GameObject.Find("fillObject_0"));
        Assert.Equal((255, 255, 255), Rgb(game.PixelOnScreen(60, 300)));
    }

    [Fact]
    public void ClearCanvasRemovesFillsAndStamps()
    {
        using TestGame game = new TestGame();
        game.OpenFirstPage();
        // Fill, stamp, then clear the canvas while the clear popup is open, then close the popup.
        game.Run("down 120 260", "up", "click Drawer DrawerMain.SelectDrawer Stamp", "down 100 300", "up",
            "click Managers PopupManager.ShowClearPopup true", "click Drawer DrawerMain.ClearCanvas",
            "click Managers PopupManager.ShowClearPopup false");
        Assert.Empty(GameObject.FindGameObjectsWithTag("FillObject"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("StampObject"));
        Assert.True(TestGame.Get<DrawerMain>().BoolCanvasClear);
        Assert.Equal(PopupType.none, PopupScreen.CurrentlyOpenPopup);
    }

    [Fact]
    public void SavedDrawingReopensWithItsColoursAndStamps()
    {
        using TestGame game = new TestGame();
        game.OpenFirstPage();
        game.Run("click Drawer DrawerMain.SetColor ColorBar/green", "down 120 260", "up",
            "click Drawer DrawerMain.SelectDrawer Stamp", "down 100 300", "up", "click Managers SaveLoad.fetchTextureFull");
        // The full picture of the canvas (y 124 up) goes into its own texture.
        Assert.Equal((0, 255, 0), Rgb(TestGame.Get<SaveLoad>().savingTextureFull.GetPixels32()[36 * 240 + 200]));
        game.Run("click Managers WindowManager.CanvasToIndex");
        Assert.True(File.Exists(Path.Combine(game.Data, "aFast-Cars_1_clean.png")));
        game.Restart();
        game.OpenFirstPage();
        // The reopened page comes back as one loaded picture: no separate fill objects, but the
        // green is in the pixels and the stamp returns at (100, 300).
        Assert.Equal(ColoringPageTypes.LoadedColoringPage, TestGame.Get<Coloring>().CurrentType);
        Assert.Empty(GameObject.FindGameObjectsWithTag("FillObject"));
        Assert.Equal((0, 255, 0), Rgb(game.PixelOnScreen(200, 160)));
        Assert.Equal(new Vector2(100, 300), (Vector2)GameObject.FindGameObjectsWithTag("StampObject").Single().transform.position);
    }

    [Fact]
    public void ShareWritesThePictureOfTheCanvas()
    {
        // A share picture of odd width (235 pixels).
        using TestGame game = new TestGame("--screen", "245x400");
        game.OpenFirstPage();
        game.Run("click Drawer DrawerMain.SetColor ColorBar/blue", "down 120 260", "up");
        game.Run("click Managers PopupManager.ShowSaveSharePopup true", "click Managers SaveLoad.ShareOnNextFrame all", "frames 1");
        Assert.Contains("Share to all: Cool Drawing", game.Output);
        Texture2D shared = new Texture2D(1, 1, TextureFormat.RGB24, false);
        shared.LoadImage(File.ReadAllBytes(Path.Combine(game.Data, "share.png")));
        Assert.Equal(235, shared.width);
        // GetPixels32 is row after row, so height / 2 * width + width / 2 is the middle pixel,
        // which lies inside the blue region.
        Assert.Equal(Color.blue, (Color)shared.GetPixels32()[shared.height / 2 * shared.width + shared.width / 2]);
        Assert.Equal(PopupType.none, PopupScreen.CurrentlyOpenPopup);
    }

    [Fact]
    public void BackButtonGoesFromCanvasToIndexAndThenQuits()
    {
        using TestGame game = new TestGame();
        game.OpenFirstPage();
        Animator index = GameObject.Find("IndexScreen").GetComponent<Animator>();
        Assert.True(GameObject.Find("Fill").GetComponent<Animator>().GetBool("up"));
        // Escape with a popup open closes only the popup; the canvas stays and the index is not
        // shown.
        game.Run("click Managers PopupManager.ShowClearPopup true", "key escape");
        Assert.Equal(PopupType.none, PopupScreen.CurrentlyOpenPopup);
        Assert.False(index.GetBool("shown"));
        game.Run("key escape");
        Assert.True(index.GetBool("shown"));
        // On the index, escape first closes the More popup; quitting needs one more escape.
        game.Run("click Managers PopupManager.ShowMorePopup true", "key escape");
        Assert.Equal(PopupType.none, PopupScreen.CurrentlyOpenPopup);
        Assert.False(PlayerLoop.QuitRequested);
        game.Run("key escape");
        Assert.True(PlayerLoop.QuitRequested);
    }

    [Fact]
    public void PromoPopupOpensAtTheStartThatTheSettingsName()
    {
        using TestGame game = new TestGame();
        // Preferences set before Restart stand for earlier starts. The start that follows opens
        // the Review popup, as the default settings name.
        PlayerPrefs.SetInt("firstStartSecond", 1);
        PlayerPrefs.SetInt("startnumber", 3);
        game.Restart();
        game.Run("frames 1");
        Assert.Equal(PopupType.Review, PopupScreen.CurrentlyOpenPopup);
        Assert.Contains("Open popup: Review - at moment: AppStart", game.Output);
        game.Run("click Managers PopupManager.DontAskReviewPopup");
        game.Restart();
        // The cast works because FindObjectsOfType builds an array of the asked element type.
        Assert.True(((PromoPopupScreen[])Object.FindObjectsOfType(typeof(PromoPopupScreen))).Single(p => p.Type == PopupType.Review).DontAsk);
    }

    [Fact]
    public void NoAdsPurchaseStaysUnpaidAndInterstitialsShowOnTheWayBack()
    {
        using TestGame game = new TestGame();
        game.Run("frames 1");
        Assert.Equal("0.99", GameObject.Find("Price").GetComponent<Text>().text);
        // The no-ads purchase is clicked but not paid, so ads stay on and the stored flag is "no".
        game.Run("click Managers AdvertisingManager.IndexNoAdsClicked");
        Assert.True(TestGame.Get<AdvertisingManager>().ShowAds);
        Assert.Equal("no", PlayerPrefs.GetString("noads"));
        game.OpenFirstPage();
        game.Run("click Managers WindowManager.CanvasToIndex");
        Assert.Contains("Ads: interstitial shown", game.Output);
        Assert.True(GameObject.Find("IndexScreen").GetComponent<Animator>().GetBool("shown"));
        // Android starts no restore, so no wait is shown.
        game.Run("click Managers AdvertisingManager.restorePurchases");
        Assert.False(GameObject.Find("WaitForIAPRestore").GetComponent<Animator>().GetBool("Waiting"));
    }

    [Fact]
    public void SettingsFromTheWebServiceArriveAndAreKept()
    {
        // The port depends on the process id, so test runs in other processes use other ports. For
        // example, id 4321 gives 18000 + 321 = 18321.
        int port = 18000 + System.Environment.ProcessId % 1000;
        AppSettingsServer.Listen(port);
        using TestGame game = new TestGame();
        // The address is set after the first start, and Restart follows, so it is in place when
        // the scene is built again.
        System.Environment.SetEnvironmentVariable("WWW_BASE_URL", "http://127.0.0.1:" + port);
        game.Restart();
        game.Run("frames 1");
        Assert.Contains("inisettings popup_at_start: NoAdsPromo", game.Output);
        Assert.Null(GameObject.Find("iap"));
        Assert.NotNull(GameObject.Find("review"));
        game.Restart();
        game.Run("frames 1");
        Assert.Equal("review,moreapps", SettingsIni.iniSettings.buttons_on_index);
        Assert.Null(GameObject.Find("iap"));
    }

    [Fact]
    public void OpeningAPageSchedulesTheTwoRemindersOnce()
    {
        using TestGame game = new TestGame();
        game.OpenFirstPage();
        game.Run("click Canvas/Page Coloring.ShowClearCanvas");
        // Two reminders, one day (86400 s) and one week (604800 s) later. Opening a second page
        // adds none.
        int[] delays = SA_Singleton<UM_NotificationController>.instance.scheduled.Select(n => n.seconds).ToArray();
        Assert.Equal(new[] { 86400, 604800 }, delays);
    }

    [Fact]
    public void AntiAliasLevelIsMeasuredOnceAndKept()
    {
        using TestGame game = new TestGame();
        game.Run("frames 70");
        // Seventy frames let the first start measure and store the anti-alias level.
        Assert.Equal("mid", PlayerPrefs.GetString("StoredAASetting"));
        // Overwriting the stored level before a restart shows that the stored value is used and no
        // new measurement replaces it.
        PlayerPrefs.SetString("StoredAASetting", "off");
        game.Restart();
        game.Run("frames 1");
        Assert.False(GameObject.Find("Main Camera").GetComponent<AntialiasingAsPostEffect>().enabled);
    }

    /// <summary>
    /// Drops alpha, so colour checks compare only red, green and blue.
    /// </summary>
    private static (int, int, int) Rgb(Color32 c) { return (c.r, c.g, c.b); }
}
