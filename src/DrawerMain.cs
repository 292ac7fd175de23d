using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Turns touches on the canvas into strokes of the current drawer (line, fill or stamp), drags
/// placed stamps, and keeps the colour, the undo stack and the next sorting order per layer.
/// </summary>
public class DrawerMain : MonoBehaviour
{
    public SpriteRenderer canvasRenderer;
    public CanvasBackground canvasBackground;
    public Coloring coloring;

    private FillDrawer fillDrawer;
    private LineDrawer lineDrawer;
    private StampDrawer stampDrawer;
    private IDrawer currentDrawer;

    private Color curColor = Color.red;
    public Color CurColor
    {
        get { return curColor; }
    }

    private bool boolCanvasClear = true;
    public bool BoolCanvasClear
    {
        get { return boolCanvasClear; }
        set { boolCanvasClear = value; }
    }

    private bool boolSaveNecessary = false;
    public bool BoolSaveNecessary
    {
        get { return boolSaveNecessary; }
        set { boolSaveNecessary = value; }
    }

    public bool drawingEnabled = false;
    public bool DrawingEnabled
    {
        get { return drawingEnabled; }
        set { drawingEnabled = value; }
    }

    private bool floodfillEnabled = false;

    /// <summary>
    /// A stamp that was pressed (DragObject) or just placed; a press on it drags it.
    /// </summary>
    public GameObject dragTarget;
    public GameObject DragTarget
    {
        get { return dragTarget; }
        set { dragTarget = value; }
    }
    private bool dragging = false;
    private bool drawing = false;
    private Vector2 dragStartPosition;

    /// <summary>
    /// The next sorting order, per sorting layer.
    /// </summary>
    public int[] sortingOrder = new int[4];

    private List<UndoStackObject> undoStack = new List<UndoStackObject>();

    void Start()
    {
        fillDrawer = gameObject.GetComponent<FillDrawer>();
        lineDrawer = gameObject.GetComponent<LineDrawer>();
        stampDrawer = gameObject.GetComponent<StampDrawer>();

        // Fills and lines share the drawing layer, so their orders interleave; stamps lie above.
        fillDrawer.SortingLayer = 1;
        lineDrawer.SortingLayer = 1;
        stampDrawer.SortingLayer = 3;

        fillDrawer.AppStart();
        lineDrawer.AppStart();
        stampDrawer.AppStart();
        currentDrawer = lineDrawer;
    }

    void Update()
    {
        if (!drawingEnabled)
            return;

        // One world unit is one screen pixel, so the pointer position is the world position.
        Vector3 touchPosition = Input.mousePosition;

        if (Input.GetMouseButtonDown(0))
        {
            if (dragTarget != null)
            {
                dragging = true;
                dragStartPosition = dragTarget.transform.position;
            }
            else if (canvasRenderer.bounds.Contains(touchPosition))
            {
                drawing = true;
                boolSaveNecessary = true;
                boolCanvasClear = false;
                currentDrawer.DrawBegin(touchPosition, sortingOrder[currentDrawer.SortingLayer]++);
            }
        }
        else if (Input.GetMouseButton(0))
        {
            if (dragging)
            {
                dragTarget.transform.position = new Vector3(touchPosition.x, touchPosition.y, dragTarget.transform.position.z);
            }
            else if (drawing)
            {
                currentDrawer.DrawMove(touchPosition);
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (dragging)
            {
                addToUndoStack(new UndoStackObject(dragTarget, UndoAction.move, dragStartPosition));
                boolSaveNecessary = true;
            }
            else if (drawing)
            {
                currentDrawer.DrawEnd();
            }
            dragging = false;
            drawing = false;
            dragTarget = null;
        }
    }

    public void SetFloodfillEnabled(bool enabled)
    {
        floodfillEnabled = enabled;
        SelectDrawer(enabled ? "Fill" : "Line");
    }

    /// <summary>
    /// Called by the tool buttons: "Line", "Fill" (only while the page allows it) or "Stamp".
    /// </summary>
    public void SelectDrawer(string drawerName)
    {
        if (drawerName == "Line")
            currentDrawer = lineDrawer;
        else if (drawerName == "Fill" && floodfillEnabled)
            currentDrawer = fillDrawer;
        else if (drawerName == "Stamp")
            currentDrawer = stampDrawer;
        else
            return;
        currentDrawer.ActivateDrawer();
    }

    /// <summary>
    /// Called by the colour buttons with the clicked button's object.
    /// </summary>
    public void SetColor(GameObject colorButton)
    {
        curColor = colorButton.GetComponent<Image>().color;
        currentDrawer.ChangeColor();
    }

    public void addToUndoStack(UndoStackObject undoStackObject)
    {
        undoStack.Add(undoStackObject);
    }

    /// <summary>
    /// Takes back the last change: a created object is hidden, a recoloured fill gets its colour
    /// back, a dragged stamp its place.
    /// </summary>
    public void Undo()
    {
        if (undoStack.Count == 0)
            return;

        UndoStackObject last = undoStack[undoStack.Count - 1];
        undoStack.RemoveAt(undoStack.Count - 1);
        if (last.undoObject == null)
            return;

        switch (last.action)
        {
            case UndoAction.create:
            case UndoAction.createfillobject:
                last.undoObject.SetActive(false);
                break;
            case UndoAction.changecolor:
                last.undoObject.GetComponent<SpriteRenderer>().color = last.prevColor;
                break;
            case UndoAction.move:
                last.undoObject.transform.position = new Vector3(last.prevPosition.x, last.prevPosition.y, last.undoObject.transform.position.z);
                break;
        }
        boolSaveNecessary = true;
    }

    public void ClearCanvas()
    {
        fillDrawer.ClearObjects();
        lineDrawer.ClearObjects();
        stampDrawer.ClearObjects();
        undoStack.Clear();
        System.Array.Clear(sortingOrder, 0, sortingOrder.Length);
        canvasBackground.setCanvasToWhite();
        boolCanvasClear = true;
        coloring.ProcessClearDelegate();
    }
}
