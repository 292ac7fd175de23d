/*
 * Draws freehand strokes with Vectrosity. Each stroke is a VectorLine in slot lineCounter, backed
 * by an 800-point buffer in linePoints. AppStart registers one end cap per brush and sets the
 * defaults, and InitObject builds the pending line from the current color, material, join type and
 * thickness; any change to these settings destroys and rebuilds that pending line. DrawBegin,
 * DrawMove and DrawEnd append the stroke's points, smoothing gentle turns with an extra bezier
 * point, and DrawEnd trims and finalizes the line before moving to the next slot.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;


public class LineDrawer : MonoBehaviour, IDrawer {
	public int SortingLayer {
		get;set;
	}
	
	public DrawerMain drawerMain;
	public SpriteRenderer canvasRenderer;
	
	public float minDrawDistance;
	public float maxWeldDistanceFactor;
	public float maxBezierAngle;

	/// <summary>
	/// Thickness is this many thousandths of the canvas height, then scaled by
	/// lineThicknessRelativePercentage; SetThickness combines the two.
	/// </summary>
	private int lineThicknessPromilOffScreenHeight = 22;
	private int lineThicknessRelativePercentage = 100;
	
	private Color curColor;
	public Color CurColor {
		get { return curColor; }
	}
	
	/// <summary>
	/// pointCounter holds the number of points stored for the current stroke; lineCounter holds the
	/// slot of the stroke being drawn or about to be drawn.
	/// </summary>
	private int pointCounter = 0;
	private int lineCounter = 0;
	/// <summary>
	/// Point buffers per stroke; each holds at most 800 points, and a stroke takes no more points
	/// once its buffer is full.
	/// </summary>
	private Vector3[][] linePoints;
	private VectorLine[] myLine;
		
	private Vector2 lineSegment;
	
	private float lineThickness;
	
	private Texture2D lineCap;
	private Texture2D lineCapThickLine;
	private Texture2D lineCapRainbowLine;
	private Texture2D lineCapSpray;
	private Texture2D lineCapQuilt;
	private Texture2D lineCapCircles;
	private Texture2D lineCapHearts;
	private Texture2D lineCapStars;
	private Texture2D lineCapGlow;
	private Texture2D lineCapStripes;
	private Texture2D lineCapSlingers;
	
	private Material lineMaterial;
	private Material lineMaterialThickline;
	private Material lineMaterialRainbowLine;
	private Material lineMaterialSpray;
	private Material lineMaterialQuilt;
	private Material lineMaterialCircles;
	private Material lineMaterialHearts;
	private Material lineMaterialStars;
	private Material lineMaterialGlow;
	private Material lineMaterialStripes;
	private Material lineMaterialSlingers;
	
	/// <summary>
	/// Must match a name registered with VectorLine.SetEndCap in AppStart.
	/// </summary>
	private string currentEndCap;
	public int LineThicknessPromilOffScreenHeight {
		set {
			lineThicknessPromilOffScreenHeight = value;
			SetThickness();
		}
	}
	public int LineThicknessRelativePercentage {
		set {
			lineThicknessRelativePercentage = value;
			SetThickness();
		}
	}
	private Joins currentJoinType;
	
	private Vector3 prevPoint;
	private Vector3 prevPrevPoint;
	private Vector3 controlPoint;
	
	/// <summary>
	/// Holds one color per segment of a full 800-point buffer. It is reallocated after each stroke
	/// because DrawEnd may shrink it.
	/// </summary>
	private Color[] rainbowColors = new Color[799];
	/// <summary>
	/// Holds the last color returned by NextRainbowColor; it is kept across strokes, so each new
	/// stroke continues the cycle.
	/// </summary>
	private Color rainbowColor = Color.red;
	private bool useRainbow = false;
	public bool UseRainbow {
		get {
			return useRainbow;
		}
	}
	
	public GameObject settingsPopup;
	
	private bool VectroPerformanceInitDone = false;
	/// <summary>
	/// Set for the hearts, stars, circles and slingers brushes. DrawEnd then skips trimming the
	/// buffer unless the stroke has exactly two points.
	/// </summary>
	private bool preventEndCap = false;
	
	
	/// <summary>
	/// Must run before any drawing: SetThickness needs the canvas renderer and the line arrays that
	/// InitDrawer allocates.
	/// </summary>
	public void AppStart() {			
		// Load all needed materials
		lineMaterialThickline = Resources.Load("LineMaterialsSolid/Thickline") as Material;
		lineCapThickLine = Resources.Load("LinecapTextures/ThickLine") as Texture2D;
		VectorLine.SetEndCap("RoundedEnd_Thick", EndCap.Mirror, lineMaterialThickline, lineCapThickLine);
		
		lineMaterialSpray = Resources.Load("LineMaterialsSolid/spray") as Material;
		lineCapSpray = Resources.Load("LinecapTextures/spray") as Texture2D;
		VectorLine.SetEndCap("RoundedEnd_spray", EndCap.Mirror, lineMaterialSpray, lineCapSpray);
		
		lineMaterialGlow = Resources.Load("LineMaterialsSolid/glow") as Material;
		lineCapGlow = Resources.Load("LinecapTextures/glow") as Texture2D;
		VectorLine.SetEndCap("RoundedEnd_glow", EndCap.Mirror, lineMaterialGlow, lineCapGlow);

		lineMaterialStripes = Resources.Load("LineMaterialsSolid/stripes") as Material;
		lineCapStripes = Resources.Load("LinecapTextures/stripes") as Texture2D;
		VectorLine.SetEndCap("RoundedEnd_stripes", EndCap.Mirror, lineMaterialStripes, lineCapStripes);

		lineMaterialHearts = Resources.Load("LineMaterialsSolid/hearts") as Material;
		lineCapHearts = Resources.Load("LinecapTextures/hearts") as Texture2D;
		VectorLine.SetEndCap("RoundedEnd_hearts", EndCap.Mirror, lineMaterialHearts, lineCapHearts);

		lineMaterialStars = Resources.Load("LineMaterialsSolid/stars") as Material;
		lineCapStars = Resources.Load("LinecapTextures/stars") as Texture2D;
		VectorLine.SetEndCap("RoundedEnd_stars", EndCap.Mirror, lineMaterialStars, lineCapStars);
		
		lineMaterialCircles = Resources.Load("LineMaterialsSolid/circles") as Material;
		lineCapCircles = Resources.Load("LinecapTextures/circles") as Texture2D;
		VectorLine.SetEndCap("RoundedEnd_circles", EndCap.Mirror, lineMaterialCircles, lineCapCircles);
		
		lineMaterialSlingers = Resources.Load("LineMaterialsSolid/slingers") as Material;
		lineCapSlingers = Resources.Load("LinecapTextures/slingers") as Texture2D;
		VectorLine.SetEndCap("RoundedEnd_slingers", EndCap.Mirror, lineMaterialSlingers, lineCapSlingers);
		
		preventEndCap = false;
		lineMaterial = lineMaterialGlow;
		currentEndCap = "RoundedEnd_glow";
		
		currentJoinType = Joins.Weld;
		
		InitDrawer();
		SetThickness();
	}
	
	/// <summary>
	/// Rebuilds the pending line so that it carries the current color and settings.
	/// </summary>
	public void ActivateDrawer() {
		if(curColor != drawerMain.CurColor) {
			ChangeColor();
		}	
		VectorLine.Destroy(ref myLine[lineCounter]);
			
		InitObject();
	}
	
	/// <summary>
	/// Starts with 100 empty slots. The flag is set right after StartCoroutine, so the coroutine's
	/// own InitDrawer call, which runs a frame later, does not start it again.
	/// </summary>
	private void InitDrawer() {
		pointCounter = 0;
		lineCounter = 0;
		
		linePoints = new Vector3[100][];
		myLine = new VectorLine[100];
		
		for(int i = 0; i < 100; ++i) {
			linePoints[i] = new Vector3[800];
		}
		
		if(!VectroPerformanceInitDone) {
			StartCoroutine(VectroPerformanceInit());
		}
		
		VectroPerformanceInitDone = true;
	}
	
	/// <summary>
	/// Creates and draws ten throwaway lines over the first ten buffers, waits one frame, destroys
	/// them, and then calls InitDrawer to replace both arrays with fresh ones.
	/// </summary>
	private IEnumerator VectroPerformanceInit() {
		for(int i = 0; i < 10; ++i) {
			myLine[i] = new VectorLine("MyLineSolid-" + i, linePoints[i], curColor, lineMaterial, lineThickness, LineType.Continuous, Joins.Fill);
		    myLine[i].textureScale = 1.0f;
			myLine[i].sortingLayerID = SortingLayer;
			
			linePoints[i][0] = new Vector3(0, 0, 0);
			linePoints[i][1] = new Vector3(10, 0, 0);
			linePoints[i][2] = new Vector3(20, 0, 0);
			linePoints[i][3] = new Vector3(30, 0, 0);
			linePoints[i][4] = new Vector3(40, 0, 0);
			
		    myLine[i].Draw3D();
		}
		yield return 1;
		
		for(int i = 0; i < 10; ++i) {
			VectorLine.Destroy(ref myLine[i]);
		}
		InitDrawer();
		
		yield break;
	}

	/// <summary>
	/// Keeps both arrays at least lineCounter + 1 long. Beyond the first 100 slots they grow one
	/// slot at a time, and each grown linePoints slot gets a new 800-point buffer. The weld
	/// distance scales with thickness by maxWeldDistanceFactor.
	/// </summary>
	public void InitObject() { 
		if(lineCounter >= (myLine.Length - 1)) {
			System.Array.Resize(ref myLine, lineCounter + 1);
		}
		
		if(lineCounter >= (linePoints.Length - 1)) {
			System.Array.Resize(ref linePoints, lineCounter+ 1);
			linePoints[lineCounter] = new Vector3[800];
		}
		
		myLine[lineCounter] = new VectorLine("MyLineSolid-" + lineCounter, linePoints[lineCounter], curColor, lineMaterial, lineThickness, LineType.Continuous, currentJoinType);
	    myLine[lineCounter].maxWeldDistance = lineThickness * maxWeldDistanceFactor;
		myLine[lineCounter].endCap = currentEndCap;
	    myLine[lineCounter].textureScale = 1.0f;
		myLine[lineCounter].smoothColor = true;
		myLine[lineCounter].sortingLayerID = SortingLayer;
	}
	
	/// <summary>
	/// Example: 22 thousandths of a 1000-unit-high canvas is 22, and at 50 percent that rounds to
	/// 11. Rebuilding the pending line applies the new width.
	/// </summary>
	void SetThickness() {
		lineThickness = Mathf.Round( (lineThicknessPromilOffScreenHeight / 1000.0f * canvasRenderer.bounds.size.y ) * lineThicknessRelativePercentage / 100.0f );
		VectorLine.Destroy(ref myLine[lineCounter]);
		InitObject();
	}
	
	public void ChangeColor() {
		curColor = drawerMain.CurColor;
		VectorLine.Destroy(ref myLine[lineCounter]);
		InitObject();
		useRainbow = false;
	}
	
	/// <summary>
	/// Rainbow strokes always use welded joins; ChangeColor switches rainbow mode off again.
	/// </summary>
	public void ActivateRainbow() {
		useRainbow = true;
		currentJoinType = Joins.Weld;
		VectorLine.Destroy(ref myLine[lineCounter]);
		InitObject();
	}
	
	/// <summary>
	/// Each known brush sets the material, end cap, join type and preventEndCap, and only ThickLine
	/// uses filled joins. An unknown name keeps the previous settings, but the pending line is
	/// still rebuilt.
	/// </summary>
	public void SetMaterial(string materialName) {
		if(materialName == "ThickLine") {
			preventEndCap = false;
			lineMaterial = Resources.Load("LineMaterialsSolid/ThickLine") as Material;
			currentEndCap = "RoundedEnd_Thick";
			currentJoinType = Joins.Fill;
		}
		if(materialName == "spray") {
			preventEndCap = false;
			lineMaterial = Resources.Load("LineMaterialsSolid/spray") as Material;
			currentEndCap = "RoundedEnd_spray";
			currentJoinType = Joins.Weld;
		}
		if(materialName == "glow") {
			preventEndCap = false;
			lineMaterial = Resources.Load("LineMaterialsSolid/glow") as Material;
			currentEndCap = "RoundedEnd_glow";
			currentJoinType = Joins.Weld;
		}
		if(materialName == "stripes") {
			preventEndCap = false;
			lineMaterial = Resources.Load("LineMaterialsSolid/stripes") as Material;
			currentEndCap = "RoundedEnd_stripes";
			currentJoinType = Joins.Weld;
		}
		if(materialName == "hearts") {
			preventEndCap = true;
			lineMaterial = Resources.Load("LineMaterialsSolid/hearts") as Material;
			currentEndCap = "RoundedEnd_hearts";
			currentJoinType = Joins.Weld;
		}
		if(materialName == "stars") {
			preventEndCap = true;
			lineMaterial = Resources.Load("LineMaterialsSolid/stars") as Material;
			currentEndCap = "RoundedEnd_stars";
			currentJoinType = Joins.Weld;
		}
		if(materialName == "circles") {
			preventEndCap = true;
			lineMaterial = Resources.Load("LineMaterialsSolid/circles") as Material;
			currentEndCap = "RoundedEnd_circles";
			currentJoinType = Joins.Weld;
		}
		if(materialName == "slingers") {
			preventEndCap = true;
			lineMaterial = Resources.Load("LineMaterialsSolid/slingers") as Material;
			currentEndCap = "RoundedEnd_slingers";
			currentJoinType = Joins.Weld;			
		}
		
		VectorLine.Destroy(ref myLine[lineCounter]);
		InitObject();
	}

	/// <summary>
	/// Destroys every line up to and including the pending one, then starts over with fresh slots
	/// and a new pending line.
	/// </summary>
	public void ClearObjects() {
		
		for(int i = 0; i <= lineCounter; ++i) {
			VectorLine.Destroy(ref myLine[i]);
		}
		
		InitDrawer();
		InitObject();
	}
	
	/// <summary>
	/// Stores the first point and records an undo entry for the line's GameObject, which is looked
	/// up as "Vector " plus the name given to the line in InitObject.
	/// </summary>
	public void DrawBegin(Vector3 touchPosition, int sortingOrder) {
		myLine[lineCounter].sortingOrder = sortingOrder;
		
		linePoints[lineCounter][pointCounter] = touchPosition;
		++pointCounter;
		prevPoint = touchPosition;
		
		if(useRainbow) {
			myLine[lineCounter].SetColors(rainbowColors);
		} else {
			myLine[lineCounter].SetColor(curColor);
		}
		
		drawerMain.addToUndoStack(
			new UndoStackObject(
				GameObject.Find("Vector MyLineSolid-" + lineCounter),
				UndoAction.create
			)
		);
	}
	
	public void DrawMove(Vector3 touchPosition) {
		// Only x and y count toward the distance, because lineSegment is a Vector2. With thickness
		// 22, moves of 8.8 units or less are ignored.
		lineSegment = prevPoint - touchPosition;
				
		// Ignores moves shorter than 40% of the thickness, which keeps the point count down, and
		// moves that would not fit in the stroke's buffer (a bezier step takes two slots).
		if(lineSegment.magnitude > (lineThickness * 0.4f) && pointCounter + 1 < linePoints[lineCounter].Length) {
			
			// first two Points: new movement!
			if(pointCounter < 2) {
				// Stores the second point, since the first came from DrawBegin, without drawing
				// yet; this first segment's rainbow color goes to index 0.
				linePoints[lineCounter][pointCounter] = touchPosition;
				++pointCounter;
				
				if(useRainbow) {
					rainbowColors[0] = NextRainbowColor();
				}
			
				prevPrevPoint = prevPoint;
				prevPoint = touchPosition;
			}
			else {
				// Measures the angle between the new move and the previous segment. A turn sharper
				// than maxBezierAngle keeps the raw point, and a gentler one is smoothed.
				float angle = Vector3.Angle(touchPosition - prevPoint, prevPoint - prevPrevPoint);
				if(angle > maxBezierAngle) { // compare: if there is a sharp angle, no need to create a bezier curve
					linePoints[lineCounter][pointCounter] = touchPosition;
					
					if(useRainbow) {
						// The segment ending at point n uses color n - 1.
						rainbowColors[pointCounter - 1] = NextRainbowColor();
					}
					
					myLine[lineCounter].maxDrawIndex = pointCounter;
					myLine[lineCounter].Draw3D();
					if(useRainbow) {
						myLine[lineCounter].SetColors(rainbowColors);
					}
					++pointCounter;
					
					prevPrevPoint = prevPoint;
					prevPoint = touchPosition;
				} else { // generate a beauitiful bezier curve!
					// The control point is the midpoint of prevPrevPoint and touchPosition
					// reflected through prevPoint, so the quadratic curve from prevPrevPoint to
					// touchPosition passes through prevPoint at t = 0.5. Example: prevPrev (0,0),
					// prev (10,0) and touch (20,10), a 45-degree turn, give midpoint (10,5) and
					// control (10,-5).
					controlPoint = (prevPrevPoint/2 + touchPosition/2);
										
					controlPoint = 2 * prevPoint - 1 * controlPoint;
					
					// This is the curve at t = 3/4, that is 1/16 prevPrev + 6/16 control + 9/16
					// touch, which is (15, 3.75) in the example above. It is stored before
					// touchPosition, so this step uses two slots.
					linePoints[lineCounter][pointCounter] = 1f/4 * (1f/4 * prevPrevPoint + 3f/4 * controlPoint) + 3f/4 * (1f/4 * controlPoint + 3f/4 * touchPosition);
					if(useRainbow) {
						rainbowColors[pointCounter - 1] = NextRainbowColor();
					}
					linePoints[lineCounter][pointCounter + 1] = touchPosition;
					if(useRainbow) {
						rainbowColors[pointCounter] = NextRainbowColor();
					}
					
					myLine[lineCounter].maxDrawIndex = pointCounter + 1;
					myLine[lineCounter].Draw3D();
					if(useRainbow) {
						myLine[lineCounter].SetColors(rainbowColors);
					}
					pointCounter += 2;
					
					prevPrevPoint = prevPoint;
					prevPoint = touchPosition;
				}
			}
		}
	}
	
	public void DrawEnd() {
		
		if(pointCounter == 1) { // if it's just a point, we add an additional point right next to the current one
			linePoints[lineCounter][pointCounter] = linePoints[lineCounter][pointCounter - 1] + new Vector3(1.0f, 0, 0);
			++pointCounter;
			
			if(useRainbow) {
				rainbowColors[0] = NextRainbowColor();
			}
		}
		
		if(pointCounter > 2 && useRainbow) { // little help, to avoid bakedColors
			rainbowColors[pointCounter - 2] = rainbowColors[pointCounter - 3];
		}
		
		// Trimming shrinks both buffers to the used length, for example 5 points and 4 segment
		// colors, and resizes the line to match. Pattern brushes skip this unless the stroke has
		// exactly two points.
		if(!preventEndCap || pointCounter == 2) {
			System.Array.Resize(ref rainbowColors, (pointCounter - 1));
			
			// cut off array so that the endcap isn't taken into the score!
			System.Array.Resize(ref linePoints[lineCounter], pointCounter);
			myLine[lineCounter].Resize(linePoints[lineCounter]);
			
			myLine[lineCounter].maxDrawIndex = pointCounter;
		}
		
		if(useRainbow) {
			myLine[lineCounter].SetColors(rainbowColors);
		} else {
			myLine[lineCounter].SetColor(curColor);
		}
		myLine[lineCounter].minDrawIndex = 0;
		myLine[lineCounter].Draw3D();

		// Moves to the next slot and builds its pending line; rainbowColors is reallocated at full
		// length because it may have been shrunk above.
		pointCounter = 0;
		++lineCounter;
		
		InitObject();
		
		rainbowColors = new Color[799];
		
		if(useRainbow) {
			myLine[lineCounter].SetColors(rainbowColors);
		}
	}
	
	/// <summary>
	/// Cycles through red, yellow, green, blue and magenta, then back to red; any color outside the
	/// cycle also leads to red.
	/// </summary>
	private Color NextRainbowColor() {
		if(rainbowColor == Color.red) {
			rainbowColor = Color.yellow;
			return rainbowColor;
		}
		if(rainbowColor == Color.yellow) {
			rainbowColor = Color.green;
			return rainbowColor;
		}
		if(rainbowColor == Color.green) {
			rainbowColor = Color.blue;
			return rainbowColor;
		}
		if(rainbowColor == Color.blue) {
			rainbowColor = Color.magenta;
			return rainbowColor;
		}
		
		rainbowColor = Color.red;
		return rainbowColor;
	}
}
