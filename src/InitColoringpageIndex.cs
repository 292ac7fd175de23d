/*
 * Builds the horizontal strip of coloring-page thumbnails, then later swaps in saved drawings.
 * Start loads the sprites under Resources/ColoringPagesSheet and lists them in the order given by
 * ColoringPageOrder, then any others after. It makes one prefab instance per page, keyed by name
 * in ColoringThumbNails, and hides the scroll box. LoadSavedThumbsAfter then runs a coroutine that
 * adds saved clear pages through AdSavedThumb and swaps colored previews onto existing thumbnails.
 * Only then does it show the strip and restore the stored horizontal scroll position. The fields
 * name, currentSprite and currentTexture serve as scratch values shared by these methods.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.UI;


public class InitColoringpageIndex : MonoBehaviour {

	/// <summary>
	/// Ordered sprite slots. Start's listing loop stops at the first null slot, so filled slots
	/// must stay packed at the front.
	/// </summary>
	public Sprite[] SortedColoringPageResources = new Sprite[65];

	/// <summary>
	/// Page name to thumbnail instance. A later entry under the same name replaces the earlier one.
	/// </summary>
	public Dictionary<string,GameObject> ColoringThumbNails = new Dictionary<string, GameObject>();

	public GameObject ClearColoringpagePanel;
	private float coloringpagePanelHeight;
	public float ColoringpagePanelHeight
	{
		get
		{
			return coloringpagePanelHeight;
		}
	}

	public GameObject ClearColoringpagePrefab;

	private Vector3 unitVector = new Vector3(1,1,1);


	public SaveLoad saveLoad;
	public Sprite currentSprite;
	public Texture2D currentTexture;

	public GameObject ScrollBox;

	public GameObject LoadingIndicator;

	public SettingsTheme themeSettings;

	public UnityEngine.UI.ScrollRect scrollRect;

	private string name;

	// Use this for initialization
	void Start () {
		// The height of the panel's grandparent sets each thumbnail's width. A sprite's
		// width/height ratio times this height keeps its aspect. For example, 800x600 with a
		// height of 300 gives a minWidth of 400.
		coloringpagePanelHeight = ClearColoringpagePanel.transform.parent.parent.GetComponent<RectTransform>().sizeDelta.y;

		UnityEngine.Object[] ColoringPages = Resources.LoadAll("ColoringPagesSheet/");

		int indexColoringpage = 0;

		// Fills slots in the order of ColoringPageOrder. A name with no resource leaves a null
		// slot, which is closed up below so the listing loop does not stop there.
		for(; indexColoringpage < ColoringPageOrder.sortedColoringPages.Length; indexColoringpage++) {
			foreach(UnityEngine.Object obj in ColoringPages) {
				if(obj.name == ColoringPageOrder.sortedColoringPages[indexColoringpage]) {
					SortedColoringPageResources[indexColoringpage] = obj as Sprite;
				}
			}
		}
		SortedColoringPageResources = SortedColoringPageResources.Where(s => s != null).Concat(new Sprite[SortedColoringPageResources.Length]).Take(SortedColoringPageResources.Length).ToArray();
		// The count of ordered pages found becomes the next free slot, so unordered sprites are
		// appended after them.
		indexColoringpage = SortedColoringPageResources.Count(s => s != null);

		foreach (UnityEngine.Object obj in ColoringPages) {
			// The name check covers slots 0 to index-1. That span includes sprites appended
			// earlier in this loop, so a name already placed is skipped. With index 0 the range is
			// empty and nothing is skipped.
			if(obj.GetType() == typeof(Sprite) && !CheckColoringTextureAlreadyLoaded(obj, indexColoringpage - 1)) {
				SortedColoringPageResources[indexColoringpage] = obj as Sprite;
				indexColoringpage ++;
			}
		}
		
		
		indexColoringpage = 0;

		// Lists slots from 0 until the first null.
		while(SortedColoringPageResources[indexColoringpage] != null) {

			currentSprite = SortedColoringPageResources[indexColoringpage];
			name = currentSprite.name;
			ColoringThumbNails[name] = (GameObject)Instantiate(ClearColoringpagePrefab);
			ColoringThumbNails[name].transform.GetChild(0).gameObject.GetComponent<Image>().sprite = currentSprite;
			
			ColoringThumbNails[name].GetComponent<ColoringPageThumbnail>().ColoringPageName = name;

			ColoringThumbNails[name].transform.parent = this.ClearColoringpagePanel.transform;
			ColoringThumbNails[name].SetActive(true);

			ColoringThumbNails[name].GetComponent<RectTransform>().localScale = unitVector;

			// The same aspect-ratio rule as above, taken from the sprite's rect.
			ColoringThumbNails[name].GetComponent<LayoutElement>().minWidth = currentSprite.rect.width / currentSprite.rect.height * coloringpagePanelHeight;

			indexColoringpage++;
		}
		// Stays hidden until LoadSavedThumbs shows it. LoadSavedThumbsAfter tests this flag before
		// starting that coroutine.
		ScrollBox.SetActive (false);
	}

	/// <summary>
	/// Returns true when a slot from 0 to maxIndex holds a sprite with the same name. A negative
	/// maxIndex returns false.
	/// </summary>
	private bool CheckColoringTextureAlreadyLoaded(UnityEngine.Object ColoringTexture, int maxIndex)
	{
		Sprite IncomingTexture = ColoringTexture as Sprite;

		for (int i = 0; i <= maxIndex; i++)
		{
			if (IncomingTexture.name == this.SortedColoringPageResources[i].name) return true;
		}
		return false;
	}

	public void LoadSavedThumbsAfter()
	{
		if (!ScrollBox.activeSelf)
		{
			StartCoroutine(LoadSavedThumbs());
		}
	}

	IEnumerator LoadSavedThumbs() {

		// Waits 1.2 seconds before touching saved files.
		yield return new WaitForSeconds(1.2f);

		List<string> CleanFiles = saveLoad.getClearFileNames ();

		int tel = 0;

		//Laden van de clean lijsten
		while (tel < CleanFiles.Count)
		{
			// Drops the last ten characters of each clear-file name to get the page key. A
			// 20-character name yields its first 10 characters.
			name = CleanFiles[tel].Substring(0, CleanFiles[tel].Length - 10);
			AdSavedThumb(name, CleanFiles[tel], true);

			// Reads the entry AdSavedThumb just stored under this key.
			ColoringThumbNails[name].GetComponent<ColoringPageThumbnail>().isClearDrawing = true;


			tel++;
		}

		//Laden van de gekleurde lijsten
		foreach (GameObject item in ColoringThumbNails.Values) {

			name = item.GetComponent<ColoringPageThumbnail>().coloringPageName;

			if (saveLoad.DrawingExists(name)) {
				// Loads the drawing's "_total.png" preview with the clear flag false.
				currentTexture = saveLoad.GetNewThumbTextureInstance(name + "_total.png", false);
				currentSprite = Sprite.Create(currentTexture, new Rect(0, 0, currentTexture.width, currentTexture.height), new Vector2(0.5f, 0.5f));
				item.transform.Find("ClearColoringpageImage").gameObject.GetComponent<Image>().sprite = currentSprite;
				// Recomputes the width because the saved preview can have a different aspect than
				// the blank page. Both sizes are cast to float so the ratio is not rounded to an
				// integer.
				item.GetComponent<LayoutElement>().minWidth = (float) currentSprite.texture.width / (float) currentSprite.texture.height * coloringpagePanelHeight;

				item.GetComponent<ColoringPageThumbnail>().IsColoredDrawing = true;
			}

		}
		ScrollBox.SetActive (true);
		LoadingIndicator.SetActive (false);
		// Yields a single frame before restoring the scroll position, so the restore runs after
		// the scroll box was activated.
		yield return 1;
		SetScrollrectToPersistedPosition ();
    }
	/// <summary>
	/// Loads a saved "_total.png" for naam and installs it as a new thumbnail in the panel. A clear
	/// page is moved to the front.
	/// </summary>
	public void AdSavedThumb(string naam, string filenaam, bool clearPage) {
		currentTexture = saveLoad.GetNewThumbTextureInstance(naam+"_total.png", clearPage);
		currentSprite = Sprite.Create(currentTexture, new Rect(0, 0, currentTexture.width, currentTexture.height), new Vector2(0.5f, 0.5f));
		// A thumbnail already listed under this name is replaced, so it leaves the panel.
		if (ColoringThumbNails.ContainsKey(naam)) Destroy(ColoringThumbNails[naam]);
		ColoringThumbNails[naam] = (GameObject)Instantiate(this.ClearColoringpagePrefab);

		ColoringThumbNails[naam].transform.Find("ClearColoringpageImage").gameObject.GetComponent<Image>().sprite = currentSprite;
		// White leaves the sprite's own colors untinted.
		ColoringThumbNails[naam].transform.Find("ClearColoringpageImage").gameObject.GetComponent<Image>().color = Color.white;

		
		ColoringThumbNails[naam].GetComponent<ColoringPageThumbnail>().ColoringPageName = naam;
		
		ColoringThumbNails[naam].transform.parent = this.ClearColoringpagePanel.transform;
		ColoringThumbNails[naam].SetActive(true);
		
		ColoringThumbNails[naam].GetComponent<RectTransform>().localScale = unitVector;
		
		ColoringThumbNails[naam].GetComponent<LayoutElement>().minWidth = (float) currentSprite.texture.width / (float) currentSprite.texture.height * coloringpagePanelHeight;

		if (clearPage)
		{
			// Puts clear pages at the start of the strip, before the resource pages.
			ColoringThumbNails[naam].transform.SetAsFirstSibling();
		}
	}

    public void PersistScrollrectPosition()
    {
        // Stores only the horizontal position. The vertical one is not kept.
        PlayerPrefs.SetFloat("ColoringScrollrectPosition", this.scrollRect.normalizedPosition.x);
    }

    public void SetScrollrectToPersistedPosition()
    {
        // PlayerPrefs.GetFloat returns 0 for a missing key, so the first run starts at the left
        // end.
        this.scrollRect.normalizedPosition = new Vector2(PlayerPrefs.GetFloat("ColoringScrollrectPosition"), 0);
    }

    public void SetScrollrectToBeginning()
    {
        this.scrollRect.normalizedPosition = new Vector2(0, 0);
        // Resets the stored value as well, so a later restore also starts at 0.
        PlayerPrefs.SetFloat("ColoringScrollrectPosition", 0);
    }


}
