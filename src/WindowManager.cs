using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Moves between the page index and the canvas, drives the tool buttons and the colour bar, shows
/// the index promo buttons and handles the back button.
/// </summary>
public class WindowManager : MonoBehaviour
{
    private static WindowManager _instance;
    public static WindowManager instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<WindowManager>();
            return _instance;
        }
    }

    public ShowColorPagePicker colorPagePicker;
    public InitColoringpageIndex initColoringPageIndex;
    public SaveLoad saveLoad;
    public GameObject toolButtons;
    public ShowExtendBar extendBar;
    public ScrollRect colorBar;
    /// <summary>
    /// The index buttons named review, iap and moreapps.
    /// </summary>
    public GameObject[] indexPromoButtons;

    private bool backToIndexPending = false;

    void Start()
    {
        SetIndexPromoButtons();
        StartCoroutine(LoadSavedThumbsAfterIndex());
    }

    /// <summary>
    /// Waits a frame so that the index list has been built and hidden first.
    /// </summary>
    IEnumerator LoadSavedThumbsAfterIndex()
    {
        yield return null;
        initColoringPageIndex.LoadSavedThumbsAfter();
    }

    void Update()
    {
        if (!Input.GetKeyDown(KeyCode.Escape))
            return;

        // An open popup closes first, over the page as over the index.
        if (PopupScreen.CurrentlyOpenPopup != PopupType.none)
        {
            PopupManager.instance.CloseAllPopups();
        }
        else if (!colorPagePicker.colorPagePicker.GetComponent<Animator>().GetBool("shown"))
        {
            CanvasToIndex();
        }
        else
        {
            // A promo shown here quits the app when it closes.
            PopupManager.instance.handlePromoPopupMoment(PromoMoment.AppClose);
            if (PopupScreen.CurrentlyOpenPopup == PopupType.none)
                Application.Quit();
        }
    }

    /// <summary>
    /// The back button: saves the drawing, offers the back-to-index promo and an interstitial;
    /// CanvasToIndexPhase2 then shows the index.
    /// </summary>
    public void CanvasToIndex()
    {
        saveLoad.SaveTotalDrawing();
        backToIndexPending = true;
        PopupManager.instance.handlePromoPopupMoment(PromoMoment.BackToCanvas);
        AdvertisingManager.instance.ShowInterstitial();
    }

    /// <summary>
    /// Shows the index once a back-to-index is pending and no popup is open; called again after
    /// every popup closes.
    /// </summary>
    public void CanvasToIndexPhase2()
    {
        if (!backToIndexPending || PopupScreen.CurrentlyOpenPopup != PopupType.none)
            return;

        backToIndexPending = false;
        colorPagePicker.ShowPickerPage(true);
    }

    public void ActivateDrawingToolButton(string buttonName, bool open)
    {
        toolButtons.transform.Find(buttonName).gameObject.GetComponent<PushDown>().doPush();
        extendBar.SetShown(open);
    }

    public void ResetColorBar()
    {
        colorBar.normalizedPosition = new Vector2(0, 0);
    }

    /// <summary>
    /// Scrolls the colour bar a little way and back, to show that it scrolls.
    /// </summary>
    public IEnumerator ShowColorScrollExample()
    {
        yield return new WaitForSeconds(1f);
        for (int i = 1; i <= 10; i++)
        {
            colorBar.normalizedPosition = new Vector2(i * 0.03f, 0);
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        ResetColorBar();
    }

    /// <summary>
    /// Shows the index buttons that the settings name in buttons_on_index.
    /// </summary>
    public void SetIndexPromoButtons()
    {
        string[] shown = SettingsIni.iniSettings.buttons_on_index.Split(',');
        foreach (GameObject button in indexPromoButtons)
        {
            button.SetActive(System.Array.IndexOf(shown, button.name) >= 0);
        }
    }

    public void OpenUrl(string url)
    {
        PopupManager.instance.ShowWait(true);
        Application.OpenURL(url);
    }
}
