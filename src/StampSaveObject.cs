using System;

/// <summary>
/// A placed stamp as saved with a drawing: position, scale, sprite name and sorting order.
/// </summary>
[Serializable]
public class StampSaveObject
{
    public float posX;
    public float posY;
    public float width;
    public float height;
    public string spriteName;
    public int sortingOrder;

    public StampSaveObject()
    {
    }

    public StampSaveObject(float posX, float posY, float width, float height, string spriteName, int sortingOrder)
    {
        this.posX = posX;
        this.posY = posY;
        this.width = width;
        this.height = height;
        this.spriteName = spriteName;
        this.sortingOrder = sortingOrder;
    }
}
