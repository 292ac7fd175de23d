/*
 * One undo entry: the affected object, what was done, and the colour or position to restore.
 */
using UnityEngine;

public struct UndoStackObject
{
    public GameObject undoObject;
    public UndoAction action;

    public Color prevColor;
    public Vector2 prevPosition;

    /// <summary>
    /// Each constructor assigns every field, as a struct constructor must. Fields a given action
    /// does not use get white or the zero vector.
    /// </summary>
    public UndoStackObject(GameObject undoObject, UndoAction action)
    {
        this.undoObject = undoObject;
        this.action = action;
        this.prevColor = Color.white;
        this.prevPosition = new Vector2(0.0f, 0.0f);
    }

    public UndoStackObject(GameObject undoObject, UndoAction action, Vector2 prevPosition)
    {
        this.undoObject = undoObject;
        this.action = action;
        this.prevPosition = prevPosition;
        this.prevColor = Color.white;
    }

    public UndoStackObject(GameObject undoObject, UndoAction action, Color prevColor)
    {
        this.undoObject = undoObject;
        this.action = action;
        this.prevColor = prevColor;
        this.prevPosition = new Vector2(0.0f, 0.0f);
    }

}
