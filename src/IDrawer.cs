using UnityEngine;

/// <summary>
/// One drawing tool (fill, line, stamp) as DrawerMain drives it: a stroke is DrawBegin, any number
/// of DrawMove and one DrawEnd.
/// </summary>
public interface IDrawer
{
    int SortingLayer { get; set; }
    void AppStart();
    void ActivateDrawer();
    void InitObject();
    void ClearObjects();
    void ChangeColor();
    void DrawBegin(Vector3 touchPosition, int sortingOrder);
    void DrawMove(Vector3 touchPosition);
    void DrawEnd();
}
