using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on: fill borders, undo, promo timing, stamp files, purchases and
/// the iPhone paths. The screen is 240x400: the canvas spans x 0 to 240 and y 124 to 400.
/// </summary>
public class RuleTests
{
    [Fact]
    public void FillStopsAtTheLinesAndATapOnAFillRecoloursIt()
    {
        using TestGame game = new TestGame();
        game.OpenFirstPage();
        // A page with one vertical line down the middle of the canvas.
        Texture2D page = new Texture2D(240, 276, TextureFormat.RGB24, false);
        // Pixel i lands in column i % 240, so only column 120 of each of the 276 rows is black,
        // and 276 is the canvas height of 400 minus 124; for example, i = 360 is row 1, column
        // 120.
        page.SetPixels32(Enumerable.Range(0, 240 * 276).Select(i => (Color32)(i % 240 == 120 ? Color.black : Color.white)).ToArray());
        Coloring coloring = TestGame.Get<Coloring>();
        coloring.readingTexture = page;
        // The scan runs after the page is swapped in, so the fill borders come from this test page
        // and not from the page that was opened.
        coloring.ScanForFloodfill();
        game.Run("down 60 260", "up");
        // Screen x 60 lies left of the line; the left side turns red while x 180 stays white,
        // which shows that the fill stopped at column 120.
        Assert.Equal((255, 0, 0), Rgb(game.PixelOnScreen(60, 300)));
        Assert.Equal((255, 255, 255), Rgb(game.PixelOnScreen(180, 300)));
        game.Run("click Drawer DrawerMain.SetColor ColorBar/green", "down 60 260", "up");
        Assert.Equal((0, 255, 0), Rgb(game.PixelOnScreen(60, 300)));
        // A tap on an existing fill recolours it in place, so no second fill object is created.
        Assert.Null(GameObject.Find("fillObject_2"));
        // Undo of the recolour brings back the earlier red, not white.
        game.Run("click Drawer DrawerMain.Undo");
        Assert.Equal((255, 0, 0), Rgb(game.PixelOnScreen(60, 300)));
    }

    [Fact]
    public void UndoHidesLinesPutsBackDraggedStampsAndIgnoresAnEmptyStack()
    {
        using TestGame game = new TestGame();
        // The first Undo meets an empty stack and must do nothing; the drag then draws one line,
        // and the second Undo hides it, so GameObject.Find, which only finds active objects,
        // returns null.
        game.Run("frames 40", "click Canvas/Page Coloring.ShowClearCanvas", "click Drawer DrawerMain.Undo",
            "down 50 200", "move 120 230", "up", "click Drawer DrawerMain.Undo");
        Assert.Null(GameObject.Find("Vector MyLineSolid-0"));
        // The first tap at 100,300 places a stamp, and the second press picks up that same stamp
        // and drags it to 180,200.
        game.Run("click Drawer DrawerMain.SelectDrawer Stamp", "down 100 300", "up", "down 100 300", "move 180 200", "up");
        GameObject stamp = GameObject.FindGameObjectsWithTag("StampObject").Single();
        game.Run("click Drawer DrawerMain.Undo");
        // One Undo reverts only the drag, leaving the stamp where it was placed.
        Assert.Equal(new Vector2(100, 300), (Vector2)stamp.transform.position);
        game.Run("click Drawer DrawerMain.Undo");
        // The second Undo deactivates the placed stamp rather than destroying it, so the held
        // reference is still valid.
        Assert.False(stamp.activeSelf);
    }

    [Fact]
    public void PromosWaitForTheirTimeAndShowOncePerRun()
    {
        using TestGame game = new TestGame();
        game.Run("frames 1");
        // On this first run no promo may show, even with a known popup name set.
        SettingsIni.iniSettings.popup_at_back_to_index = "Review";
        PopupManager.instance.handlePromoPopupMoment(PromoMoment.BackToCanvas);
        Assert.Equal(PopupType.none, PopupScreen.CurrentlyOpenPopup);

        // Start 5 with start_delay 3 and start_freq 2 is not a promo start; the first start was long ago.
        PlayerPrefs.SetInt("firstStartSecond", 1);
        // The restart raises the start number to 5, and firstStartSecond 1 puts the first start
        // far in the past.
        PlayerPrefs.SetInt("startnumber", 4);
        game.Restart();
        game.Run("frames 1");
        Assert.Equal(PopupType.none, PopupScreen.CurrentlyOpenPopup);
        // An unknown popup name shows nothing and must not count as this run's promo.
        SettingsIni.iniSettings.popup_at_back_to_index = "NoSuchPopup";
        PopupManager.instance.handlePromoPopupMoment(PromoMoment.BackToCanvas);
        Assert.Equal(PopupType.none, PopupScreen.CurrentlyOpenPopup);
        SettingsIni.iniSettings.popup_at_back_to_index = "Review";
        PopupManager.instance.handlePromoPopupMoment(PromoMoment.BackToCanvas);
        Assert.Equal(PopupType.Review, PopupScreen.CurrentlyOpenPopup);
        PopupManager.instance.ShowReviewPopup(false);
        // Once one promo has shown in this run, later moments show nothing, even when a different
        // popup is named.
        PopupManager.instance.handlePromoPopupMoment(PromoMoment.BackToCanvas);
        SettingsIni.iniSettings.popup_at_back_to_index = "NoAdsPromo";
        PopupManager.instance.handlePromoPopupMoment(PromoMoment.BackToCanvas);
        Assert.Equal(PopupType.none, PopupScreen.CurrentlyOpenPopup);
        // Start 6 is a promo start, but the last promo showed moments ago, in the run before.
        game.Restart();
        game.Run("frames 1");
        Assert.Equal(PopupType.none, PopupScreen.CurrentlyOpenPopup);

        // A promo start, but without a connection there are no ads and so no promos.
        PlayerPrefs.SetInt("startnumber", 3);
        // --offline starts the game with no connection.
        game.Start("--offline");
        game.Run("frames 1");
        Assert.Equal(PopupType.none, PopupScreen.CurrentlyOpenPopup);
    }

    [Fact]
    public void StampsLoadFromXmlBeforeTheLegacyFileAndOnlyStampTypesAreRead()
    {
        using TestGame game = new TestGame();
        game.Run("frames 1");
        SaveLoad saveLoad = TestGame.Get<SaveLoad>();
        // The stamp has sortingOrder 4, and loading it leaves sortingOrder[3] at 5, one above it.
        WriteCsl(game, "page", new List<StampSaveObject> { new StampSaveObject(50, 200, 10, 10, "heart", 4) });
        saveLoad.LoadStamps("page", false);
        GameObject stamp = GameObject.FindGameObjectsWithTag("StampObject").Single();
        Assert.Equal(new Vector2(50, 200), (Vector2)stamp.transform.position);
        Assert.Equal(5, TestGame.Get<DrawerMain>().sortingOrder[3]);

        File.WriteAllText(Path.Combine(game.Data, "page.xml"), "<ArrayOfStampSaveObject><StampSaveObject><posX>70</posX><posY>210</posY>"
            + "<width>10</width><height>10</height><spriteName>star</spriteName><sortingOrder>1</sortingOrder></StampSaveObject></ArrayOfStampSaveObject>");
        saveLoad.LoadStamps("page", false);
        // The heart from the earlier load is still found, and it is followed by the star read from
        // the XML file.
        Assert.Equal(new[] { "heart", "star" }, GameObject.FindGameObjectsWithTag("StampObject").Select(s => s.GetComponent<SpriteRenderer>().sprite.name));

        WriteCsl(game, "other", new List<string> { "heart" });
        // A file that holds a list of strings instead of stamp data throws a
        // SerializationException rather than being read.
        Assert.Throws<System.Runtime.Serialization.SerializationException>(() => saveLoad.LoadStamps("other", false));
    }

    /// <summary>
    /// Writes any object with BinaryFormatter to &lt;name&gt;.csl in the game's data folder, so
    /// tests can supply both stamp lists and foreign types.
    /// </summary>
    private static void WriteCsl(TestGame game, string name, object stamps)
    {
        using FileStream file = File.Create(Path.Combine(game.Data, name + ".csl"));
        new BinaryFormatter().Serialize(file, stamps);
    }

    [Fact]
    public void GoingToTheBackgroundSavesOnlyADrawnCanvas()
    {
        using TestGame game = new TestGame();
        game.OpenFirstPage();
        game.Run("pause", "resume");
        // Pausing and resuming with nothing drawn writes no canvas image.
        Assert.False(File.Exists(Path.Combine(game.Data, "aFast-Cars_1_total.png")));
        // A single tap draws on the canvas, so the next pause writes the first page's image.
        game.Run("down 120 260", "up", "pause");
        Assert.True(File.Exists(Path.Combine(game.Data, "aFast-Cars_1_total.png")));
    }

    [Fact]
    public void AnOwnedNoAdsTurnsTheAdsOffFromTheNextStart()
    {
        using TestGame game = new TestGame();
        // The owned flag is static test state; the finally clears it so that later tests start
        // without the purchase.
        UM_InAppPurchaseManager.SetOwnedByTest("noads", true);
        try
        {
            // A restart is needed because ownership only takes effect from the next start.
            game.Restart();
            Assert.False(TestGame.Get<AdvertisingManager>().ShowAds);
            Assert.Equal("yes", PlayerPrefs.GetString("noads"));
            Assert.Null(GameObject.Find("NoAdsButton"));
        }
        finally
        {
            UM_InAppPurchaseManager.SetOwnedByTest("noads", false);
        }
    }

    [Fact]
    public void OnIPhoneShareGoesStraightToTheShareSheetAndARestoreFindsNothing()
    {
        using TestGame game = new TestGame("--platform", "IPhonePlayer");
        game.OpenFirstPage();
        // The output contains the share-to-all line, which shows that the call went straight to
        // the share sheet.
        game.Run("click Managers PopupManager.ShowSaveSharePopup true", "frames 1");
        Assert.Contains("Share to all: Cool Drawing | A painting for you..", game.Output);
        Assert.DoesNotContain("Exception", game.Output);
        game.Run("click Managers AdvertisingManager.restorePurchases", "frames 1");
        Assert.Contains("Message: Restore purchases - No purchases could be restored.", game.Output);
        // When the restore finds nothing, the Waiting flag on the animator must end false.
        Assert.False(GameObject.Find("WaitForIAPRestore").GetComponent<Animator>().GetBool("Waiting"));
    }

    /// <summary>
    /// Drops alpha, so colours compare on red, green and blue only.
    /// </summary>
    private static (int, int, int) Rgb(Color32 c) { return (c.r, c.g, c.b); }
}
