/*
 * Loads coloring-page images from Resources onto the canvas, scaled to fit it. It builds a
 * per-pixel wall map that the fill tool reads, and sets DrawerMain's tool and save flags for each
 * kind of page. Pages can be picked from a thumbnail, or opened as a blank canvas or a random
 * "mystery" page. Start must run first because it sizes boolReadingColor from the canvas bounds.
 * Each page change destroys the previous sprite and its texture before replacing them, because
 * this component owns both. Loading waits one frame after DrawerMain.ClearCanvas before drawing
 * the new page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class Coloring : MonoBehaviour
{
    public SpriteRenderer canvasRenderer;

    public DrawerMain drawerMain;
    public FillDrawer fillDrawer;
    public SaveLoad saveLoad;

    /// <summary>
    /// Renderer that shows the loaded page on top of the canvas.
    /// </summary>
    private SpriteRenderer kleurplaatRenderer;
    public string currentKleurplaat;
    public Texture2D readingTexture;
    private Color32[] readingColors;
    /// <summary>
    /// One entry per canvas pixel, row by row from the bottom. True marks a wall that stops the
    /// flood fill.
    /// </summary>
    public bool[] boolReadingColor;
    private bool doReadCanvas = false;
    private int canvasWidth, canvasHeight;
    private string name;

    public GameObject currentThumbnailObject;
    private ColoringPageTypes currentType;

    private delegate void AfterClearDelegate();
    private AfterClearDelegate afterClearDelegate;

    private GameObject srcObject;

    public InitColoringpageIndex initColoringPageIndex;

    [SerializeField]
    public PushNotifier Notifier;

    public Tracking trackingHandler;

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }

    public GameObject CurrentThumbnailObject
    {
        get
        {
            return this.currentThumbnailObject;
        }
        set
        {
            this.currentThumbnailObject = value;
        }
    }
    public ColoringPageTypes CurrentType
    {
        get
        {
            return currentType;
        }
        set
        {
            currentType = value;
        }
    }

    void Start()
    {
        kleurplaatRenderer = gameObject.GetComponent<SpriteRenderer>();
        // Canvas bounds are in world units, which are screen pixels with this camera setup, so
        // these are pixel counts.
        canvasWidth = (int)canvasRenderer.bounds.size.x;
        canvasHeight = (int)canvasRenderer.bounds.size.y;
        readingTexture = new Texture2D(canvasWidth, canvasHeight, TextureFormat.RGB24, false);
        // ScanForFloodfill indexes this with canvasWidth, so any texture later assigned to
        // readingTexture must be exactly canvasWidth × canvasHeight pixels.
        boolReadingColor = new bool[canvasWidth * canvasHeight];
        gameObject.renderer.sortingLayerID = 2;
    }

    void Update()
    {
    }

    //runs after clearing the canvas (waits until clearing is done)
    public void ProcessClearDelegate()
    {
        // One-shot: the stored callback runs at most once and is cleared even when it was null.
        if (this.afterClearDelegate != null)
        {
            this.afterClearDelegate();
            
        }
        this.afterClearDelegate = null;
    }

    public void ResetClearDelegate()
    {
        this.afterClearDelegate = null;
    }

    public void loadKleurplaatFromImage(GameObject KleurplaatObject)
    {
        StartCoroutine(loadKleurplaatFromImageSubRoutine(KleurplaatObject));
    }

    IEnumerator loadKleurplaatFromImageSubRoutine(GameObject KleurplaatObject)
    {
        KleurplaatObject.GetComponent<ColoringPageThumbnail>().ShowClick();
        // Waits one frame so the thumbnail's click state can render before the loading work
        // starts.
        yield return 1;
        this.Notifier.ScheduleNotifications();
        CurrentThumbnailObject = KleurplaatObject;
        this.name = CurrentThumbnailObject.GetComponent<ColoringPageThumbnail>().ColoringPageName;
        // Three kinds of thumbnail. A colored drawing reloads its page plus the saved coloring. A
        // saved blank drawing is drawn straight onto an empty canvas with the line tool. Anything
        // else opens the page fresh with the fill tool.
        if (CurrentThumbnailObject.GetComponent<ColoringPageThumbnail>().IsColoredDrawing)
        {
            this.currentType = ColoringPageTypes.LoadedColoringPage;
            StartCoroutine(loadKleurplaat(this.name, true, false, true));
            this.drawerMain.BoolCanvasClear = false;
            this.drawerMain.BoolSaveNecessary = false;
            this.trackingHandler.logScreen("Canvas: Colored Coloring Page");
        }
        else if (CurrentThumbnailObject.GetComponent<ColoringPageThumbnail>().isClearDrawing)
        {
            this.currentType = ColoringPageTypes.LoadedClearPage;
            drawerMain.ClearCanvas();
            // The texture is destroyed along with the sprite, since this component created it.
            if (kleurplaatRenderer.sprite != null) Destroy(kleurplaatRenderer.sprite.texture);
            Destroy(kleurplaatRenderer.sprite);
            kleurplaatRenderer.sprite = null;
			drawerMain.SetFloodfillEnabled(false);
			drawerMain.drawingEnabled = true;
			saveLoad.DrawDrawingOnCanvas(name, true);
            this.drawerMain.DrawingEnabled = true;
            this.drawerMain.SetFloodfillEnabled(false);
            WindowManager.instance.ActivateDrawingToolButton("Line", false);     
            WindowManager.instance.ResetColorBar();
            this.drawerMain.BoolCanvasClear = false;
            this.drawerMain.BoolSaveNecessary = false;
            StartCoroutine(WindowManager.instance.ShowColorScrollExample());
            this.trackingHandler.logScreen("Canvas: Colored Blank Page");
        }
        else
        {
			this.currentType = ColoringPageTypes.CleanColoringPage;
			StartCoroutine(loadKleurplaat(this.name, true, false, false));
            this.drawerMain.BoolCanvasClear = true;
            this.drawerMain.BoolSaveNecessary = false;
            this.trackingHandler.logScreen("Canvas: Clear Coloring Page");
        }
        initColoringPageIndex.PersistScrollrectPosition();
        // The thumbnail keeps its clicked look for two seconds before it is reset.
        yield return new WaitForSeconds(2f);
        KleurplaatObject.GetComponent<ColoringPageThumbnail>().ResetClick();
    }

    IEnumerator loadKleurplaat(string naam, bool doClear, bool doMystery, bool doLoadSavedDrawing)
    {
		if (doClear)
		{
			drawerMain.ClearCanvas();
		}
		// Drawing starts one frame after the clear, once the canvas has been emptied.
		yield return 1;
        drawerMain.DrawingEnabled = false;
        // Line art is tinted black unless this is a mystery page, which is switched to white
        // further down.
        kleurplaatRenderer.color = Color.black;

		//Getting filename depending on resolution
		string filename;
		// Screens under 700 pixels tall use the 480 set of images; all others use the 1024 set.
		if(Screen.height < 700) {
			filename = "ColoringPages/480/" + naam;
		} else {
			filename = "ColoringPages/1024/" + naam;
		}

		//Reading file to texture
		TextAsset bindata = Resources.Load(filename) as TextAsset; 
        Texture2D kleurplaatTexture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
		kleurplaatTexture.filterMode = FilterMode.Point;
		// LoadImage resizes the 1×1 placeholder to the image's real size. Point filtering keeps
		// scaled pixels sharp.
		kleurplaatTexture.LoadImage(bindata.bytes);

		//Calculate a scalefactor so the image fits and adjust this scalefactor so the image scales with whole numbers
		float scaleFactor = Mathf.Min(canvasRenderer.bounds.size.y / kleurplaatTexture.height, canvasRenderer.bounds.size.x / kleurplaatTexture.width) * 0.9f;
		float prospectedPixelsHeight = kleurplaatTexture.height * scaleFactor;
		// The factor is adjusted so the scaled height comes out as a whole number of pixels.
		// Example: canvas 720×932, image 600×800 gives min(1.165, 1.2)×0.9 = 1.0485; 800×1.0485 =
		// 838.8, floored to 838, so the factor becomes 838/800 = 1.0475.
		scaleFactor = scaleFactor / (prospectedPixelsHeight / Mathf.FloorToInt(prospectedPixelsHeight));

		//Calculating offset
        int offsetLeft = Mathf.RoundToInt((canvasRenderer.bounds.size.x - kleurplaatTexture.width * scaleFactor) / 2);
        // Centres the page. With the numbers above: (720 − 628.5)/2 rounds to 46 on the left, and
        // (932 − 838)/2 = 47 at the bottom.
        int offsetBottom = Mathf.RoundToInt((canvasRenderer.bounds.size.y - kleurplaatTexture.height * scaleFactor) / 2);

		//Fill rendererwithtexture and apply size/location
		// The old page's texture goes with its sprite, so loaded pages do not pile up in memory.
		if (kleurplaatRenderer.sprite != null) Destroy(kleurplaatRenderer.sprite.texture);
		Destroy(kleurplaatRenderer.sprite);
        // Using 1/scaleFactor pixels per unit makes each image pixel span scaleFactor screen
        // pixels, with the pivot at bottom-left so the offsets place it.
        kleurplaatRenderer.sprite = Sprite.Create(kleurplaatTexture, new Rect(0, 0, kleurplaatTexture.width, kleurplaatTexture.height), new Vector2(0, 0), 1 / scaleFactor);
        kleurplaatRenderer.transform.localPosition = new Vector3(offsetLeft, offsetBottom, 0);

		//Making the colored clean version of the drawing to be loaded next.
		saveLoad.fetchTextureClean();

		//Load the reading texture to the standard bool map for floodfill
		readingTexture = saveLoad.savingTextureClean;


		if(doMystery) {

			doMystery = false;
			kleurplaatRenderer.color = Color.white;
		}

		// The wall map is built from the clean texture fetched just above, before any saved
		// coloring is drawn.
		ScanForFloodfill();

		if(doLoadSavedDrawing) {
			// The saved coloring is drawn last, after the fill map and tools are ready.
			saveLoad.DrawDrawingOnCanvas(naam, false);
		}
    }

	public void ScanForFloodfill() {
		readingColors = readingTexture.GetPixels32();
		int lastRowOffset = readingColors.Length-canvasWidth;
		int lastColumnOffset = canvasWidth-1;
		int totSize = readingColors.Length;
		
		for (int i = 0; i < totSize; i++)
		{
			// Color32 channels are bytes, so only pixels with a blue value of exactly 0 count as
			// walls.
			boolReadingColor[i] = (readingColors[i].b < .1f);
		}
		
		// Walls are forced on the first and last rows. Example: with width 720 and 932 rows, the
		// last row starts at index 720×931.
		for (int i = 0; i < canvasWidth; i++)
		{
			boolReadingColor[i] = true;
			boolReadingColor[i + lastRowOffset] = true;
		}

		// Each step lands on the first pixel of a row; adding width−1 reaches that row's last
		// pixel. Together with the rows above, the fill is boxed in at every edge.
		for (int i = 0; i < totSize; i += canvasWidth)
		{
			boolReadingColor[i] = true;
			boolReadingColor[i + lastColumnOffset] = true;
		}
		
		
		//Activating the floodfill stuff (Shit that shouldn't be here)
		fillDrawer.ActivateDrawer();
		drawerMain.DrawingEnabled = true;
		drawerMain.SetFloodfillEnabled(true);
		WindowManager.instance.ActivateDrawingToolButton("Fill", false);		
		WindowManager.instance.ResetColorBar();	
		StartCoroutine(WindowManager.instance.ShowColorScrollExample());
	}

    public void ShowClearCanvas()
    {
        this.Notifier.ScheduleNotifications();
        drawerMain.ClearCanvas();
        if (kleurplaatRenderer.sprite != null) Destroy(kleurplaatRenderer.sprite.texture);
        Destroy(kleurplaatRenderer.sprite);
        kleurplaatRenderer.sprite = null;
        drawerMain.SetFloodfillEnabled(false);     
        WindowManager.instance.ActivateDrawingToolButton("Line", false);  
        WindowManager.instance.ResetColorBar();
        StartCoroutine(WindowManager.instance.ShowColorScrollExample());
		// The blank canvas uses the line tool with fill off, and there is no page name or
		// thumbnail to save against.
		drawerMain.drawingEnabled = true;
        this.name = "clear";
        CurrentThumbnailObject = null;
        currentType = ColoringPageTypes.CleanClearPage;
        drawerMain.DrawingEnabled = true;
        drawerMain.BoolSaveNecessary = false;
        this.trackingHandler.logScreen("Canvas: Clear Blank Page");
    }

    public void ShowMysteryCanvas()
    {
		//Clearing/disabling stuff
        drawerMain.DrawingEnabled = false;
		// Drawing stays off until the page has loaded; ScanForFloodfill turns it back on.
		drawerMain.BoolSaveNecessary = false;

		//Select a random coloring page from the sorted array
		Sprite colorpage = initColoringPageIndex.SortedColoringPageResources[UnityEngine.Random.Range(0, initColoringPageIndex.SortedColoringPageResources.Length)];
		while (colorpage == null)
		{
			colorpage = initColoringPageIndex.SortedColoringPageResources[UnityEngine.Random.Range(0, initColoringPageIndex.SortedColoringPageResources.Length)];
		}
		StartCoroutine(loadKleurplaat(colorpage.name, true, true, false));

		WindowManager.instance.ActivateDrawingToolButton("Fill", false);
		WindowManager.instance.ResetColorBar();
		CurrentThumbnailObject = null;
		currentType = ColoringPageTypes.CleanMysteryPage;
        this.trackingHandler.logScreen("Canvas: Mystery Page");
    }
}
