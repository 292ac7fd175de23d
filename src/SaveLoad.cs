/*
 * Saves and restores drawings: each save renders the canvas through two cameras into one shared
 * RenderTexture, writes a full-size clean PNG and a one-third-size total PNG, and serializes the
 * tagged stamp objects to XML beside them. Loading reads the clean PNG into the texture behind the
 * canvas sprite, then redraws the stamps through the stamp drawer from an XML or binary file. New
 * clear pages are saved in the clear subdirectory under a timestamp, then switch to the loaded
 * type so later saves reuse that name. Start must run before any capture, because it sizes the
 * textures, the capture rectangles and the RenderTexture. Sharing captures a slightly inset screen
 * region into its own texture and passes it to a share call picked by a mode string.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml;

public class SaveLoad : MonoBehaviour {
	/// <summary>
	/// Its bounds, cast to int in Start, give the canvas rectangle that the save captures read.
	/// </summary>
	public SpriteRenderer  canvasRenderer;
	public GameObject waitPanel;
	public GameObject clearCamera;
	public Coloring coloringPage;
	public DrawerMain mainDrawer;
	public InitColoringpageIndex initColoringPageIndex;
	private int canvasMinY;
	private int canvasMinX;
	
	private int canvasSizeX; 
	private int canvasSizeY;
	private Rect CanvasRectangle = new Rect();
	/// <summary>
	/// Divisor for the thumbnail texture sizes made in SaveTotalDrawing and
	/// GetNewThumbTextureInstance.
	/// </summary>
	public int ThumbScaleFactor = 3;
	private bool doSaveTotal = false;
	private bool doSaveClean = false;
	private bool doCacheTotal = false;
	private bool doCacheClean = false;

	private string sharingMode = "";
	private bool doShare = false;
	private bool doShare2 = false;
	
	private float time;
	private string shareTitle = "Cool Drawing";
	private string shareMessage;
	
	public StampDrawer stampDrawer;
	/// <summary>
	/// Folder for clear pages; Awake creates it if absent, and every clearPage flag puts it in
	/// front of the path.
	/// </summary>
	private string subDirectoryClear = "clear";
	private string subDirectoryMystery = "mystery";
	
	/// <summary>
	/// Screen-sized target shared by both capture cameras; ReadPixels copies from it while it is
	/// RenderTexture.active.
	/// </summary>
	public RenderTexture renderTexture;
	public Camera cleanCamera;
	public Camera fullCamera;
	public Camera mainCamera;
	
	public Texture2D savingTextureFull;
	public Texture2D savingTextureClean;
	public Texture2D loadingTextureFull;
	public Texture2D loadingTextureClean;
	public Texture2D sharingTexture;
	
	public Sprite backgroundImage;
	private Rect CanvasShareRectangle;
	
	public string ShareMessage
	{
		set {shareMessage = value;}
	}

	
	public string ShareTitle
	{
		set {shareTitle = value;}
	}

	
	void Awake()
	{
		subDirectoryClear = "clear";
		if (!UnifiedIO.Directory.Exists( subDirectoryClear ) )  UnifiedIO.Directory.Create( subDirectoryClear );
		
		
	}

	// Use this for initialization
	void Start () 
	{
		
		// The bounds are in world units but are used below as pixel coordinates for ReadPixels, so
		// a unit and a pixel are taken as equal.
		canvasMinY = (int)(canvasRenderer.bounds.min.y);
		
		canvasSizeY = (int)(canvasRenderer.bounds.size.y);
		canvasSizeX = (int)(canvasRenderer.bounds.size.x);
		
		CanvasRectangle.x =0;
		CanvasRectangle.y = canvasMinY;
		CanvasRectangle.width = canvasSizeX;
		CanvasRectangle.height = canvasSizeY;
		
		
		
		// Share area: starts 2% of the canvas width in from the left, is 96% of the screen wide
		// and runs from the canvas bottom up to 97.3% of screen height; e.g. a 1000x800 screen,
		// canvas 1000 wide and min y 100 give x 20, y 100, width 960, height 678.
		CanvasShareRectangle = new Rect( Mathf.RoundToInt(0.02f*canvasSizeX), canvasMinY, Mathf.RoundToInt(Screen.width*0.96f), Mathf.RoundToInt(Screen.height*0.973f - canvasMinY));

		savingTextureFull =  new Texture2D(canvasSizeX,canvasSizeY,TextureFormat.RGB24, false);
		savingTextureClean = new Texture2D(canvasSizeX,canvasSizeY,TextureFormat.RGB24, false);
		savingTextureClean.filterMode = FilterMode.Point;
		
		loadingTextureFull =  new Texture2D(canvasSizeX, canvasSizeY,TextureFormat.RGB24, false);
		loadingTextureClean = new Texture2D(canvasSizeX, canvasSizeY, TextureFormat.RGB24, false);
		loadingTextureClean.filterMode = FilterMode.Point;
		
		
		// Sized to the share rectangle, so ReadPixels fills it exactly.
		sharingTexture = new Texture2D(Mathf.RoundToInt(CanvasShareRectangle.size.x),Mathf.RoundToInt(CanvasShareRectangle.size.y),TextureFormat.RGB24, false);

		
		
		// Both cameras draw into this one target; each capture enables one camera, renders it and
		// reads the pixels before disabling it again.
		renderTexture = new RenderTexture( Screen.width, Screen.height,0);
		cleanCamera.targetTexture = renderTexture;
		fullCamera.targetTexture = renderTexture;
		RenderTexture.active = renderTexture;

		// The sprite references loadingTextureClean, so GetTextureWithoutStamps only has to reload
		// that texture; the pivot is bottom-left with one pixel per unit.
		backgroundImage = Sprite.Create(loadingTextureClean, new Rect(0,0,(canvasSizeX),(canvasSizeY)), new Vector2(0,0),1f);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// ShareDrawing leaves the wait panel on; any focus change, such as coming back from the share
	/// target, hides it here.
	/// </summary>
	void OnApplicationFocus(bool focusStatus)
	{
		waitPanel.SetActive(false);
	}
	void OnApplicationPause(bool pauseStatus)
	{
		// Saves when the app goes to the background, unless the canvas is clear or an interstitial
		// ad is in progress, then hides the wait popup.
		if (pauseStatus && !mainDrawer.BoolCanvasClear && !AdvertisingManager.BusyWithInterstitial)	
		{
			SaveTotalDrawing();
			PopupManager.instance.ShowWait(false);
		}		
	}
	
	
	public void SaveTotalDrawing()
	{
		// we need to save the drawing in two cases: We clicked down on a screen (than we directly want to show the saved image in the thumb) 
		// or when we click back or home button (or other background events)
		
		
		// Someone needs to call this method. Maybe of the two cases this method is called but nothing has changed.
		// In those cases if we save the drawing nonetheless we will see first the shown thumb while the drawing is not being saved and then
		// it is first thumbed and saved and than saved again in total drawing. We don't like to display any flickering.
		if (!mainDrawer.BoolSaveNecessary) return;
		
		// we can now assume that we have to save the drawing.
        mainDrawer.BoolSaveNecessary = false;
		
		// The page type picks the file name and folder; the images and stamps are written next,
		// and the thumbnail is then updated to show the new _total.png.
		string ColoringpageName = string.Empty;
		string directory = string.Empty;
		// depending on the type we need a different name and maybe even another directory to save.
		if (coloringPage.CurrentType ==  ColoringPageTypes.CleanColoringPage || coloringPage.CurrentType ==  ColoringPageTypes.LoadedColoringPage) 
		{
			// Coloring pages keep their own name in the root folder, so each save overwrites the
			// same files.
			ColoringpageName = coloringPage.Name;
			directory = string.Empty;
		}
		else if (coloringPage.CurrentType ==  ColoringPageTypes.CleanClearPage) 
		{
			// The name has second resolution, so new clear pages saved in the same minute keep
			// files of their own.
			ColoringpageName = "coloring_" + System.DateTime.Now.ToString("yy_MM_dd_HH_mm_ss");
			directory = subDirectoryClear + "/";
		}
		else if (coloringPage.CurrentType ==  ColoringPageTypes.LoadedClearPage)
		{
			// A clear page loaded before reuses its stored timestamp name, so its earlier files
			// are overwritten.
			ColoringpageName = coloringPage.Name;
			directory = subDirectoryClear + "/";
		}
		else 
		{
			// Any other page type writes nothing.
			return;
		}
		// now save the drawing as image and save it's stamps
		SaveStamps( directory + ColoringpageName + ".xml");
		SaveDrawing(directory + ColoringpageName );
		
		// and then we could be dealing with different types
		// if this is the first drawing on the clean one, then we have to make the one of the clean drawer the one of the thumb
		if (coloringPage.CurrentType ==  ColoringPageTypes.CleanColoringPage) 
		{
			// First save of a coloring page: the thumb gets a new sprite over a fresh texture,
			// which LoadImage then fills from the _total.png just written; the sprite shows the
			// texture it references, so filling it after the sprite is made is enough.
			Texture2D thumbTexture = new Texture2D( Mathf.RoundToInt(canvasSizeX/ThumbScaleFactor), Mathf.RoundToInt(canvasSizeY/ThumbScaleFactor), TextureFormat.RGB24, false);
			coloringPage.CurrentThumbnailObject.transform.Find("ClearColoringpageImage").gameObject.GetComponent<UnityEngine.UI.Image>().sprite = Sprite.Create(thumbTexture, new Rect(0,0,thumbTexture.width,thumbTexture.height),new Vector2(0.5f,0.5f) );
			thumbTexture.LoadImage(UnifiedIO.File.ReadBytes( directory + ColoringpageName + "_total.png" ));
			coloringPage.CurrentThumbnailObject.transform.Find("ClearColoringpageImage").gameObject.GetComponent<UnityEngine.UI.Image>().color = Color.white;
			coloringPage.CurrentThumbnailObject.GetComponent<ColoringPageThumbnail>().IsColoredDrawing = true;
			// Switching to LoadedColoringPage sends later saves of this page to the in-place
			// reload branch below.
			coloringPage.CurrentType = ColoringPageTypes.LoadedColoringPage;
			// Width follows the thumb's aspect ratio at the panel height, e.g. a 300x200 thumb and
			// height 150 give 225.
			coloringPage.CurrentThumbnailObject.GetComponent<UnityEngine.UI.LayoutElement>().minWidth = ( (float)thumbTexture.width / (float)thumbTexture.height ) * initColoringPageIndex.ColoringpagePanelHeight;
			
		}
		else if (coloringPage.CurrentType ==  ColoringPageTypes.CleanClearPage)
		{
			// first check if the object still exists, might not be the case anymore
			if ( initColoringPageIndex.ScrollBox.activeSelf ) 
			{
				// Adds a thumbnail keyed by the new name and makes it the first child, so the
				// newest clear drawing is listed first.
				initColoringPageIndex.AdSavedThumb( ColoringpageName, ColoringpageName + "_total.png", true );
				initColoringPageIndex.ColoringThumbNails[ColoringpageName].GetComponent<ColoringPageThumbnail>().isClearDrawing = true;
				initColoringPageIndex.ColoringThumbNails[ColoringpageName].transform.SetAsFirstSibling();
				coloringPage.CurrentThumbnailObject = initColoringPageIndex.ColoringThumbNails[ColoringpageName];
				// Storing the type and name makes the next save of this page overwrite these files
				// instead of creating another timestamp; when the scroll box is inactive the type
				// stays CleanClearPage.
				coloringPage.CurrentType = ColoringPageTypes.LoadedClearPage;
				coloringPage.Name = ColoringpageName;
			}
			initColoringPageIndex.SetScrollrectToBeginning();
		}
		else 
		{
			// Pages saved before reload their existing thumbnail texture in place, so the shown
			// sprite updates without new objects.
			coloringPage.CurrentThumbnailObject.transform.Find("ClearColoringpageImage").gameObject.GetComponent<UnityEngine.UI.Image>().sprite.texture.LoadImage(UnifiedIO.File.ReadBytes( directory + ColoringpageName + "_total.png" ));
		}
		
	}
	//===
	public void SaveDrawing (string directoryFileName) 
	{
		// The thumb is a third of the canvas each way with integer division, e.g. 1000x700 gives
		// 333x233.
		int thumbCanvasSizeX = Mathf.FloorToInt(canvasSizeX/3);
		int thumbCanvasSizeY = Mathf.FloorToInt(canvasSizeY/3);
		
		Texture2D texture = new Texture2D(canvasSizeX,canvasSizeY,TextureFormat.RGB24, false);
		Texture2D thumbTexture = new Texture2D(thumbCanvasSizeX, thumbCanvasSizeY, TextureFormat.RGB24, false);
		
		// ReadPixels copies from the active RenderTexture, which both camera renders target.
		RenderTexture.active = renderTexture;
		
		cleanCamera.gameObject.SetActive(true);
		cleanCamera.Render();
		// Copies CanvasRectangle of the render into the texture's bottom-left corner.
		texture.ReadPixels(CanvasRectangle, 0,0,false);
		texture.Apply();
		// save clean drawing to file
		UnifiedIO.File.WriteBytes( directoryFileName + "_clean.png", texture.EncodeToPNG());
		// reset camera for drawing
		cleanCamera.gameObject.SetActive(false);

		// The same texture is reused for the full render, so the clean PNG has to be written
		// before this step.
		fullCamera.gameObject.SetActive(true);
		fullCamera.Render();
		texture.ReadPixels(CanvasRectangle, 0,0,false);
		texture.Apply();
		
		fullCamera.gameObject.SetActive(false);
		Color32[] colors = texture.GetPixels32();
		Color32[] thumbColors = new Color32[thumbCanvasSizeX*thumbCanvasSizeY];
    	// Nearest-neighbour downscale that keeps every third pixel of every third row: thumb pixel
    	// (i, j) reads canvas row 3i, column 3j, e.g. canvas width 900 with i 1 and j 2 reads
    	// index 2706.
    	for (int i=0; i < thumbCanvasSizeY; i++)
        	for (int j=0; j < thumbCanvasSizeX; j++)
            		thumbColors[i*thumbCanvasSizeX+j] = colors[i*canvasSizeX*3 + j*3];		

		thumbTexture.SetPixels32(thumbColors);
		thumbTexture.Apply();
		// save total drawings to file
		UnifiedIO.File.WriteBytes( directoryFileName + "_total.png", thumbTexture.EncodeToPNG());

		// finally destroy the data
		UnityEngine.Object.DestroyImmediate(texture);
		// Both textures are freed at once, so repeated saves do not keep full-canvas buffers
		// alive.
		UnityEngine.Object.DestroyImmediate(thumbTexture);
		GC.Collect();
	}
	//===
	
	
	public void fetchTextureClean()
	{
		// Fills savingTextureClean with the clean camera's render, read through CanvasRectangle.
		cleanCamera.gameObject.SetActive(true);
		RenderTexture.active = renderTexture;
		
		cleanCamera.Render();
		savingTextureClean.ReadPixels(CanvasRectangle, 0,0,false);
		savingTextureClean.Apply();
		
		cleanCamera.gameObject.SetActive(false);
	}
	
	public void fetchTextureFull()
	{

		// Sets no RenderTexture.active and reads whatever is active, which Start and the other
		// capture methods set to renderTexture.
		fullCamera.gameObject.SetActive(true);
		fullCamera.Render();

		savingTextureFull.ReadPixels(CanvasRectangle, 0,0,false);
		savingTextureFull.Apply();
		
		fullCamera.gameObject.SetActive(false);
	}
	
		
			
	
	public void fetchTextureFullShare()
	{
		fullCamera.gameObject.SetActive(true);
		
		RenderTexture.active = renderTexture;
		
		
		fullCamera.Render();

		// Uses the wider share rectangle instead of CanvasRectangle, matching the size of
		// sharingTexture.
		sharingTexture.ReadPixels(CanvasShareRectangle, 0,0,false);
		sharingTexture.Apply();
		
		fullCamera.gameObject.SetActive(false);
	}
	
	
	/// <summary>
	/// FileNaam must include its extension, and clearPage adds the clear folder in front; LoadImage
	/// resizes loadingTextureFull to the PNG's size.
	/// </summary>
	public void GetTotalTexture(string FileNaam, bool clearPage) 
	{
		string locationName = string.Empty;
		if (clearPage) locationName += subDirectoryClear + "/";
		
		loadingTextureFull.LoadImage(UnifiedIO.File.ReadBytes(locationName + FileNaam) );
	}
	
	/// <summary>
	/// Reloads the texture behind backgroundImage, which changes the canvas picture once that
	/// sprite is assigned.
	/// </summary>
	public void GetTextureWithoutStamps(string FileNaam, bool clearPage) 
	{
		string locationName = string.Empty;
		if (clearPage) locationName += subDirectoryClear + "/";
		loadingTextureClean.LoadImage( UnifiedIO.File.ReadBytes(locationName + FileNaam) );
	}
	
	public Texture2D GetNewThumbTextureInstance(string FileNaam, bool clearPage) 
	{
		// The caller owns the returned texture; it starts at a thumb of savingTextureFull's size,
		// but LoadImage sets the final size from the PNG.
		Texture2D loadingTexture = new Texture2D( Mathf.RoundToInt(savingTextureFull.width/ThumbScaleFactor) , Mathf.RoundToInt(savingTextureFull.height/ThumbScaleFactor), TextureFormat.RGB24, false);
		string locationName = string.Empty;
		if (clearPage) locationName += subDirectoryClear + "/";
		loadingTexture.LoadImage( UnifiedIO.File.ReadBytes(locationName + FileNaam) );
		
		return loadingTexture;
	}
	
	/// <summary>
	/// Unlike the loaders, it takes no clearPage flag, so the caller adds any folder to naam.
	/// </summary>
	public bool DrawingExists(string naam)
	{
		return UnifiedIO.File.Exists(naam + "_total.png");
	}
	
	/// <summary>
	/// Only the clean image goes into the canvas sprite; the stamps are drawn afterwards by
	/// LoadStamps from their saved list.
	/// </summary>
	public void DrawDrawingOnCanvas(string naam, bool clearPage)
	{
		GetTextureWithoutStamps(naam + "_clean.png", clearPage);
		canvasRenderer.sprite = backgroundImage;
		LoadStamps(naam, clearPage);
		
	}
	
	
	public void ShareOnNextFrame (string mode)
	{
		StartCoroutine( shareOnNextFrame(mode));
	}
	
	
	/// <summary>
	/// Waits one frame so the closed popups and the wait panel appear before the capture and share
	/// call run.
	/// </summary>
	IEnumerator shareOnNextFrame (string mode)
	{
		PopupManager.instance.CloseAllPopups();
		waitPanel.SetActive(true);
		yield return null;
		ShareDrawing (mode);
	}
	
	/// <summary>
	/// The mode picks the target: all, face, mail, twit or whatsapp; any other string still
	/// captures but shares nothing, and the wait panel stays on until focus changes.
	/// </summary>
	public void ShareDrawing (string mode)
	{
		waitPanel.SetActive(true);
		fetchTextureFullShare();
		if (mode == "all") UM_ShareUtility.ShareMedia(shareTitle, shareMessage + SettingsTheme.AppHttpUrl, sharingTexture);
		else if (mode == "face") UM_ShareUtility.FacebookShare(shareMessage + SettingsTheme.AppHttpUrl, sharingTexture);
		else if (mode == "mail") AndroidSocialGate.StartShareIntent(shareTitle, shareMessage + SettingsTheme.AppHttpUrl, sharingTexture, "mail");
		else if (mode == "twit") UM_ShareUtility.TwitterShare(shareMessage + SettingsTheme.AppHttpUrl, sharingTexture);
		else if (mode == "whatsapp") AndroidSocialGate.StartShareIntent(shareTitle, shareMessage + SettingsTheme.AppHttpUrl, sharingTexture, "com.whatsapp");
	}
	
	public void ShareOniOS ()
	{
		StartCoroutine( shareOniOS());
	}
	
	
	/// <summary>
	/// Same one-frame wait as shareOnNextFrame, but with a fixed message, and the wait panel is
	/// hidden once ShareMedia returns.
	/// </summary>
	IEnumerator shareOniOS ()
	{
		PopupManager.instance.CloseAllPopups();
		waitPanel.SetActive(true);
		yield return null;
		fetchTextureFullShare();
			UM_ShareUtility.ShareMedia(shareTitle, "A painting for you..", sharingTexture);
		waitPanel.SetActive(false);
		
	}
	
	
	
		
	/// <summary>
	/// Keeps only entries containing "total", so each clear drawing is listed once through its
	/// thumbnail PNG; i advances only when nothing was removed, e.g. [a_clean.png, a_total.png,
	/// a.xml] leaves [a_total.png].
	/// </summary>
	public List<string> getClearFileNames()
	{
		string[] fileNamen = UnifiedIO.Directory.EnumerateFiles(subDirectoryClear + "/");
		List<string> files = new List<string>(fileNamen);
		int i = 0;
		while (i < files.Count)
		{
			if (!files[i].Contains("total")) files.RemoveAt(i);
			else i++;
		}
		return files;
	}
	
	/// <summary>
	/// Records each object tagged StampObject with its world position, local scale, sprite name and
	/// sorting order, then writes the list as XML in the shape LoadStamps reads back.
	/// </summary>
	public void SaveStamps(string DirFileName)
	{
		List<StampSaveObject> stampObjecten = new List<StampSaveObject>();
		stampObjecten.Clear();
		
		GameObject[] templist = GameObject.FindGameObjectsWithTag("StampObject");
		foreach (GameObject stampObject in templist)
		{
			Transform stampTransform = stampObject.gameObject.transform;
			
			
			stampObjecten.Add(new StampSaveObject(
				stampTransform.position.x, 
				stampTransform.position.y,
				stampTransform.localScale.x, 
				stampTransform.localScale.y, 
				stampTransform.transform.GetComponent<SpriteRenderer>().sprite.name, 
				stampTransform.transform.GetComponent<SpriteRenderer>().sortingOrder
			));
		}
		
		// now save objecten to disk
		UnifiedIO.File.CreateEmpty(DirFileName);
		Stream stream = UnifiedIO.File.GetWriteStream(DirFileName);
		
		XmlSerializer s = new XmlSerializer(stampObjecten.GetType());
		s.Serialize(stream, stampObjecten);
		
		stream.Close();
		
	}
	
	/// <summary>
	/// filenaam has no extension; .xml is tried before .csl, and with neither file present no
	/// stamps are drawn.
	/// </summary>
	public void LoadStamps(string filenaam, bool clearPage) 
	{
		
		List<StampSaveObject> stampObjecten = new List<StampSaveObject>();
		string locationname;
		string extention = null;
		if (clearPage) locationname = subDirectoryClear + "/" + filenaam;
		else locationname = filenaam;
		
		if (UnifiedIO.File.Exists(locationname + ".xml")) extention = ".xml";
		else if (UnifiedIO.File.Exists(locationname + ".csl")) extention = ".csl";
		
		if (extention != null)
		{
			using Stream stream = UnifiedIO.File.GetReadStream(locationname + extention);
			if (extention == ".xml")
			{
				XmlSerializer s = new XmlSerializer(stampObjecten.GetType());
				XmlReaderSettings settings = new XmlReaderSettings();
				// A null resolver keeps the reader from fetching external entities or DTDs named
				// in the file.
				settings.XmlResolver = null;
				stampObjecten = s.Deserialize( XmlReader.Create(stream, settings) ) as List<StampSaveObject>;
			}
			else if (extention == ".csl")
			{
				BinaryFormatter bf = new BinaryFormatter();
				// The binder limits which types the binary stream may create.
				bf.Binder = new StampSerializationBinder();
				stampObjecten = bf.Deserialize( stream) as List<StampSaveObject> ;
			}
			stream.Close();	
			foreach (StampSaveObject t in stampObjecten) 
			{
				// Null entries in the list are skipped.
				if (t != null) stampDrawer.DrawFromObject(t);
			}
		}
	}
	
	// only allows the stamp list types to be read from a binary stamp file
	private sealed class StampSerializationBinder : System.Runtime.Serialization.SerializationBinder
	{
		/// <summary>
		/// Returns only StampSaveObject, its array, or a List of it matched by the generic
		/// argument's full name followed by its assembly; any other name throws and ends
		/// deserialization.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (typeName == typeof(StampSaveObject).FullName) return typeof(StampSaveObject);
			if (typeName == typeof(StampSaveObject[]).FullName) return typeof(StampSaveObject[]);
			if (typeName.StartsWith("System.Collections.Generic.List`1[[" + typeof(StampSaveObject).FullName + ",")) return typeof(List<StampSaveObject>);
			throw new System.Runtime.Serialization.SerializationException("Unexpected type in stamp file: " + typeName);
		}
	}
	
}
