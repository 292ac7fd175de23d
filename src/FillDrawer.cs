/*
 * Implements bucket fill on the canvas. A tap recolors the fill object that already covers that
 * pixel, or scanline-floods the surrounding region and turns it into a new tinted sprite. A
 * blocked-pixel mask, copied from the coloring page by resetProcessColor, bounds each flood, and
 * filled pixels stay blocked until the next reset. fillObjectForPixel records which object owns
 * each pixel, so later taps on that area take the recolor path. Every change goes to drawerMain's
 * undo stack.
 */
using UnityEngine;
using System.Collections.Generic;

public class FillDrawer : MonoBehaviour, IDrawer {
	public int SortingLayer {
		get;set;
	}
	
	/// <summary>
	/// Spans still to scan, taken first-in first-out from index 0; comeFrom names the direction in
	/// which the span was found.
	/// </summary>
	List<FloodLine> floodStack = new List<FloodLine>();
	
	private Color curColor;
	public DrawerMain drawerMain;
	
	public GameObject canvasObject;
	private CanvasBackground canvasBackground;
	private SpriteRenderer canvasRenderer;
	
	public Coloring coloringPage;
	public GameObject selectBar;
	
	/// <summary>
	/// Canvas size comes from the renderer's world bounds, treated as one unit per pixel; a pixel's
	/// index is x + y * canvasWidth, with y measured from the bottom of the bounds.
	/// </summary>
	private int canvasWidth;
	private int canvasHeight;
	private int canvasMinY;
	
	public GameObject fillObjectPrefab;
	/// <summary>
	/// After the first DrawBegin, the last entry is always a spare object that the next flood fill
	/// uses.
	/// </summary>
	private List<GameObject> fillObjects;
	private List<Texture2D> fillTextures;
	private bool[] fillCanvasColors;
	/// <summary>
	/// True where the flood may not enter: outline pixels plus every pixel filled since the last
	/// reset.
	/// </summary>
	private bool[] boolProcessColor;
	private Color32[] fillObjectColors;
	
	private int fillObjectCounter;
	private int objectHeight;
	private int objectWidth;
	
	private FloodLine currentLine;
	private int currentPixel;
	
	public Texture2D fillTexture;
	/// <summary>
	/// Holds the 1-based index into fillObjects of the object owning each pixel; 0 means no owner.
	/// </summary>
	public int[] fillObjectForPixel;
	public int fillObjectForBackground;
	
	
	public void AppStart() {
		canvasBackground = canvasObject.GetComponent<CanvasBackground>();
		canvasRenderer = canvasObject.GetComponent<SpriteRenderer>();
		
		canvasWidth = (int)canvasRenderer.bounds.size.x;
		canvasHeight = (int)canvasRenderer.bounds.size.y;
		canvasMinY = (int)canvasRenderer.bounds.min.y;
		
		boolProcessColor = new bool[canvasWidth * canvasHeight];
		fillCanvasColors = new bool[canvasWidth * canvasHeight];
		
		fillObjectForPixel = new int[canvasWidth * canvasHeight];
		
		InitDrawer();
	}
	
	/// <summary>
	/// Taking the color also resets the blocked mask, so areas filled earlier can be flooded again.
	/// </summary>
	public void ActivateDrawer() {
		curColor = drawerMain.CurColor;
		resetProcessColor();
	}
	
	public void InitObject() {
	}
	
	/// <summary>
	/// If the buffers are missing, AppStart allocates them and calls back here, so either entry
	/// point leaves both the buffers and the lists ready.
	/// </summary>
	private void InitDrawer() {
		if(boolProcessColor == null) {
			AppStart();
		}
		
		fillObjects = new List<GameObject>();
		fillTextures = new List<Texture2D>();
		fillObjectCounter = 0;
	}
	
	/// <summary>
	/// Destroys every FillObject, the spare included, so the next DrawBegin creates a new one;
	/// ownership and the blocked mask return to the empty state.
	/// </summary>
	public void ClearObjects() {
		GameObject[] bucketFillObjects = GameObject.FindGameObjectsWithTag("FillObject");

		foreach(var toDelete in bucketFillObjects) {
			GameObject.DestroyImmediate(toDelete);
		}
		
		fillObjects.Clear();
		fillTextures.Clear();
		fillObjectCounter = 0;
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		resetProcessColor();
		System.Array.Clear(fillObjectForPixel, 0, (canvasWidth * canvasHeight));
	}
	
	public void ChangeColor() {
		curColor = drawerMain.CurColor;
		resetProcessColor();
	}
	
	public void drawerUpdate() {
		
	}
	
	/// <summary>
	/// Example: with canvasWidth 100, a touch at x 30 and 20 units above the canvas bottom gives
	/// start pixel 30 + 20 * 100 = 2030. An owned pixel is recolored, a blocked pixel is ignored,
	/// and any other pixel is flooded.
	/// </summary>
	public void DrawBegin(Vector3 touchPosition, int sortingOrder) {
		if(fillObjects.Count < 1) {
			fillObjects.Add(Instantiate(fillObjectPrefab) as GameObject);
			fillObjects[fillObjects.Count - 1].name = "fillObject_" + fillObjectCounter;
			fillObjects[fillObjects.Count - 1].tag = "FillObject";
		}
		
		Vector2 pixelCoords = new Vector2(touchPosition.x, touchPosition.y - canvasRenderer.bounds.min.y);
		int startPixel = ((int)pixelCoords.x + ((int)pixelCoords.y * canvasWidth));
		
		// check if we need a different startpixel or if this one is already ok
		startPixel = SeekStartPixel(startPixel);

		if(fillObjectForPixel[startPixel] > 0) { // clicked on an FillObject
			GameObject clickedFillObject = fillObjects[fillObjectForPixel[startPixel] - 1];

			// An inactive object had its creation undone, so tapping it shows it again and records
			// a new creation.
			if(!clickedFillObject.activeSelf) {
				clickedFillObject.SetActive(true);
				drawerMain.addToUndoStack(new UndoStackObject(clickedFillObject, UndoAction.createfillobject));
			}
			else {		
				if(clickedFillObject.GetComponent<SpriteRenderer>().color == curColor) { // clicked on FillObject with same Color, do nothing!
					clickedFillObject.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
					return;
				}
				
				drawerMain.addToUndoStack(new UndoStackObject(clickedFillObject, UndoAction.changecolor,
						clickedFillObject.GetComponent<SpriteRenderer>().color));				
			}
				
			clickedFillObject.GetComponent<SpriteRenderer>().color = curColor;
			clickedFillObject.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;

			if(fillObjectForPixel[startPixel] == fillObjectForBackground) {
				selectBar.GetComponent<UnityEngine.UI.Image>().color = curColor;
			}
			return;
		} 
		else { // just some pixel
			if(boolProcessColor[startPixel]) { // this pixel is the same color as our target-//-we don't need to do anything here! 
				return;
			}
		}
		
		int minX = (int)pixelCoords.x;
		int maxX = (int)pixelCoords.x;
		int minY = (int)pixelCoords.y;
		int maxY = (int)pixelCoords.y;
		
		floodStack.Clear();
		
		bool selectDown;
		bool selectUp;
		
		int downStartPixel = 0;
		int upStartPixel = 0;
		
		floodStack.Add(new FloodLine(startPixel, startPixel, "init"));
		
		// Each span is widened left to the nearest blocked pixel, then walked right until it is
		// past endPixel and on a blocked pixel. Runs of unblocked pixels in the rows at
		// +canvasWidth and -canvasWidth are queued as new spans.
		while(floodStack.Count > 0) {
			currentLine = floodStack[0];

			currentPixel = currentLine.startPixel;
			while(!boolProcessColor[currentPixel]) { // we need to round down the startpixel - cause sometimes they are wrong
				--currentPixel;
			}
			
			// The walk starts on that blocked pixel, so the pixel joins the fill mask and the
			// sprite overlaps the outline by one pixel.
			minX = Mathf.Min((currentPixel % canvasWidth), minX);
			
			selectDown = true;
			selectUp = true;
			
			while(currentPixel < currentLine.endPixel || !boolProcessColor[currentPixel]) {
				boolProcessColor[currentPixel] = true;
				fillCanvasColors[currentPixel] = true;
				
				// A span queued as "down" lies at +canvasWidth from the row it was found from; it
				// rescans that source row only beyond its own start and end. The init span has
				// start equal to end, so it scans both neighbouring rows fully.
				if(currentLine.comeFrom == "down" || currentPixel <= currentLine.startPixel || currentPixel > currentLine.endPixel) {
					// downwards processing
					if(selectDown && !boolProcessColor[(currentPixel + canvasWidth)]) {
						downStartPixel = (currentPixel + canvasWidth);
						selectDown = false;
						
						maxY = Mathf.Max(Mathf.FloorToInt(currentPixel / canvasWidth), maxY);
					}
					
					if(!selectDown && boolProcessColor[(currentPixel + canvasWidth)]) {
						selectDown = true;
						floodStack.Add(new FloodLine(downStartPixel, (currentPixel + canvasWidth), "down"));
					}
					
					fillCanvasColors[(currentPixel + canvasWidth)] = true;
				}
				
				if(currentLine.comeFrom == "up" || currentPixel <= currentLine.startPixel  || currentPixel > currentLine.endPixel) {
					if(selectUp && !boolProcessColor[(currentPixel - canvasWidth)]) { // upwards processing
						upStartPixel = (currentPixel - canvasWidth);
						selectUp = false;
						
						minY = Mathf.Min(Mathf.FloorToInt(currentPixel / canvasWidth), minY);
					}
					
					if(!selectUp && boolProcessColor[(currentPixel - canvasWidth)]) {
						selectUp = true;
						floodStack.Add(new FloodLine(upStartPixel, (currentPixel - canvasWidth), "up"));
					}
				}
				
				++currentPixel;
			}
			
			maxX = Mathf.Max((currentPixel % canvasWidth), maxX);
			
			if(!selectDown) { // line directly down doesn't match the right side!
				floodStack.Add(new FloodLine(downStartPixel, (currentPixel + canvasWidth - 1), "down"));
			}
			if(!selectUp) { // line directly up doesn't match the right side!
				floodStack.Add(new FloodLine(upStartPixel, (currentPixel - canvasWidth), "up"));
			}
			
			floodStack.RemoveAt(0);
		}
		
		// Pads the box by one pixel to the left and below, and by three to the right and above
		// when that stays within the canvas. Example: minX 10 and maxX 50 on a 100-wide canvas
		// become 9 and 53, a width of 44.
		--minY;
		--minX;
		if(maxX + 3 <= canvasWidth) {
			maxX += 3;
		} else {
			++maxX;
		}
		if(maxY + 3 <= canvasHeight) {
			maxY += 3;
		} else {
			++maxY;
		}
		
		objectHeight = maxY - minY;
		objectWidth = maxX - minX;
		
		// With minX 9 and width 44, x = round(9 + 22) + 0.6 = 31.6. The centered pivot and one
		// pixel per unit line the sprite up with the canvas grid.
		fillObjects[fillObjects.Count - 1].transform.position = new Vector3(Mathf.Round(minX + (objectWidth / 2)) + 0.6f,
				Mathf.Round((canvasRenderer.bounds.min.y + minY + (objectHeight / 2))), 0);
		fillTexture = new Texture2D(objectWidth, objectHeight, TextureFormat.RGBA32, false);
		

		fillObjects[fillObjects.Count - 1].GetComponent<SpriteRenderer>().sprite 
				= Sprite.Create(fillTexture, new Rect(0, 0, objectWidth, objectHeight), new Vector2(.5f, .5f), 1f);

		// Filled texels are white, so the renderer color alone sets the fill color, and recoloring
		// later needs no change to the texture.
		fillObjects[fillObjects.Count - 1].GetComponent<SpriteRenderer>().color = curColor;

		fillObjects[fillObjects.Count - 1].GetComponent<SpriteRenderer>().sortingLayerID = SortingLayer;
		fillObjects[fillObjects.Count - 1].GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
		
		System.Array.Resize(ref fillObjectColors, (objectWidth * objectHeight));
		System.Array.Clear(fillObjectColors, 0, (objectWidth * objectHeight));
		
		for(int curY = 0; curY < objectHeight; ++curY) {
			for(int curX = 0; curX < objectWidth; ++curX) {
				currentPixel = ((minY + curY) * canvasWidth) + minX + curX;
				
				if(fillCanvasColors[currentPixel]) {
					fillObjectColors[curX + (curY * objectWidth)] = Color.white;

					// The object being filled is the last entry, so Count is its 1-based index.
					fillObjectForPixel[currentPixel] = fillObjects.Count;
				}
			}
		}
		
		fillTexture.SetPixels32(fillObjectColors);
		fillTexture.Apply();

		drawerMain.addToUndoStack(new UndoStackObject(fillObjects[fillObjects.Count - 1], UndoAction.createfillobject));
		
		++fillObjectCounter;
		fillObjects.Add(Instantiate(fillObjectPrefab) as GameObject);
		fillObjects[fillObjects.Count - 1].name = "fillObject_" + fillObjectCounter;
		fillObjects[fillObjects.Count - 1].tag = "FillObject";
		
		// Filled pixels stay blocked in boolProcessColor; only the per-fill mask is cleared.
		System.Array.Clear(fillCanvasColors, 0, fillCanvasColors.Length);
	}
	
	public void DrawMove(Vector3 touchPosition) {
	}
	
	public void DrawEnd() {
	}
	
	/// <summary>
	/// Keeps the tapped pixel if it is unblocked or owned. Otherwise it probes distances 1 to 4,
	/// trying right, left, +canvasWidth and -canvasWidth at each distance, and returns the first
	/// usable pixel. If none is found it returns the original pixel, which DrawBegin then ignores
	/// as blocked.
	/// </summary>
	private int SeekStartPixel(int startPixel) {
		if(!boolProcessColor[startPixel] || fillObjectForPixel[startPixel] > 0) {
				return startPixel;
		}
		
		// seek free or processable startpixel
		for(int i = 1; i <= 4; ++i) {
			if(!boolProcessColor[startPixel + i] || fillObjectForPixel[startPixel + i] > 0) {
					return (startPixel + i);
			}
			if(!boolProcessColor[startPixel - i] || fillObjectForPixel[startPixel - i] > 0) {
					return (startPixel - i);
			}
			if(!boolProcessColor[startPixel + (canvasWidth * i)] || fillObjectForPixel[startPixel + (canvasWidth * i)] > 0) {
					return (startPixel + (canvasWidth * i));
			}
			if(!boolProcessColor[startPixel - (canvasWidth * i)] || fillObjectForPixel[startPixel - (canvasWidth * i)] > 0) {
					return (startPixel - (canvasWidth * i));
			}
		}
		
		return startPixel;
	}
	
	/// <summary>
	/// Drops every fill made since the last reset from the blocked mask; AppStart must have
	/// allocated boolProcessColor first.
	/// </summary>
	public void resetProcessColor() {
	
		for(int i = 0; i < coloringPage.boolReadingColor.Length; ++i) {
			boolProcessColor[i] = coloringPage.boolReadingColor[i];
		}

	}
	
	public void ShowPopup(bool doShow) {
	}
}
