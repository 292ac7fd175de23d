/*
 * Handles stamp drawing. DrawBegin spawns a sprite copied from stampMother and scaled to its rect.
 * DrawMove drags it and shows the wastebasket when it is below the canvas. DrawEnd destroys it
 * there, or keeps it and pushes a create action onto the undo stack. DrawFromObject rebuilds a
 * saved stamp, and stampChosen copies a chosen sprite onto the four previews.
 */
using UnityEngine;

public class StampDrawer : MonoBehaviour, IDrawer {

	public DrawerMain drawerMain;

	public GameObject stamp1;

	public GameObject stamp2;

	public GameObject stamp3;

	public GameObject stamp4;

	public SpriteRenderer canvasRenderer;

	public GameObject stampMother;

	/// <summary>
	/// Index into drawerMain.sortingOrder that DrawFromObject raises.
	/// </summary>
	public int SortingLayer {
		get;
		set;
	}

	private GameObject currentStamp;
    private int currentSortingOrder;

	public GameObject StampMother
	{
		set
		{
			stampMother = value;
		}
	}

	public GameObject StampPrefab;

	public StampWastebasket stampWasteBasket;

	public void test() {
	}

	public void AppStart() {
		
	}

	public void ActivateDrawer() {

	}

	public void InitObject() {
		GameObject drawInstance = Instantiate (StampPrefab) as GameObject;
		drawInstance.GetComponent<SpriteRenderer> ().sprite	= stampMother.GetComponent<UnityEngine.UI.Image>().sprite;
		drawInstance.GetComponent<SpriteRenderer>().sortingLayerName = "Stamps";
		drawInstance.layer = 9;
		drawInstance.tag = "StampObject";

        // Fits the sprite's bounds inside the source rect. The smaller ratio keeps the aspect. For
        // example, a 100x50 rect and 2x1 bounds give 50 on both axes.
        float scaleHeight = stampMother.GetComponent<RectTransform>().sizeDelta.y / drawInstance.GetComponent<SpriteRenderer>().bounds.size.y;
        float scaleWidth = stampMother.GetComponent<RectTransform>().sizeDelta.x / drawInstance.GetComponent<SpriteRenderer>().bounds.size.x;
		float scaleSmallest = Mathf.Min(scaleWidth, scaleHeight);
        // Scales by screen height over 1000. A 1500-pixel screen multiplies by 1.5.
        scaleSmallest *= Screen.height / 1000f;
        scaleSmallest *= stampMother.GetComponent<StampScale>().ScaleFactor;

		drawInstance.transform.localScale = new Vector3(scaleSmallest, scaleSmallest, scaleSmallest);

		drawInstance.AddComponent<BoxCollider2D>();

		// Hands the stamp to drawerMain as the object being dragged.
		drawerMain.dragTarget = drawInstance;
		currentStamp = drawInstance;
	}

	public void ClearObjects() {
		foreach (GameObject delObject in GameObject.FindGameObjectsWithTag("StampObject")) {
			Destroy(delObject);
		}
		
		
	}

	public void ChangeColor() {

	}

	public void DrawBegin(Vector3 touchPosition, int sortingOrder) {
		if (stampMother == null) {
			// Falls back to the object named "StampMid" when no source was set.
			stampMother = GameObject.Find("StampMid");
		}
        startPosition = touchPosition;
		InitObject();
        
		currentSortingOrder = sortingOrder;
		// A high order keeps the stamp on top while dragging. DrawEnd puts back the given order.
		currentStamp.GetComponent<SpriteRenderer>().sortingOrder = 1002;
		// Depth is the order divided by -100, so order 250 sits at z -2.5, nearer for higher
		// orders.
		currentStamp.transform.localPosition = touchPosition + new Vector3(0,0,sortingOrder / -100f);
		
	}

	private Vector3 startPosition;
	
	public void DrawMove(Vector3 touchPosition) {
		// Keeps the depth set in DrawBegin.
		currentStamp.transform.localPosition = new Vector3 (touchPosition.x, touchPosition.y, currentStamp.transform.localPosition.z);
        stampWasteBasket.ShowWasteBasket(true);
        // Uses the same below-canvas test as DrawEnd, so the highlight matches the drop result.
        if (touchPosition.y < canvasRenderer.bounds.min.y)
        {
            stampWasteBasket.SetActive(true);
		}

		else {
            stampWasteBasket.SetActive(false);
        }



	}

	public void DrawEnd() {

		// A stamp dropped below the canvas is destroyed and never goes on the undo stack. A kept
		// stamp is pushed as a create action.
		if (currentStamp.transform.localPosition.y < canvasRenderer.bounds.min.y)
        {
            Destroy(currentStamp);
		}

		else
        {
            drawerMain.addToUndoStack(new UndoStackObject(currentStamp, UndoAction.create));
            currentStamp.GetComponent<SpriteRenderer>().sortingOrder = this.currentSortingOrder;
        }
        stampWasteBasket.ShowWasteBasket(false);
    }

	public void DrawFromObject(StampSaveObject stamp) {
		GameObject drawInstance = Instantiate (StampPrefab) as GameObject;
		// Finds the sprite through a scene object named spriteName, such as the stamp buttons
		// InitStamps names after their sprites.
		drawInstance.GetComponent<SpriteRenderer> ().sprite	= GameObject.Find(stamp.spriteName).GetComponent<UnityEngine.UI.Image> ().sprite;
		drawInstance.GetComponent<SpriteRenderer>().sortingLayerName = "Stamps";
		drawInstance.layer = 9;
		drawInstance.tag = "StampObject";
		drawInstance.transform.localScale = new Vector3(stamp.width, stamp.height, stamp.height);
		
		drawInstance.AddComponent<BoxCollider2D>();


		drawInstance.transform.localPosition = new Vector3 (stamp.posX, stamp.posY, stamp.sortingOrder / -100f);

		drawInstance.GetComponent<SpriteRenderer>().sortingOrder = stamp.sortingOrder;
		// Raises the layer's next order above the restored stamp. A current value of 5 and a saved
		// order of 7 give 8.
		drawerMain.sortingOrder[SortingLayer] = Mathf.Max(drawerMain.sortingOrder[SortingLayer], stamp.sortingOrder + 1);
	}

	public void stampChosen(GameObject MotherObject) {
		// All four previews get the same sprite.
		stamp1.GetComponent<UnityEngine.UI.Image>().sprite = MotherObject.GetComponent<UnityEngine.UI.Image> ().sprite;
		stamp2.GetComponent<UnityEngine.UI.Image> ().sprite = MotherObject.GetComponent<UnityEngine.UI.Image> ().sprite;
		stamp3.GetComponent<UnityEngine.UI.Image> ().sprite = MotherObject.GetComponent<UnityEngine.UI.Image> ().sprite;
		stamp4.GetComponent<UnityEngine.UI.Image> ().sprite = MotherObject.GetComponent<UnityEngine.UI.Image> ().sprite;
	}
}
